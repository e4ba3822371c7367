/*
 * Collects the attachments of one Outlook item, or of each supported item in a selection, under
 * unique display names, then saves the chosen ones either as new documents or as a new version of
 * an existing document. Attachments() has to run first. It fills two maps keyed by name: one holds
 * each attachment and the other the item it came from, and the dialog list, every lookup and both
 * save paths use those names. SaveAllAttachments shows the dialog and sends each selected name to
 * SaveAsDocument or SaveAsNewVersion, stopping at the first failure. The destination folder and
 * the last imported document carry over from one upload to the next.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Outlook;
using System.Collections;
using System.Diagnostics;
using daldaTia.Utilities;
using daldaTia.Common.Properties;
using System.IO;
using System.Timers;
using daldaTia.IWInterfaces;
using daldaTia.iwObjects;
using pelveVioEMMCommon;
using System.Windows.Forms;
using Microsoft.Win32;
using daldaTia.AddInCommon;
using System.Runtime.ExceptionServices;
using System.Security;
using daldaTia.Wrappers.Restclient;
using Exception = System.Exception;


namespace teldeRa
{
    public class MailHandler
    {

        /// <summary>
        /// The single item being read; in selection mode Attachments() overwrites it with each
        /// supported item in turn, so afterwards it holds the last one processed.
        /// </summary>
        private OutlookItem m_oCurrentItem = null;
        /// <summary>
        /// Folder shared by successive uploads; it is filled from the first successful upload's
        /// result and reused while m_bUseSameDestination is true.
        /// </summary>
        private daldaTia.IWInterfaces.IWFolder m_oDestination = null;
        protected bool m_bUseSameDestination = false;
        /// <summary>
        /// When true, GetAttachment stops counting toward the attachment limit, so every attachment
        /// of the item is listed.
        /// </summary>
        private readonly bool m_bSave = false;

        private readonly Microsoft.Office.Interop.Outlook.Selection m_oSelection = null;
        private readonly int id = default(int);

        /// <summary>
        /// Keyed by the unique display names Attachments() returns; GetAttachment adds the same key
        /// to mapMailItems, so both maps stay in step for those names.
        /// </summary>
        readonly private Dictionary<string, Microsoft.Office.Interop.Outlook.Attachment> mapAttachments = new Dictionary<string, Microsoft.Office.Interop.Outlook.Attachment>();
        readonly private  Dictionary<string, OutlookItem> mapMailItems = new Dictionary<string, OutlookItem>();
        /// <summary>
        /// Limits are read once per instance from configuration and are used by
        /// HasMaximumAttachmentsReached and HasMaximumEMailsForSaveAttachmentsReached.
        /// </summary>
        private readonly int MAX_ATTACHMENTS = ConfigFileReader.MaxAttachmentsToSave;
        private readonly int MAX_EMailsForSaveAttachments = ConfigFileReader.MaxEMailsForSaveAttachments;

        public IWFolder Destination
        {
            get { return m_oDestination; }
            // Setting a folder also switches on reuse, so the next uploads go to it;
            // SaveAllAttachments later resets both from the dialog.
            set
            {
                m_oDestination = value;
                m_bUseSameDestination = true;
            }
        }

        public IntPtr ActiveWindow { get; set; } = default(IntPtr);
        /// <summary>
        /// A Selection is kept as is and read by Attachments(); any other object is wrapped as the
        /// single current item. Any exception is swallowed, leaving the fields at their defaults.
        /// </summary>
        public MailHandler(object oItem, bool bSave = false)
        {

            try
            {

                if (oItem is Microsoft.Office.Interop.Outlook.Selection)
                {
                    this.m_oSelection = oItem as Microsoft.Office.Interop.Outlook.Selection;
                }
                else
                {
                    m_oCurrentItem = new OutlookItem(oItem);
                }
                this.m_bSave = bSave;

                Initialize();
            }
            catch
            {
            }
        }

        private void Initialize()
        {
            Log.TraceEnter();
            Log.TraceExit();
        }

        /// <summary>
        /// Release Outlook references held by this class
        /// </summary>
        public void Destroy()
        {
            // Only the item held now is released; after Attachments() over a selection that is the
            // last supported item.
            if (m_oCurrentItem != null)
            {
                m_oCurrentItem.Destroy();
            }
        }

        /// <summary>
        /// To get extension from given pathname.
        /// </summary>
        private string GetExtension(string strName)
        {
            // The dot counts only if it lies after the last backslash and is not the final
            // character: "a.pdf" gives ".pdf", "x.tar.gz" gives ".gz", and "dir.v2\file" and
            // "name." both give an empty string.
            int nSlashIndex = strName.LastIndexOf('\\');
            int nDotIndex = strName.LastIndexOf('.');
            if (nDotIndex > nSlashIndex && nDotIndex < (strName.Length - 1))
            {
                return strName.Substring(nDotIndex);
            }

            return string.Empty;
        }

        /// <summary>
        /// Counts the names collected so far, which is zero until Attachments() has run.
        /// </summary>
        public int AttachmentsCount
        {
            get
            {
                return mapAttachments.Count;
            }
        }

        /// <summary>
        /// List of attachments for the current Outlook item or selection
        /// </summary>
        public List<string> Attachments()
        {
            // These values are passed by reference and carry across items: nCurrentEMailCount
            // feeds GetAttachment's duplicate-suffix counter starting at 1, and nAttachDupCount
            // receives its running count of listed attachments.
            int nCurrentEMailCount = 1;
            int nAttachDupCount = 0;
            List<string> AttachmentList = new List<string>();

            try
            {
                if (m_oSelection == null && m_oCurrentItem != null)
                {
                    GetAttachment(ref m_oCurrentItem, ref AttachmentList, ref nCurrentEMailCount, ref nAttachDupCount);
                }
                else if (m_oSelection != null)
                {
                    // Selection is 1-based; items of unsupported types are skipped but still
                    // advance nIndex.
                    for (int nIndex = 1; nIndex <= m_oSelection.Count; nIndex++)
                    {
                        m_oCurrentItem = GetSupportedOutlookItem(m_oSelection[nIndex]);
                        if (m_oCurrentItem != null)
                        {
                            GetAttachment(ref m_oCurrentItem, ref AttachmentList, ref nCurrentEMailCount, ref nAttachDupCount);

                            // The count only grows while m_bSave is false, so with m_bSave true
                            // this check never ends the loop unless the configured limit is zero
                            // or less.
                            if (HasMaximumAttachmentsReached(nAttachDupCount))
                            {
                                Log.Info("Reached Maximum attachments - " + nAttachDupCount);
                                break; //big number of attachments, so no more
                            }
                            // nIndex is the selection position, so with a limit of 3 the loop
                            // stops after the first supported item at position 3 or later.
                            if (HasMaximumEMailsForSaveAttachmentsReached(nIndex))
                            {
                                Log.Info("Reached Maximum Emails - " + nIndex);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, and whatever was collected before the failure is still
                // returned.
                WProdCloudLog.PublishException(ExceptionType.EXCEPTION, ex, "Attachments");
            }

            return AttachmentList;
        }

        /// <summary>
        /// Only these Outlook item types are wrapped; anything else yields null, so the caller
        /// skips it.
        /// </summary>
        private OutlookItem GetSupportedOutlookItem(object oItem)
        {
            if (oItem is MailItem || oItem is AppointmentItem || oItem is ContactItem || oItem is DistListItem ||
                 oItem is DocumentItem || oItem is JournalItem || oItem is MeetingItem || oItem is PostItem ||
                 oItem is RemoteItem || oItem is ReportItem || oItem is TaskItem || oItem is TaskRequestAcceptItem ||
                 oItem is TaskRequestDeclineItem || oItem is TaskRequestItem || oItem is TaskRequestUpdateItem)
            {
                return new OutlookItem(oItem);
            }
            return null;
        }

        /// <summary>
        /// Fills a caller's table of display name to attachment for the current item only, without
        /// touching the internal maps. Returns true only when the item has at least one attachment
        /// and the table is not null; skipped secured attachments do not affect success.
        /// </summary>
        public bool Attachments(ref System.Collections.Hashtable DiplayNameAttachmentMap)
        {
            bool bSuccess = false;

            try
            {
                if (m_oCurrentItem != null)
                {
                    Microsoft.Office.Interop.Outlook.Attachments oAttachments = m_oCurrentItem.Attachments;
                    if (oAttachments != null)
                    {
                        if (0 < oAttachments.Count && DiplayNameAttachmentMap != null)
                        {
                            for (int nIndex = 1; nIndex <= oAttachments.Count; nIndex++)
                            {
                                string strName = oAttachments[nIndex].DisplayName;
                                if (string.IsNullOrEmpty(strName))
                                {
                                    //Should not happen but still set to default value.
                                    strName = LocalizableResources.Untitled;
                                }
                                string strExtension = GetExtension(strName);

                                // Skip secured attachments
                                if (strExtension == ".nrl" || strExtension == ".nxl")
                                {
                                    continue;
                                }

                                // A clash is resolved once, using the 1-based attachment position,
                                // so a third attachment named "report.pdf" becomes "report_3.pdf"
                                // when that name is already taken.
                                if (DiplayNameAttachmentMap.Contains(strName))
                                {
                                    // Let's remove the extension before appending the number, 
                                    // so that file name can appear sequential.
                                    string strTempString = strName;

                                    if (0 < strExtension.Length)
                                    {
                                        int nIndexOfExtension = strName.LastIndexOf(strExtension, StringComparison.InvariantCulture);
                                        // The stem is cut only when the extension starts after
                                        // position 1, that is, when the base name has at least two
                                        // characters; otherwise the whole name stays as the stem.
                                        if (1 < nIndexOfExtension)
                                        {
                                            strTempString = strName.Substring(0, nIndexOfExtension);
                                        }
                                    }

                                    strName = strTempString + "_" + nIndex + strExtension;
                                }
                                // The indexer assignment replaces an existing entry with the same
                                // key instead of throwing.
                                DiplayNameAttachmentMap[strName] = oAttachments[nIndex];
                            }
                            bSuccess = true;
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                bSuccess = false;
                WProdCloudLog.PublishException(ExceptionType.EXCEPTION, exp, exp.ToString());
            }

            return bSuccess;
        }

        /// <summary>
        /// Appends each listable attachment of one item under a name unique within the list, and
        /// registers it with its owning item in both maps. nAttachDupCount is the next duplicate
        /// suffix and nMaxCount the running count of listed attachments; the caller shares both
        /// across items.
        /// </summary>
        private void GetAttachment(ref OutlookItem oCurrentItem, ref List<string> AttachmentList, ref int nAttachDupCount, ref int nMaxCount)
        {
            try
            {
                if (oCurrentItem != null)
                {
                    Microsoft.Office.Interop.Outlook.Attachments oAttachments = oCurrentItem.Attachments;
                    if (oAttachments != null)
                    {
                        for (int nIndex = 1; nIndex <= oAttachments.Count; nIndex++)
                        {

                            Microsoft.Office.Interop.Outlook.Attachment oAttachment = oAttachments[nIndex];

                            object obj = oAttachment;
                            // Embedded images are left out entirely, so they never appear in the
                            // list or the maps.
                            if (IsAttachmentEmbeddedImage(obj) == true)
                            {
                                continue;
                            }
                            string strName = oAttachment.DisplayName;


                            if (string.IsNullOrEmpty(strName))
                            {
                                //Should not happen but still set to default value.
                                strName = LocalizableResources.Untitled;
                            }

                            string strExtension = GetExtension(strName);

                            // Skip secured attachments
                            if (strExtension == ".nrl" || strExtension == ".nxl")
                            {
                                continue;
                            }

                            string strFileName = oAttachment.FileName;

                            string strFileExtension = GetExtension(strFileName);

                            // A file name that is nothing but its extension, such as ".pdf", gets
                            // the localized untitled text as its base; an empty name equals its
                            // empty extension and so becomes the untitled text alone.
                            if (strFileName.Equals(strFileExtension))
                            {
                                strFileName = LocalizableResources.Untitled + strFileExtension;
                            }

                            // Open SW extensions set the display name to be the original name sometimes,
                            // In these cases use the filename instead of display name.
                            if (strFileExtension == ".msg")
                            {
                                strName = strFileName;
                                strExtension = strFileExtension;
                            }

                            //in case of duplicate names append a counter to the attach name
                            //remove the extension so that DMS realizes a name is being added to it and maintains the extension
                            if (AttachmentList.Contains(strName))
                            {
                                var strTempName = strName;

                                if (0 < strExtension.Length)
                                {
                                    var nIndexOfExtension = strName.LastIndexOf(strExtension, StringComparison.InvariantCulture);
                                    if (1 < nIndexOfExtension)
                                    {
                                        strTempName = strName.Substring(0, nIndexOfExtension);
                                    }
                                }

                                // For example, a second "a.pdf" with the counter at 1 becomes
                                // "a_1.pdf" and the counter moves to 2. A new name that is already
                                // listed takes the next counter.
                                do
                                {
                                    strName = strTempName + "_" + nAttachDupCount++ + strExtension;
                                }
                                while (AttachmentList.Contains(strName));
                            }

                            // This name is the key for both maps, the dialog list and every later
                            // lookup.
                            AttachmentList.Add(strName);

                            // Store the attachment for each item
                            mapAttachments.Add(strName, oAttachment);
                            // All attachments of one item share the same OutlookItem instance as
                            // their value.
                            mapMailItems.Add(strName, oCurrentItem);

                            if (!m_bSave)
                            {
                                // The pre-increment counts this attachment first, so with a limit
                                // of 10 the loop breaks right after the tenth is added.
                                if (HasMaximumAttachmentsReached(++nMaxCount))
                                {
                                    break;//big number of attachments, so no more
                                }
                            }

                        }
                    }
                }

            }
            catch (Exception exp)
            {
                // On failure, the entries added before the error stay in the list and the maps.
                WProdCloudLog.PublishException(ExceptionType.EXCEPTION, exp, "GetAttachment - 1");

            }
        }
        /// <summary>
        /// Returns null for an unknown name; callers cast the object result back to Attachment.
        /// </summary>
        private object GetAttachment(string strDisplayName)
        {
            Microsoft.Office.Interop.Outlook.Attachment oAttachment = null;

            try
            {
                if (mapAttachments.ContainsKey(strDisplayName))
                {
                    oAttachment = mapAttachments[strDisplayName];
                }

            }
            catch (Exception exp)
            {
                WProdCloudLog.PublishException(ExceptionType.EXCEPTION, exp, "GetAttachment - 2");
            }

            return oAttachment;
        }

        /// <summary>
        /// Gives the item an attachment name was collected from, or null when the name is unknown
        /// or was added through AddAttachment.
        /// </summary>
        public OutlookItem GetMailItem(string strDisplayName)
        {
            OutlookItem mailItem = null;

            try
            {
                if (mapMailItems.ContainsKey(strDisplayName))
                {
                    mailItem = mapMailItems[strDisplayName];
                }
            }
            catch (Exception exp)
            {
                WProdCloudLog.PublishException(ExceptionType.EXCEPTION, exp, "GetMailItem - 2");
            }

            return mailItem;
        }



        public virtual bool ExcludeNrlFileType(string fileExt) => false;

        /// <summary>
        /// The threshold is inclusive: with a configured limit of 50 the check is true once the
        /// count reaches 50.
        /// </summary>
        public virtual bool HasMaximumAttachmentsReached(int nMaxCount) => nMaxCount >= MAX_ATTACHMENTS;

        public virtual bool HasMaximumEMailsForSaveAttachmentsReached(int nMaxCount) => nMaxCount >= MAX_EMailsForSaveAttachments;

        /// <summary>
        /// Returns true when the URN_EMBEDEED_BLOBID property is true. Failing that, it returns
        /// true when the URN_ATTACHMENT_FLAG value is anything but 1 or 5, including when it cannot
        /// be read; then when both the mime-type and subtype properties are non-empty; and finally
        /// when the attachment method property is 4. Any other failure, including a null
        /// attachment, is logged and yields false, so the attachment is listed.
        /// </summary>
        public virtual bool IsAttachmentEmbeddedImage(object oAttachment)
        {
            bool bFlag = false;

            try
            {
                Attachment oMailAttachment = oAttachment as Attachment;
                string URN_EMBEDEED_BLOBID = "http://schemas.microsoft.com/mapi/proptag/0x7FFE000B";
                string URN_ATTACHMENT_FLAG = "http://schemas.microsoft.com/mapi/proptag/0x37050003";
                string URN_IMAGE_MIMETYPE = "http://schemas.microsoft.com/mapi/proptag/0x3712001E";
                string URN_IMAGE_SUBTYPE = "http://schemas.microsoft.com/mapi/proptag/0x3713001E";
                string URN_ATTACHMENTMETHOD = "http://schemas.microsoft.com/mapi/proptag/0x37140003";


                PropertyAccessor oProp = oMailAttachment.PropertyAccessor;

                object vrProp = null;
                // Each optional read is guarded on its own, so a missing property leaves vrProp
                // unchanged and evaluation falls through to the next rule.
                try { vrProp = oProp.GetProperty(URN_EMBEDEED_BLOBID); }
                catch { }

                if (vrProp != null && Convert.ToBoolean(vrProp) == true)
                {
                    bFlag = true;
                }
                else
                {
                    try { vrProp = oProp.GetProperty(URN_ATTACHMENT_FLAG); }
                    catch { }

                    int nFlag = -1;
                    if (vrProp != null) nFlag = Convert.ToInt32(vrProp);
                    if (nFlag != 1 && nFlag != 5)
                    {
                        bFlag = true;
                    }
                    else
                    {
                        // These two reads are not guarded individually; an exception here reaches
                        // the outer catch and the result stays false.
                        string sImageExt = (string)oProp.GetProperty(URN_IMAGE_MIMETYPE);
                        if (sImageExt != null && String.Empty != sImageExt)
                        {
                            sImageExt = (string)oProp.GetProperty(URN_IMAGE_SUBTYPE);
                            if (sImageExt != null && String.Empty != sImageExt)
                            {
                                bFlag = true;
                            }
                        }

                        if (!bFlag)
                        {
                            try { vrProp = oProp.GetProperty(URN_ATTACHMENTMETHOD); }
                            catch { }

                            int nAttachmentMethod = -1;
                            if (vrProp != null) nAttachmentMethod = Convert.ToInt32(vrProp);
                            if (nAttachmentMethod == 4)
                            {
                                bFlag = true;
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                WProdCloudLog.PublishException(ExceptionType.EXCEPTION, exp, exp.ToString());
            }

            return bFlag;
        }

        /// <summary>
        /// Shows the dialog listing every collected name, then saves the selected names in the
        /// order SelectedItems gives, stopping at the first failed save; nothing happens when no
        /// attachments were collected.
        /// </summary>
        public void SaveAllAttachments()
        {
            try
            {

                if (mapAttachments != null && mapAttachments.Count > 0)
                {
                    IfSaveAllAttachmentsForm oSaveAttachmentForm = teldeRa.SaveAllAttachments.CreateInstance();
                    List<string> attachmentList = new List<string>();

                    foreach (string key in mapAttachments.Keys)
                    {
                        attachmentList.Add(key);
                    }
                    oSaveAttachmentForm.Initialize(attachmentList);

                    // The handler is attached only while the dialog is shown; it enables the
                    // new-version choice only when exactly one name is selected.
                    oSaveAttachmentForm.SelectionChanged += OnSelectionChanged;
                    oSaveAttachmentForm.ShowForm(new WindowWrapper(UnManagedMethods.GetForegroundWindow()));
                    oSaveAttachmentForm.SelectionChanged -= OnSelectionChanged;

                    // On cancel, the dialog is disposed and no save runs.
                    if ((oSaveAttachmentForm.UserCancelled ))
                    {
                        oSaveAttachmentForm.DisposeForm();
                        return;
                    }


                    m_bUseSameDestination = oSaveAttachmentForm.UseSameDestination;
                    bool bAsDocument = oSaveAttachmentForm.SaveAsDocument;
                    bool bSaveSuccess = true; // keep saving the selected attachments until an error happens
                    // Cleared so the first upload of this run picks its own destination, which
                    // later uploads reuse when UseSameDestination was chosen.
                    m_oDestination = null;
                    // Carries the document imported by the previous upload into the next one.
                    object outDoc = null;

                    foreach (string sName in oSaveAttachmentForm.SelectedItems)
                    {
                        if (!bSaveSuccess)
                            break;
                        if (bAsDocument)
                        {
                            bSaveSuccess = SaveAsDocument(sName, ref outDoc);
                        }
                        else
                        {
                            bSaveSuccess = SaveAsNewVersion(sName);
                        }
                    }
                    oSaveAttachmentForm.DisposeForm();
                }

            }
            catch (Exception exp)
            {
                WProdCloudLog.PublishException(ExceptionType.EXCEPTION, exp, exp.ToString());
            }
        }
        /// <summary>
        /// Uploads one collected attachment and returns true only when a document was imported and,
        /// with reuse on, a destination folder is known. With reuse on, the first success stores
        /// the returned folder; on later calls the previous document's class and subclass are
        /// copied onto that folder's attributes before it is passed as the destination.
        /// </summary>
        protected virtual bool UploadAttachment(string sName, ref object outDoc)
        {
            bool bRetVal = false;      // True only if SaveAsDocument successful
            if (HasAttachments == true)
            {

                AttachmentHandler attachmentHandler = GetAttachmentHandler(sName);
                if (attachmentHandler != null)
                {
                    if (outDoc != null && m_oDestination != null && m_bUseSameDestination == true)
                    {
                        WDocument doc = outDoc as WDocument;
                        m_oDestination.SetAttributeByID(WSProfileAttributeID.WSProfileAttrID_Class, doc.Class);
                        m_oDestination.SetAttributeByID(WSProfileAttributeID.WSProfileAttrID_SubClass, doc.SubClass);
                    }

                    // Without reuse no folder is passed, so each upload chooses its own
                    // destination.
                    var dest = m_bUseSameDestination ? m_oDestination : null;
                    var result = attachmentHandler.UploadAttachment(dest, ActiveWindow, outDoc, m_bUseSameDestination);
                    if (result != null && result.Success)
                    {
                        var destObject = result.DestinationObject;
                        outDoc = result.ImportedDocument;

                        if (m_oDestination == null && destObject != null && destObject is IWFolder)
                        {
                            m_oDestination = destObject as IWFolder;
                        }

                        // Example: with reuse on, a first upload that returns both a folder and a
                        // document succeeds; one that returns no folder counts as failed, and
                        // SaveAllAttachments then stops.
                        bRetVal = outDoc != null && (!m_bUseSameDestination || m_oDestination != null);
                    }
                }
            }

            return bRetVal;
        }

        protected virtual bool HasAttachments
        {
            get { return mapAttachments != null && mapAttachments.Count > 0; }
        }

        /// <summary>
        /// The store and check calls bracket the upload; the check still runs after an exception,
        /// because the catch logs it and leaves the result false.
        /// </summary>
        public bool SaveAsDocument(string sName, ref object outDoc)
        {
            bool bRetVal = false;      // True only if SaveAsDocument successful

            ConnectionMgr.StoreConnectivityState();
            try
            {
                bRetVal = UploadAttachment(sName, ref outDoc);
            }
            catch (Exception exp)
            {
                WProdCloudLog.PublishException(ExceptionType.EXCEPTION, exp, exp.ToString());
            }

            ConnectionMgr.CheckIfConnectivityChanged();
            return bRetVal;
        }

        /// <summary>
        /// Needs both an entry in mapAttachments and its owning item in mapMailItems; if either is
        /// missing it logs and returns null, which UploadAttachment treats as a failed save.
        /// </summary>
        protected virtual AttachmentHandler GetAttachmentHandler(string sName)
        {
            AttachmentHandler attachmentHandler = null;

            // Get the attachment object based on selected display name(attachment name)
            Microsoft.Office.Interop.Outlook.Attachment oAttachment = GetAttachment(sName) as Microsoft.Office.Interop.Outlook.Attachment;
            if (oAttachment != null)
            {
                IOutlookAttachmentWrapper oAttachWrapper = new OutlookAttachmentWrapper(oAttachment);

                // Get the mail item instance to which the selected attachment belongs
                OutlookItem oMailItem = GetMailItem(sName);
                if (oMailItem != null)
                {
                    attachmentHandler = new AttachmentHandler(sName, oAttachWrapper, oMailItem);
                }
                else
                {
                    Log.Debug("Attachment file " + sName + " - not found...",0);
                }
            }
            else
            {
                Log.Debug("MailItem for Attach - " + sName + " - not found.",0);
            }
            return attachmentHandler;
        }

        /// <summary>
        /// Writes the attachment into a new folder under local application data named with a fresh
        /// GUID, so each call gets its own folder, and the file keeps the attachment's extension.
        /// Returns true only when the saved file exists and is not empty.
        /// </summary>
        protected bool GetAttachmentAsFile(string sAttachmentName, out string sFilePath)
        {
            sFilePath = "";
            Microsoft.Office.Interop.Outlook.Attachment oAttachment = GetAttachment(sAttachmentName) as Microsoft.Office.Interop.Outlook.Attachment;
            if (oAttachment == null)
            {
                Log.Debug("Attachment file " + sAttachmentName + " - not found...",0);
                return false;
            }

            String strTemporaryTempDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + Constants.LOCAL_EMMTEMP + Guid.NewGuid();
            Directory.CreateDirectory(strTemporaryTempDir);
            sFilePath = strTemporaryTempDir + "\\" + GetRandomFileNameWithAttachmentExtension(sAttachmentName);
            oAttachment.SaveAsFile(sFilePath);

            return File.Exists(sFilePath) && FileUtil.FileSize(sFilePath) > 0;
        }

        /// <summary>
        /// Only the extension comes from the attachment name; the base comes from
        /// Path.GetRandomFileName, so "report.pdf" yields a random base plus ".pdf".
        /// </summary>
        protected string GetRandomFileNameWithAttachmentExtension(string sAttachmentName)
        {
            return FileUtil.RemoveExtension(System.IO.Path.GetRandomFileName()) + Path.GetExtension(sAttachmentName);
        }

        /// <summary>
        /// Deletes the file and then its folder, which Directory.Delete removes only when empty.
        /// The counter check passes for 1 to 4, so there are at most four attempts; each failure
        /// yields the thread with Sleep(0), and the last failure is silent.
        /// </summary>
        protected void DeleteFileResiliently(string sFilePath)
        {
            bool bDeleted = false;
            int nMaxAttempt = 1;
            while (!bDeleted && nMaxAttempt++ < 5)
            {
                try
                {
                    File.Delete(sFilePath);
                    // A retry after the file is already gone still reaches this step, since
                    // File.Delete does not throw for a missing file.
                    Directory.Delete(Path.GetDirectoryName(sFilePath));
                    bDeleted = true;
                }

                catch (Exception)
                {
                    System.Threading.Thread.Sleep(0);
                    // not much to do
                }
            }
        }

        /// <summary>
        /// Builds the context that the new-version command reads from the owning item's sender,
        /// send time and the attachment name. Returns false only when the name has no owning item;
        /// an exception while adding values is swallowed, and the partly filled context still
        /// counts as success.
        /// </summary>
        protected bool GetSaveAttachmentAsNewVersionContextItems(string sAttachmentName, out IWContextItems oContextItems)
        {
            OutlookItem oCurrentMail = GetMailItem(sAttachmentName);
            if (oCurrentMail != null)
            {
                oContextItems = ObjectsCreator.CreateWContextItems();
                try
                {
                    string sDisplayName;
                    // The sender name is added only when non-empty; the address and send time are
                    // added as they are.
                    if (!string.IsNullOrEmpty(sDisplayName = oCurrentMail.SenderName))
                    {
                        oContextItems.Add("daldaTia.Email.SenderName", sDisplayName);
                    }
                    oContextItems.Add("daldaTia.Email.SenderEmailAddress", oCurrentMail.SenderSMTPAddress);
                    oContextItems.Add("daldaTia.Email.SentDate", oCurrentMail?.SentOn);
                    oContextItems.Add("daldaTia.Email.AttachmentName", sAttachmentName);

                }
                catch
                {
                }

            }
            else
            {
                oContextItems = null;
                Log.Debug("MailItem for Attach - " + sAttachmentName + " - not found...",0);
            }

            return oContextItems != null;          // True only if GetSaveAttachmentAsNewVersionContextItems successful
        }

        /// <summary>
        /// The context is built first, so a name without an owning item fails before any file is
        /// written; only then is the attachment copied to the temporary file the command reads.
        /// </summary>
        public bool SaveAsNewVersion(string sName)
        {
            bool bRetVal = false;
            string sFilePath = null;
            bool bFileToDelete = false;

            ConnectionMgr.StoreConnectivityState();
            try
            {
                IWContextItems context;
                if (this.mapAttachments != null &&
                    this.mapAttachments.Count > 0 &&
                    GetSaveAttachmentAsNewVersionContextItems(sName, out context) &&
                    GetAttachmentAsFile(sName, out sFilePath))
                {
                    // Set once both checks pass, so the finally block removes the file and its
                    // temporary folder whether the command succeeds or throws.
                    bFileToDelete = true;
                    IWSaveAttAsVersionCmd oSaveAttAsVerCmd = ObjectsCreator.CreateSaveAttAsVerCmd();
                    oSaveAttAsVerCmd.FileFullName = sFilePath;
                    // The configured copy-previous-comment setting goes into the context before
                    // Initialize, so the command receives it.
                    context.Add("daldaTia.Email.AttachmentCopyPreviousComment", ConfigFileReader.EmailAttachmentCopyPreviousComment);
                    ((oSaveAttAsVerCmd as IWCommand)).Initialize(context);
                    ((oSaveAttAsVerCmd as IWCommand)).Execute();
                    bRetVal = true;
                }

            }
            catch (Exception exp)
            {
                WProdCloudLog.PublishException(ExceptionType.EXCEPTION, exp, exp.ToString());
            }
            finally
            {
                if (bFileToDelete) DeleteFileResiliently(sFilePath);
            }

            ConnectionMgr.CheckIfConnectivityChanged();
            return bRetVal;
        }


        /// <summary>
        /// With none or several attachments selected, the new-version choice is disabled.
        /// </summary>
        private void OnSelectionChanged(object sender, EventArgs e)
        {
            if (sender is IfSaveAllAttachmentsForm)
            {
                IfSaveAllAttachmentsForm attachObj = sender as IfSaveAllAttachmentsForm;
                attachObj.EnableNewVersion(attachObj.SelectedItems.Count == 1);
            }
        }

        public int ID
        {
            get { return id; }
        }

        public OutlookItem CurrentItem
        {
            get { return m_oCurrentItem; }
        }
        /// <summary>
        /// Adds only to mapAttachments, with no owning item, so GetMailItem returns null for this
        /// name and GetAttachmentHandler gives null. A null is stored when oAttach is not an
        /// Attachment, and an existing name makes Add throw.
        /// </summary>
        protected virtual void AddAttachment(String sName, Object oAttach)
        {
            mapAttachments.Add(sName, oAttach as Attachment);
        }
    }
}
