/*
 * Decides whether an Outlook attachment counts as an embedded image. It asks the base handler
 * first, and if that says no it reads two MAPI properties from the attachment. The attachment also
 * counts as embedded when its attachment flags equal 4 or when it carries a non-blank content ID.
 */
using daldaTia.Utilities;
using pelveVioEMMCommon;
using pelveVioEMMCommonObjects;
using pelveVioFiling;
using System;
using Folder = Microsoft.Office.Interop.Outlook.Folder;
using Attachment = Microsoft.Office.Interop.Outlook.Attachment;

namespace teldeRa
{
    /// <summary>
    /// Instances can only come from Create because the constructor is private, and Create passes
    /// the default bSave of false.
    /// </summary>
    public class MyMailHanlder : MailHandler
    {
        private MyMailHanlder(object oItem, bool bSave = false)
            : base(oItem, bSave)
        { }

        public static MyMailHanlder Create(object oItem)
        {
            return new MyMailHanlder(oItem);
        }

        public bool IsAttachmentEmbeededImage(Microsoft.Office.Interop.Outlook.Attachment oAtt)
        {
            Log.TraceEnter();
            object obj = oAtt;
            bool result = base.IsAttachmentEmbeddedImage(obj);
            
            if (result)
            {
                return true;
            }

            var oAttPA = oAtt.PropertyAccessor;
            object oUnk = null;

            // PR_ATTACHMENT_FLAGS
            try
            {
                // A failed property read is swallowed by the empty catch, so a missing property
                // falls through to the next check instead of ending the method.
                oUnk = oAttPA.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x37140003");

                if (oUnk != null && Convert.ToInt32(oUnk) == 4)
                {
                    return true;
                }
            }
            catch { }

            // PR_ATTACH_CONTENT_ID
            try
            {
                oUnk = oAttPA.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x3712001F");

                if (oUnk != null && !string.IsNullOrWhiteSpace(oUnk.ToString()))
                {
                    return true;
                }
            }
            catch { }

            Log.TraceExit();
            return result;
        }
    }
    
}
