/*
 * Saves one Outlook attachment into a new temporary folder, uploads it through a command chosen by
 * file type and destination, and then deletes the temporary copy. UploadAttachment drives the
 * flow. GetAttachmentAsFile writes the file and RemoveSmartDocumentTag strips tags from that copy.
 * IsMsgAttachment then decides whether message headers are read through MAPI or taken from the
 * enclosing Outlook item. PopulateContextItems gathers these values into one context-items object,
 * and DoExecute runs the command and reads the outcome back from that same object. The static
 * DoInsertAttachments runs the insert-document command for the current item and, when secure send
 * is supported, attaches any returned large files as shares.
 */
using daldaTia;
using daldaTia.iwCommands;
using daldaTia.iwObjects;
using daldaTia.IWInterfaces;
using daldaTia.Utilities;
using pelveVioEMMCommon;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Linq;
using pelveVioEMMCommonObjects;
using Exception = System.Exception;

namespace teldeRa
{
	public class AttachmentHandler
	{
		private const int MAX_PATH = 242; //  'file path + file name' should not exceed 242 characters

		/// <summary>
		/// Source of the file bytes; when null, GetAttachmentAsFile returns an empty path and the
		/// upload ends as a failed result.
		/// </summary>
		private readonly IOutlookAttachmentWrapper m_oAttachment;

        /// <summary>
        /// Supplies sender name, address and sent date for non-.msg uploads; it must also be
        /// non-null for the attachment to be saved at all.
        /// </summary>
        private readonly OutlookItem m_oOutlookItem;

        /// <summary>
        /// Used as the file name of the temporary copy after invalid characters are stripped, and,
        /// without its extension, as the description of non-.msg uploads.
        /// </summary>
        private readonly string m_Name;

        public AttachmentHandler(string sName, IOutlookAttachmentWrapper oAtt, OutlookItem oOutlookItem)
        {
            m_oAttachment = oAtt;
            m_oOutlookItem = oOutlookItem;
            m_Name = sName;
        }

