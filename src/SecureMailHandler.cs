/*
 * Specializes the base mail handler for attachment saving, with switchable limits and a wider
 * embedded-image test. Instances come only from Create, which never asks the base to save. The
 * three flags are all on by default and let callers turn off .nrl exclusion and the two maximum
 * checks, and EmailType decides whether the content-ID test runs.
 */
using daldaTia.Utilities;
using pelveVioEMMCommon;

namespace teldeRa
{
    internal sealed class SecureMailHandler : MailHandler
    {
        /// <summary>
        /// Indicates whether ".nrl" attachments should be exclueded when saving attachments or not. nrl - 'No Right-click Link'
        /// </summary>
        public bool ExcludeNrlAttachments { get; set; } = true;

        /// <summary>
        /// Indicates whether the Maximum Attachment should be considered or not.
        /// </summary>
        public bool EnableMaximumAttachment { get; set; } = true;

        /// <summary>
        /// Indicates whether the Maximum Email For Save Attachments should be considered or not.
        /// </summary>
        public bool EnableMaximumEmailForSaveAttachments { get; set; } = true;

        private SecureMailHandler(object oItem, bool bSave = false)
            : base(oItem, bSave) { }

        public static MailHandler Create(object oItem)
        {
            return new SecureMailHandler(oItem);
        }

        public Emailtype EmailType { get; set; }

        public override bool IsAttachmentEmbeddedImage(object oAttachment)
        {
            Log.TraceEnter();
            
            // Anything the base already calls embedded stays embedded; the two property checks
            // below only add matches.
            if (base.IsAttachmentEmbeddedImage(oAttachment))
            {
                Log.TraceExit("true, because base call returned true");
                return true;
            }

            Microsoft.Office.Interop.Outlook.PropertyAccessor oAccessor = 
                (oAttachment as Microsoft.Office.Interop.Outlook.Attachment).PropertyAccessor;

            // Each property read has its own try, so a failure reading the flags still lets the
            // content-ID check run, and a failure in both yields false.
            try
            {
                // For inline image the PR_ATTACH_FLAGS value is 4, otherwise it is 1.
                Log.Debug("Check PR_ATTACH_FLAGS");
                var flags = oAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x37140003");
                if (flags != null && System.Convert.ToInt32(flags) == 4)
                {
                    Log.TraceExit("true, because of PR_ATTACH_FLAGS == 4");
                    return true;
                }
            }
            catch (System.Exception e)
            {
                Log.Warn("An exception catched: " + e.Message);
            }

            try
            {
                // Forwarded mail skips the content-ID test, so its attachments count as embedded
                // only through the base check or the flags value.
                if (this.EmailType != Emailtype.eForward)
                {
                    Log.Debug("It is not forward email type. Check PR_ATTACH_CONTENT_ID_W");
                    var contentId = oAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x3712001F");
                    if (contentId != null && !string.IsNullOrWhiteSpace(contentId.ToString()))
                    {
                        Log.TraceExit("true, because of PR_ATTACH_CONTENT_ID_W exists and is not empty");
                        return true;
                    }
                }
            }
            catch (System.Exception e)
            {
                Log.Warn("An exception catched: " + e.Message);
            }

            Log.TraceExit("false");
            return false;
        }

        public override bool ExcludeNrlFileType(string fileExt)
        {
            // The comparison is exact and case-sensitive, so ".NRL" or "nrl" is not excluded.
            return fileExt == ".nrl" && this.ExcludeNrlAttachments;
        }

        public override bool HasMaximumAttachmentsReached(int nMaxCount)
        {
            // With the flag off the base check is not called and the limit never counts as
            // reached.
            return this.EnableMaximumAttachment && base.HasMaximumAttachmentsReached(nMaxCount);
        }

        public override bool HasMaximumEMailsForSaveAttachmentsReached(int nMaxCount)
        {
            // The same short-circuit applies to the per-email save limit.
            return this.EnableMaximumEmailForSaveAttachments && base.HasMaximumEMailsForSaveAttachmentsReached(nMaxCount);
        }
    }
}