        /// <summary>
        /// Settings are added to the context items before Initialize, and after Execute the same
        /// object is read back for the 'AttachLargeFiles' list, so the command returns its results
        /// through it.
        /// </summary>
        public static void DoInsertAttachments(object currentItem)
        {
            try
            {
                WInsertDocumentCmd oInsertCmd = new WInsertDocumentCmd();
                WContextItems oInsertCItems = new WContextItems();
                oInsertCItems.Add("CurrentItem", currentItem);
                oInsertCItems.Add("ActiveWindowHWnd", ActiveWindow.GetActiveWindowHandle());
                oInsertCItems.Add("ApplicationName", "Outlook");
                oInsertCItems.Add("daldaTia.CallFromInsertAttachment", true);
                oInsertCItems.Add("daldaTia.IgnoreInUseFile", true);                
                oInsertCItems.Add("daldaTia.Emm_Config.InsertLinkAsAttachmentOnly", ConfigFileReader.InsertLinkAsAttachmentOnly);

                bool secureSendEnabled = MailItemWrapper.IsSecureSendSupported(currentItem);
                oInsertCItems.Add("IsSecureSendEnabled", secureSendEnabled);
                
                oInsertCmd.Initialize(oInsertCItems);
                oInsertCmd.Execute();

                // Large files are attached as shares only when secure send is supported and the
                // command left a non-empty array; items that are not mail items are skipped.
                if (secureSendEnabled)
                {
                    string[] shareArr = oInsertCItems.ObjectByName("AttachLargeFiles") as string[];
                    if (shareArr != null && shareArr.Length > 0)
                    {
                        var mailItem = currentItem as MailItem;
                        if (mailItem != null)
                        {
                            MailItemWrapper mailItemWrapper = InspectorManager.GetMailItemWrapper(mailItem);
                            mailItemWrapper.AttachShareFiles(mailItem, shareArr, false);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure is logged and not rethrown, so the caller cannot tell whether the
                // insert ran.
                WProdCloudLog.PublishException(ExceptionType.eUnhandled, e, e.Message);
            }
        }
        public virtual UploadResult UploadAttachment(IWFolder oDestination, IntPtr ActiveWindow, object OriginalDoc, bool bUseSameDestination)
        {
            UploadResult oUploadResult = UploadResult.FailedResult;
            string sFilename = GetAttachmentAsFile(m_Name);

            // A missing or zero-length file, including the empty path returned when no attachment
            // or item is set, leaves the result as FailedResult and skips cleanup.
            if (File.Exists(sFilename) && FileUtil.FileSize(sFilename) > 0)
            {
                // Tags are removed from the temporary copy before its type is checked and before
                // upload, so the uploaded bytes are the cleaned ones.
                RemoveSmartDocumentTag(sFilename);

                bool isMsgAttachment = IsMsgAttachment(sFilename);
                IWCommand oImportcmd = GetUploadCommand(oDestination, isMsgAttachment);
                IWContextItems oCItems = PopulateContextItems(oDestination, ActiveWindow, isMsgAttachment, sFilename, OriginalDoc, bUseSameDestination);
                oUploadResult = DoExecute(oImportcmd, oCItems);
                // Runs only after DoExecute returns, once the command is done with the file.
                CleanupTempPathAndFile(sFilename);
            }

            return oUploadResult;
        }
        /// <summary>
        /// Deletes the file and then its folder, retrying on any exception. With i starting at 1,
        /// the test i++ &lt; 5 passes for i = 1, 2, 3 and 4, so there are at most four attempts,
        /// and Thread.Sleep(0) only yields the rest of the time slice between them.
        /// Directory.Delete without recursion succeeds only on an empty folder, which is why the
        /// file goes first. A failure after the last attempt is dropped silently.
        /// </summary>
        protected void CleanupTempPathAndFile(string sFilename)
        {
            bool bSuccess = false;
            string sDirectoryName = Path.GetDirectoryName(sFilename);
            int i = 1;
            while (!bSuccess && i++ < 5)
            {
                try
                {
                    if (File.Exists(sFilename))
                    {
                        File.Delete(sFilename);
                    }

                    if (Directory.Exists(sDirectoryName))
                    {
                        Directory.Delete(sDirectoryName);
                    }
                    bSuccess = true;
                }
                catch (Exception)
                {
                    Thread.Sleep(0);
                    bSuccess = false;
                }
            }
        }
        /// <summary>
        /// Success means the command produced a document: 'daldaTia.NewDocument' is read first and
        /// 'ImportedDocument' is the fallback key. A null command returns a failed result with both
        /// objects null.
        /// </summary>
        protected UploadResult DoExecute(IWCommand oImportcmd, IWContextItems oCItems)
        {
            UploadResult oUploadResult = new UploadResult
            {
                Success = false
            };
            if (oImportcmd != null)
            {
                oImportcmd.Initialize(oCItems);
                oImportcmd.Execute();

                oUploadResult.DestinationObject = oCItems.ObjectByName("DestinationObject");
                oUploadResult.ImportedDocument = oCItems.ObjectByName("daldaTia.NewDocument");
                if (oUploadResult.ImportedDocument == null)
                {
                    oUploadResult.ImportedDocument = oCItems.ObjectByName("ImportedDocument");
                }
                oUploadResult.Success = (oUploadResult.ImportedDocument != null);
            }

            return oUploadResult;
        }
        /// <summary>
        /// Builds the input for the upload command. A zero window handle is replaced by the current
        /// active window. The destination and its document class and subclass are added only when a
        /// destination is given, which matches GetUploadCommand choosing the file-save command for
        /// a null destination.
        /// </summary>
        protected IWContextItems PopulateContextItems(IWFolder oDestination, IntPtr ActiveWindow, bool isMsgAttachment, string sFilename, object OriginalDoc, bool bUseSameDestination)
        {
            IWContextItems oCItems = ObjectsCreator.CreateWContextItems();

            oCItems.Add(CONSTANTS.LocalFileFullName, sFilename);
            if (ActiveWindow == IntPtr.Zero)
            {
                ActiveWindow = teldeRa.ActiveWindow.GetActiveWindowHandle();
            }
            oCItems.Add("ActiveWindowHWnd", ActiveWindow);
            oCItems.Add("daldaTia.Footer.UpdateBeforeUpload", true);

            if (oDestination != null)
                oCItems.Add("DestinationObject", oDestination);

            if (bUseSameDestination)
            {
                IWDocument oOriginalDoc = OriginalDoc as IWDocument;
                if (oOriginalDoc != null)
                {
                    // The original document's description is cleared in place before it is passed
                    // on, so the caller's object is changed too.
                    oOriginalDoc.Description = "";
                    oCItems.Add("daldaTia.OriginalDocument", oOriginalDoc);
                }
            }

            // .msg files are opened to read their own headers; other files take their metadata
            // from the Outlook item that holds the attachment.
            if (isMsgAttachment)
            {
                CopyMessageAttachmentPropertiesToContextItems(sFilename, oCItems);
            }
            else
            {
                CopyMessagePropertiesToContextItems(sFilename, oCItems);
            }

            if (oDestination != null)
            {
                object oClass = oDestination.GetAttributeValueByID(WSProfileAttributeID.WS_AttributeId_DocClass);
                if (oClass != null)
                {
                    oCItems.Add("daldaTia.Import.DocClass", oClass);
                }
                object oSubclass = oDestination.GetAttributeValueByID(WSProfileAttributeID.WS_AttributeId_DocSubclass);
                if (oSubclass != null)
                {
                    oCItems.Add("daldaTia.Import.DocSubclass", oSubclass);
                }
            }
            return oCItems;
        }
        /// <summary>
        /// Any exception is swallowed, so items added before the failing property read stay in the
        /// collection. The sender name is skipped when empty, while the address and sent date are
        /// added as returned.
        /// </summary>
        protected void CopyMessagePropertiesToContextItems(string sFilename, IWContextItems oCItems)
        {
            try
            {
                oCItems.Add("daldaTia.Import.DocDescription", Path.GetFileNameWithoutExtension(m_Name));
                if (m_oOutlookItem != null)
                {
                    var sSenderName = m_oOutlookItem.SenderName;
                    if (!string.IsNullOrEmpty(sSenderName))
                    {
                        oCItems.Add("daldaTia.Email.SenderName", sSenderName);
                    }
                    oCItems.Add("daldaTia.Email.SenderEmailAddress", m_oOutlookItem.SenderSMTPAddress);
                    oCItems.Add("daldaTia.Email.SentDate", m_oOutlookItem.SentOn);
                }
            }
            catch
            {
            }
        }        

        private static Interop.IMANMAPI.MAPIExMessage CreateMapiMessageAttachment()
        {
            return GlobalFunctions.CreateMAPIExMessage();
        }

        /// <summary>
        /// Null values are skipped, so a message without a given header leaves that key out instead
        /// of adding null.
        /// </summary>
        private static void AddToContextItems(IWContextItems oCItems, string sName, object value)
        {
            if (value != null)
                oCItems.Add(sName, value);
        }

        /// <summary>
        /// Loads the saved .msg file into a MAPI message and copies its headers into fixed context
        /// keys; the sender name goes to both Custom13 and the email sender key. Returns false when
        /// no MAPI message is created or any step throws, and true only after every value is copied
        /// and the message is released.
        /// </summary>
        protected bool CopyMessageAttachmentPropertiesToContextItems(string sFilename, IWContextItems oCItems)
        {
            bool success = false;
            Interop.IMANMAPI.MAPIExMessage mapiMessage = null;
            try
            {
                mapiMessage = CreateMapiMessageAttachment();
                if (mapiMessage != null)
                {
                    mapiMessage.LoadFromFile(sFilename, false);

                    AddToContextItems(oCItems, "daldaTia.Import.DocDescription", mapiMessage.Subject);
                    AddToContextItems(oCItems, "daldaTia.Import.MessageID", mapiMessage.MessageId);
                    AddToContextItems(oCItems, "daldaTia.Import.Custom13", mapiMessage.SenderName);
                    AddToContextItems(oCItems, "daldaTia.Email.SenderName", mapiMessage.SenderName);
                    AddToContextItems(oCItems, "daldaTia.Import.Custom14", mapiMessage.DisplayTo);
                    AddToContextItems(oCItems, "daldaTia.Import.Custom15", mapiMessage.DisplayCc);
                    // BCC recipients are added only when the configuration does not ask for them
                    // to be removed.
                    if (!ConfigFileReader.RemoveBCC)
                        AddToContextItems(oCItems, "daldaTia.Import.Custom16", mapiMessage.DisplayBcc);

                    // Mark date sent / date received as UTC.
                    AddToContextItems(oCItems, "daldaTia.Import.Custom21", DateTime.SpecifyKind(mapiMessage.ClientSubmitTime, DateTimeKind.Utc));
                    AddToContextItems(oCItems, "daldaTia.Email.SentDate", DateTime.SpecifyKind(mapiMessage.ClientSubmitTime, DateTimeKind.Utc));

                    // Delivery times with a year before 1971 are left out; the submit time above
                    // has no such check.
                    if (mapiMessage.MessageDeliveryTime.Year >= 1971)
                    {
                        AddToContextItems(oCItems, "daldaTia.Import.Custom22", DateTime.SpecifyKind(mapiMessage.MessageDeliveryTime, DateTimeKind.Utc));
                    }

                    AddToContextItems(oCItems, "daldaTia.Email.SenderEmailAddress", mapiMessage.SenderSMTPAddress);

                    AddToContextItems(oCItems, "daldaTia.Import.HasAttachment", mapiMessage.HasAttachments2);                    
                    // Detach and release end the COM reference before success is reported.
                    mapiMessage.Detach();
                    Marshal.ReleaseComObject(mapiMessage);

                    success = true;
                }
            }
            catch
            {
            }

            return success;
        }
        /// <summary>
        /// A null destination selects the file-save command whatever the file type; otherwise .msg
        /// files use the import command and every other file the document-import command.
        /// </summary>
        protected IWCommand GetUploadCommand(IWFolder oDestination, bool isMsgAttachment)
        {
            IWCommand oImportcmd;

            if (oDestination != null)
            {
                if (isMsgAttachment)
                {
                    oImportcmd = ObjectsCreator.CreateImportCmd();
                }
                else
                {
                    oImportcmd = ObjectsCreator.CreateDocImportCmd();
                }
            }
            else
            {
                oImportcmd = ObjectsCreator.CreateFileSaveCmd();
            }

            return oImportcmd;
        }
        /// <summary>
        /// A name with no extension counts as a message, so 'Report' is treated like 'Report.msg'.
        /// The comparison ignores case, so '.MSG' also matches.
        /// </summary>
        protected bool IsMsgAttachment(string sFilename)
        {
            string extension = Path.GetExtension(sFilename);
            if (string.IsNullOrEmpty(extension))
                extension = ".msg";
            return (string.Compare(extension, ".msg", true, CultureInfo.InvariantCulture) == 0);
        }
        /// <summary>
        /// A new GUID on each call gives each attachment its own folder under local application
        /// data, so attachments with the same name never collide. The folder is created before any
        /// file is written.
        /// </summary>
        protected string GetUniqueTempPath()
        {
            string sPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + Constants.LOCAL_EMMTEMP + Guid.NewGuid().ToString();
            Directory.CreateDirectory(sPath);
            return sPath;
        }
        /// <summary>
        /// Removes every invalid file-name character, then shortens the name if the folder path
        /// length len plus the name length reaches MAX_PATH, keeping the text from the last dot as
        /// the extension. Example: len 100 and a 150-character name ending '.pdf' give 250, so
        /// iMaxLength is 142 and the extension length is 4. The result is the first 138 characters
        /// plus '.pdf', 142 in all. A name with no dot, or with its only dot at index 0, keeps no
        /// extension.
        /// </summary>
        internal string GetSafeFilename(string filename, int len)
        {
            string filename1 = string.Join("", filename.Split(Path.GetInvalidFileNameChars()));
            if (len + filename1.Length >= MAX_PATH)
            {
                // SET THE MAX PATH AS 242. EXTREMELY LENGTH LETTERS OR SPECIAL CHARACTERS ADDED IN SUBJECT RESULT IN A PATH MORE THAN ACCEPTED.
                int iMaxLength = MAX_PATH - len;
                int i = filename1.LastIndexOf(".", StringComparison.InvariantCulture);
                int iExtensionLen = 0;
                if (i > 0)
                {
                    iExtensionLen = filename1.Length - i;
                }
                filename1 = filename1.Substring(0, iMaxLength - iExtensionLen) + filename1.Substring(filename1.Length - iExtensionLen);
            }
            return filename1;
        }
        /// <summary>
        /// The temporary folder is created even when nothing is saved, and in that case the empty
        /// string is returned.
        /// </summary>
        protected string GetAttachmentAsFile(string sName)
        {
            string sFullName = string.Empty;
            string sPath = GetUniqueTempPath();

            if (m_oAttachment != null && m_oOutlookItem != null)
            {
                sFullName = sPath + @"\" + GetSafeFilename(sName, sPath.Length);
                m_oAttachment.SaveAsFile(sFullName);
            }

            return sFullName;
        }
        /// <summary>
        /// The path is added to the same items object after Initialize but before Execute, so the
        /// command sees it when it runs.
        /// </summary>
        public static void RemoveSmartDocumentTag(string fullName)
        {
            IWCommand oCmdRemoveSmartDocTag = ObjectsCreator.CreateRemoveSmartDocumentTagCmd();
            IWContextItems oRSDItems = ObjectsCreator.CreateWContextItems();
            oCmdRemoveSmartDocTag.Initialize(oRSDItems);

            //now remove the RSD IDs in the temp file
            oRSDItems.Add("daldaTia.Local.FileFullName", fullName);
            oCmdRemoveSmartDocTag.Execute();
        }
    }
}
