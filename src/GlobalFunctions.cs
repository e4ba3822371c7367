/*
 * Helpers for Outlook code that links Outlook folders to filing folders held in server databases,
 * and for filing mail into them. Link rows in Globals.SuggestionDB tie an Outlook folder entry id
 * to a database and a folder id. The "database!folderId" string built from a row picks a REST
 * client through ConnectionMgr. That client lists or deletes filing folder records, and those
 * records are matched back to Outlook folders through GetFolderEntryId. Folder creation goes
 * through ShouldCallLinkFileFolder and LinkFilingFolder; the edit and delete commands go through
 * GetFilingFolder, ResolveLinkFolder and DeleteFolderLinkRecursively, which also remove the folder
 * name suffix and the custom icon. Shared state sits in static properties: the last prompted
 * folder entry id and the tick counts of recent explorer activity.
 */
using daldaTia.IWInterfaces;
using daldaTia.Utilities;
using daldaTia.Common.Properties;
using daldaTia.iwObjects;
using daldaTia.iwCommands;
using pelveVioEMMCommon;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Linq;
using Microsoft.Office.Interop.Outlook;
using stdole;
using Exception = System.Exception;

namespace teldeRa
{
    /// <summary>
    /// Every member is static. The only state is held in the static properties and fields at the
    /// end of the class, which LinkFilingFolder and ShouldCallLinkFileFolder read and write. Many
    /// members catch their own exceptions, publish them through WProdCloudLog and return null,
    /// false or an empty value instead of throwing.
    /// </summary>
    public static class GlobalFunctions
    {
        /// <summary>
        /// Gets the first item from conversation thread from explorer.
        /// </summary>
        /// <param name="objExplorer">The object explorer.</param>
        /// <returns></returns>
        public static object GetFirstItemFromConversationThreadFromExplorer(object objExplorer)
        {
            // This stays null unless the current view is a table view and its selection yields a
            // mail item, so callers get null for other view types, for missing explorer, selection
            // or folder objects, and after any exception.
            MailItem moMailItem = null;
            Log.TraceEnter();
            try
            {
                // Look for the selected email
                Explorer oExplorer = objExplorer as Explorer;
                if (oExplorer == null)
                {
                    Log.Info("GetFirstItemFromConversationThread - Explorer is NULL");
                }
                else
                {
                    // Each level (explorer, selection, current folder) is null-checked and logged
                    // on its own, so the log shows which one was missing; none of these cases
                    // raises anything to the caller.
                    Selection oSelection = oExplorer.Selection;
                    if (oSelection == null)
                    {
                        Log.Info("GetFirstItemFromConversationThread - Current Selection is NULL");
                    }
                    else
                    {
                        Microsoft.Office.Interop.Outlook.MAPIFolder currentFolder = oExplorer.CurrentFolder;
                        if (currentFolder == null)
                        {
                            Log.Info("GetFirstItemFromConversationThread - CurrentFolder is NULL");
                        }
                        //Current view should be a list (table) view in order to work.
                        else if (null != currentFolder.CurrentView && currentFolder.CurrentView.ViewType == OlViewType.olTableView)
                        {
                            // The work is delegated to the selection-based lookup, and the as cast
                            // turns any non-mail result into null.
                            moMailItem = GetFirstItemFromConversationThreadFromSelection(oSelection) as MailItem;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any COM failure while reading the selection, folder or view lands here; it is
                // published and the method still returns null.
                WProdCloudLog.PublishException(ExceptionType.ERROR, ex, "GetFirstItemFromConversationThread");
            }

            Log.TraceExit();
            return moMailItem;
        }


        /// <summary>
        ///  Gets the first mail item from the conversation headers of the selection.
        /// </summary>
        /// <param name="objSelection"></param>
        /// <returns></returns>
        public static object GetFirstItemFromConversationThreadFromSelection(object objSelection)
        {
            MailItem moMailItem = null;
            bool breakFlag = false;
            // An argument that is not a Selection, including null, becomes null here and is only
            // logged below.
            Selection oSelection = objSelection as Selection;
            Log.TraceEnter();
            try
            {
                if (oSelection == null)
                {
                    Log.Info("GetFirstItemFromConversationThread - Current Selection is NULL");
                }
                else
                {
                    // The selection is re-read as conversation headers. A null or empty result
                    // (Count 0) leaves the method returning null without entering the loops.
                    Selection arrSelection = oSelection.GetSelection(OlSelectionContents.olConversationHeaders);
                    if (arrSelection != null && arrSelection.Count != 0)
                    {
                        // Headers are scanned in selection order, and the items of each header are
                        // read from index 1 because Outlook collections are 1-based. The first
                        // item that is a MailItem wins. Items of other types are skipped, and if a
                        // whole conversation holds no mail item, the next header is tried.
                        foreach (ConversationHeader oConversationHeader in arrSelection)
                        {
                            SimpleItems oSimpleItems = oConversationHeader.GetItems();
                            for (int j = 1; j <= oSimpleItems.Count; j++)
                            {
                                if (oSimpleItems[j] is MailItem)
                                {
                                    moMailItem = oSimpleItems[j] as MailItem;
                                    // The inner break only leaves the item loop; breakFlag carries
                                    // the result out so that the header loop stops too.
                                    breakFlag = true;
                                    break;
                                }
                            }
                            if (breakFlag)
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.ERROR, ex, "GetFirstItemFromConversationThread2");
            }

            Log.TraceExit();
            return moMailItem;
        }

        /// <summary>
        /// Checks to see if the given folder is valid to use as a filing folder
        /// </summary>
        /// <param name="oSelectedFolder">reference parameter that should not be null if the function returns true</param>
        /// <returns>returns whether the selected folder is valid</returns>
        public static bool IsValidFolder(ref IWFolder oSelectedFolder)
        {
            // This overload shows warning boxes when it rejects a folder; callers that need a
            // silent check use the two-argument overload with suppressErrorMessage true.
            return IsValidFolder(ref oSelectedFolder, false);
        }

        /// <summary>
        /// Returns true only when oSelectedFolder ends up pointing at a location with read-write or
        /// owner rights. Folders of the two folder types and workspaces are judged on their own
        /// rights. Search entries are resolved through their shortcut, and the ref argument is
        /// replaced by the linked folder. Tab folders and every other type are rejected. A
        /// rejection normally sets the ref argument to null, but a search entry that cannot be
        /// resolved leaves it unchanged and returns false with no message.
        /// </summary>
        public static bool IsValidFolder(ref IWFolder oSelectedFolder, bool suppressErrorMessage)
        {
            bool bFoundValid = false;
            try
            {
                if (oSelectedFolder != null)
                {
                    if (oSelectedFolder.WSType == WSTypes.WST_FOLDER ||
                        oSelectedFolder.WSType == WSTypes.WST_FLDRSHURL)
                    {
                        // Any right other than read-write or owner rejects the folder. The warning
                        // names the folder and is skipped when suppressErrorMessage is true.
                        WSAccessRights wsRights = oSelectedFolder.EffectiveRights;
                        if (wsRights != WSAccessRights.WS_READWRITE &&
                            wsRights != WSAccessRights.WS_OWNER) // can only file in RW or Owner
                        {
                            if (!suppressErrorMessage)
                                iwMessageBox.Show(String.Format(LocalizableResources.FolderPermissionWarningMessage, oSelectedFolder.Name),
                                    LocalizableResources.daldaTiaLabel, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            // Clearing the caller's variable on rejection means that a caller
                            // which reads oSelectedFolder instead of the return value still gets
                            // no folder.
                            oSelectedFolder = null;
                        }
                        else
                            bFoundValid = true;
                    }
                    else if (oSelectedFolder.WSType == WSTypes.WST_WORKSPACE)
                    {
                        // The rights rule is the same as for plain folders; here the folder name
                        // in the warning is read through the IWWorkspace view of the object.
                        IWWorkspace pWorkspace = oSelectedFolder as IWWorkspace;
                        WSAccessRights wsRights = oSelectedFolder.EffectiveRights;
                        if (wsRights != WSAccessRights.WS_READWRITE && wsRights != WSAccessRights.WS_OWNER)
                        {
                            if (!suppressErrorMessage)
                                iwMessageBox.Show(String.Format(LocalizableResources.FolderPermissionWarningMessage, pWorkspace.Name), LocalizableResources.daldaTiaLabel,
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            oSelectedFolder = null;
                        }
                        else
                            bFoundValid = true;
                    }
                    else if (oSelectedFolder.WSType == WSTypes.WST_SEARCH_FOLDER
                            || String.Compare(oSelectedFolder.Folder_Type, "search", StringComparison.InvariantCulture) == 0)
                    {
                        // A search entry is recognised by its WSType or by a Folder_Type that
                        // equals "search" exactly (culture-invariant and case-sensitive). Only an
                        // IWFolderShortcut that resolves to a WFolder is checked further.
                        // Otherwise no branch below runs, so the method returns false with no
                        // message and no change to the ref argument.
                        IWFolderShortcut pFolderShortcut = oSelectedFolder as IWFolderShortcut;
                        if (pFolderShortcut != null)
                        {
                            WFolder pLinkedFolder = pFolderShortcut.Resolve() as WFolder;
                            if (pLinkedFolder != null)
                            {
                                WSAccessRights wsRights = pLinkedFolder.EffectiveRights;
                                if (wsRights != WSAccessRights.WS_READWRITE && wsRights != WSAccessRights.WS_OWNER)
                                {
                                    if (!suppressErrorMessage)
                                        iwMessageBox.Show(String.Format(LocalizableResources.FolderPermissionWarningMessage, pLinkedFolder.Name), LocalizableResources.daldaTiaLabel,
                                        MessageBoxButtons.OK, MessageBoxIcon.Warning);

                                    oSelectedFolder = null;
                                }
                                else
                                {
                                    // On success the caller's variable refers to the resolved
                                    // target folder, not to the shortcut, so later filing goes to
                                    // the linked folder.
                                    oSelectedFolder = pLinkedFolder;
                                    bFoundValid = true;
                                }
                            }
                        }
                    }
                    else if (oSelectedFolder.WSType == WSTypes.WST_TAB_FOLDER
                        || String.Compare(oSelectedFolder.Folder_Type, "tab", StringComparison.InvariantCulture) == 0)
                    {
                        // Tab folders are never valid filing targets. Unlike the permission cases,
                        // this shows the invalid-location message with an error icon.
                        if (!suppressErrorMessage)
                            iwMessageBox.Show(LocalizableResources.InvalidFilingLocation, LocalizableResources.daldaTiaLabel,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        oSelectedFolder = null;
                    }
                    else
                    {
                        // Any WSType not handled above gets the same permission warning and is
                        // rejected.
                        if (!suppressErrorMessage)
                            iwMessageBox.Show(String.Format(LocalizableResources.FolderPermissionWarningMessage, oSelectedFolder.Name), LocalizableResources.daldaTiaLabel,
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        oSelectedFolder = null;
                    }
                }
            }
            catch (Exception ex)
            {
                // After an exception the method returns false. The ref argument may or may not
                // have been cleared already, depending on where the throw happened.
                WProdCloudLog.PublishException(ExceptionType.ERROR, ex, "IsValidFolder");
            }

            return bFoundValid;
        }

        /// <summary>
        /// Revert the filing icon of the message to the original one.
        /// </summary>
        /// <param name="objMailItem">Mail Item Object</param>
        /// <param name="sStatus">Status string for the filing stored in the db</param>
        /// <returns>Returns the status of update</returns>
        internal static bool RevertMessageIcon(object objMailItem, string sStatus)
        {
            bool bRevert = false;
            // An argument that is not a MailItem leaves oItem null; the first property read then
            // throws and the method returns false through the catch.
            MailItem oItem = objMailItem as MailItem;

            try
            {
                // Both saved originals must be read before the DeleteProperty calls below remove
                // them. The message class is restored only when
                // EMMUtilities.IsMessageClassSupported accepts the current class, while the icon
                // index is set back to the saved value on every run that gets that far.
                string strOrgClass = oItem.PropertyAccessor.GetProperty(Constants.filingOriginalClass);
                int iOrgMailIcon = oItem.PropertyAccessor.GetProperty(Constants.filingOriginalIcon);
                if (EMMUtilities.IsMessageClassSupported(oItem.MessageClass))
                {
                    oItem.MessageClass = strOrgClass;
                }

                oItem.PropertyAccessor.SetProperty(Constants.filingIconIndex, iOrgMailIcon);

                // Save runs last and bRevert is set only after it returns, so true means that
                // every step, including the save, completed.
                oItem.PropertyAccessor.SetProperty(Constants.sfilingStatus, sStatus);
                oItem.PropertyAccessor.DeleteProperty(Constants.filingStatusCode);
                oItem.PropertyAccessor.DeleteProperty(Constants.filingOriginalClass);
                oItem.PropertyAccessor.DeleteProperty(Constants.filingOriginalIcon);

                oItem.Save();
                bRevert = true;
            }
            catch (Exception ax)
            {
                WProdCloudLog.PublishException(ExceptionType.ERROR, ax, "RevertMessageIcon:Exception");
            }

            return bRevert;
        }

        /// <summary>
        /// Returns true only when some link row for sOutlookFolderID also carries exactly the given
        /// store id and folder id, compared as plain string equality. A missing link database, no
        /// rows, or any exception gives false.
        /// </summary>
        public static bool IsFolderLinkedByMe(string sOutlookStoreId, string sOutlookFolderID)
        {
            // Get Linked folders   
            try
            {
                iwovEFSWrapper pSuggestionDB = Globals.SuggestionDB;
                if (pSuggestionDB == null)
                {
                    return false;
                }
                Log.Debug("GetFromDBFilingFolders: Outlook FolderID = " + sOutlookFolderID, 0);
                // GetLinkedFolder returns the link rows recorded for this Outlook folder id; the
                // loop returns as soon as one matches both ids.
                List<CLinkFolder> arrLinkedFolders = pSuggestionDB.GetLinkedFolder(sOutlookFolderID);
                foreach (CLinkFolder folder in arrLinkedFolders)
                {
                    string sLinkedStoreId = folder.m_strStoreEntryID;
                    string sLinkedFolderId = folder.m_strFolderEntryID;
                    if (sOutlookStoreId == sLinkedStoreId && sOutlookFolderID == sLinkedFolderId)
                    {
                        return true;
                    }

                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.ERROR, ex, ex.ToString());
            }

            return false;
        }

        /// <summary>
        /// The store is resolved from its id through the current Outlook session, and the decision
        /// rests on its display name alone, through IsArchiveMailboxSelected. A missing
        /// application, session or store, or a lookup that throws, yields false.
        /// </summary>
        public static bool IsArchiveMailbox(string sOutlookStoreId)
        {
            bool bstatus = false;
            try
            {
                Microsoft.Office.Interop.Outlook.Application pOutlookApplication = OutlookApplication.Instance;
                if (pOutlookApplication != null)
                {
                    Microsoft.Office.Interop.Outlook.Store outlookStore = pOutlookApplication.Session?.GetStoreFromID(sOutlookStoreId);
                    if (outlookStore != null)
                        bstatus = IsArchiveMailboxSelected(outlookStore.DisplayName);
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.ERROR, ex, ex.ToString());
            }
            return bstatus;
        }

        /// <summary>
        /// The id is compared with the session's default store id by exact string match. Exceptions
        /// from the session or the store are published and give false.
        /// </summary>
        public static bool IsPrimaryMailbox(string sOutlookStoreId)
        {
            bool bstatus = false;
            try
            {
                Microsoft.Office.Interop.Outlook.Application pOutlookApplication = OutlookApplication.Instance;
                if (pOutlookApplication != null)
                {
                    if (pOutlookApplication.Session?.DefaultStore.StoreID == sOutlookStoreId)
                    {
                        bstatus = true;
                    }
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.ERROR, ex, ex.ToString());
            }
            return bstatus;
        }

        // Shall be called when folder create event occur
        public static void LinkFilingFolder(object objMapiFolder)
        {
            // Input that is not a MAPIFolder is ignored.
            MAPIFolder pCurFolder = objMapiFolder as MAPIFolder;
            if (pCurFolder == null)
                return;
            // s_lastFolderEntryid stops the same folder from being handled twice in a row. It is
            // recorded before the prompt, so a second event for the same entry id returns here
            // whether the user accepted or declined. An event for another folder replaces the
            // stored id.
            if (pCurFolder.EntryID == s_lastFolderEntryid)
            {
                return;
            }
            s_lastFolderEntryid = pCurFolder.EntryID;

            var caption = string.Format(LocalizableResources.txtLinkTodaldaTiaFolderPrompt, pCurFolder.Name);

            bool bLinkToFolder = false;
            // Linking happens only through this prompt. When ShowPromptOnFolderCreate is off,
            // bLinkToFolder stays false and the method returns without linking.
            if (ConfigFileReader.ShowPromptOnFolderCreate)
            {
                bLinkToFolder = DialogResult.Yes == iwMessageBox.Show(caption,
                            LocalizableResources.daldaTiaLabel,
                            MessageBoxButtons.YesNo);
            }

            if (bLinkToFolder == false)
            {
                return;
            }
            try
            {
                // The folder browser runs between StoreConnectivityState and
                // CheckIfConnectivityChanged, so the connectivity state taken before the dialog is
                // compared after it closes. A null result from the browser links nothing.
                ConnectionMgr.StoreConnectivityState();

                CBrowseFolder oBrowseFolder = new CBrowseFolder(IntPtr.Zero);
                WFolder pTempWFolder = oBrowseFolder.BrowseLocations("getfolder", false, false);

                ConnectionMgr.CheckIfConnectivityChanged();

                if (pTempWFolder != null)
                {
                    // The new Outlook folder is linked to the chosen server folder. Exceptions
                    // here or in the browser are published only and are not shown to the user.
                    LinkedFolders.LinkFolder(pCurFolder, pTempWFolder);
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.ERROR, ex, "LinkFilingFolder");
            }
        }

        /// <summary>
        /// Searches the filing folder records of the current server, across the mapped databases
        /// and every user name taken from the Outlook stores. It returns the first record whose
        /// folder_entryid equals this folder's entry id, or null. With no current server or REST
        /// client it returns null without a lookup.
        /// </summary>
        public static IWFilingFolder GetWorkLinkedFldr(object objOutlookFolder)
        {
            IWFilingFolder filingFolder = null;

            var folder = objOutlookFolder as Folder;

            try
            {
                IiClientV2 pCurClt = ConnectionMgr.CurrentServer?.RestService;
                if (pCurClt != null)
                {
                    IWObjects filingFolders = null;
                    filingFolders = GetAllFilingFolders(pCurClt, false);

                    if (filingFolders != null)
                    {
                        foreach (IWFilingFolder item in filingFolders)
                        {
                            // GetFolderEntryId prefers the public folder entry id, so this
                            // comparison uses the same form of id that GetFilingFolder and
                            // DeleteFolderLinkRecursively use.
                            if (GetFolderEntryId(folder) == item.folder_entryid)
                            {
                                filingFolder = item;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                WProdCloudLog.PublishException(ExceptionType.ERROR, e, "GetWorkLinkedFldr");
            }

            return filingFolder;
        }

        //Shall be called when link file folder command should be invoked.
        //The command will handle showing UI and other event update
        public static void EditFilingFolder(object objMAPIFolder)
        {
            var pOutlookFolder = objMAPIFolder as MAPIFolder;
            try
            {
                // When a server record exists for the folder, LinkFolder is called with a null
                // server folder and the small link icon from getImages("FolderWorksite") is put on
                // the folder. Otherwise the link is rebuilt through ResolveLinkFolder.
                if (GetFilingFolder(pOutlookFolder) != null)
                {
                    LinkedFolders.LinkFolder(pOutlookFolder, null);

                    //Adding the linked folder icon.
                    stdole.StdPicture m_stdpic = (stdole.StdPicture)getImages("FolderWorksite");
                    pOutlookFolder.SetCustomIcon(m_stdpic);
                }
                else
                {
                    Log.Info("EditFilingFolder: Not able to find linked folder - Error");
                    ResolveLinkFolder(objMAPIFolder);
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.ERROR, ex, "OnEditFilingFolder");
            }
        }

        public static void ResolveLinkFolder(object objMAPIFolder)
        {
            try
            {
                bool bErrorDisplayed = false;
                MAPIFolder oMAPIFolder = objMAPIFolder as MAPIFolder;

                // When the lookup reports that it has already shown an error, this method returns
                // at once, so the not-found box below is not added on top.
                IWFilingFolder oWFilingFolder = ExplorerWrapper.GetWorkFilingFolderFromOutlookFolder(oMAPIFolder, true, out bErrorDisplayed);
                if (bErrorDisplayed)
                {
                    Log.Info("ResolveLinkFolder: Error Displayed");
                    return;
                }

                if (oWFilingFolder != null)
                {
                    IWFolder oWorksiteFolder = null;
                    string sXml = string.Empty;
                    // Object ids have the form database!folderId; for example, database DB1 and
                    // folder 42 give "DB1!42". The same string picks the REST client and names the
                    // folder to fetch.
                    string sObjectID = string.Format("{0}!{1}", oWFilingFolder.Database, oWFilingFolder.folder_id);
                    IiClientV2 pClient = ConnectionMgr.GetRestClientByObjectID(sObjectID);
                    if (pClient != null)
                    {
                        // Fetches the server folder and links it to the Outlook folder. If no
                        // client serves that database, the method ends with no message. The cast
                        // to WFolder requires the returned folder to be of that concrete type.
                        pClient.GetFolder(new WObject(oWFilingFolder.Database, sObjectID), out oWorksiteFolder, ref sXml);

                        LinkedFolders.LinkFolder(oMAPIFolder, (WFolder)oWorksiteFolder);
                    }
                }
                else
                {
                    iwMessageBox.Show(LocalizableResources.LableUnableToFindLinkFolder,
                            LocalizableResources.labeldaldaTiaConfirmation, MessageBoxButtons.OK);
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.ERROR, ex, "ResolveLinkFolder");
            }

            return;
        }

        //Shall be called when Delete file folder command should be invoked.
        //The command will handle showing UI and other event update
        public static void DeleteFilingFolder(object objOutlookFolder)
        {
            var pOutlookFolder = objOutlookFolder as Folder;
            try
            {
                IWFilingFolder pWorkFilingFolder = null;
                // A server record for this folder leads to a confirmation dialog whose recursive
                // option decides whether linked subfolders are unlinked too. Any answer other than
                // Yes changes nothing.
                pWorkFilingFolder = GetFilingFolder(pOutlookFolder);
                if (pWorkFilingFolder != null)
                {
                    // There exists an item - ask for deletion from workspace/folder
                    var dlgBox = DeleteFolderLinkDialog.CreateInstance();
                    if (dlgBox.ShowForm() == DialogResult.Yes)
                    {
                        DeleteFolderLinkRecursively(pOutlookFolder, pWorkFilingFolder, dlgBox.RecursiveDelete);
                    }
                }
                else
                {
                    // Since mapped folder doesn't exist in daldaTia, the link in accordance to the outlook folder. So undo the folder renaming.
                    iwMessageBox.Show(LocalizableResources.LabelMappingNotExist, LocalizableResources.labeldaldaTiaConfirmation, MessageBoxButtons.OK);
                    // With no server record, the configured suffix is cut from the name; for
                    // example, suffix "-L" turns "Case-L" into "Case". The custom icon is cleared
                    // in either case, even when the name has no suffix.
                    string suffixString = ConfigFileReader.FolderSuffix;
                    if (pOutlookFolder.Name.EndsWith(ConfigFileReader.FolderSuffix))
                    {
                        pOutlookFolder.Name = pOutlookFolder.Name.Substring(0,
                            (pOutlookFolder.Name.Length) - suffixString.Length);
                    }

                    pOutlookFolder.SetCustomIcon(null);
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.ERROR, ex, "DeleteFilingFolder");
                // Unlike many helpers here, this also shows the failure to the user, with theming
                // enabled while the error box is open.
                using (new EnableThemingInScope(true))
                {
                    iwErrorBox.Show(ex, "DeleteFilingFolder", null, true);
                }
            }
        }

        #region - Remove link private methods -

        /// <summary>
        /// Keeps the link list stored in the folder's hidden associated messages of class
        /// "IPM.Note.imFolderLinkInfo" in step with a removed link. It merges the FilingLocations
        /// of every such message into one comma-separated string, strips the entry
        /// database!folder_id of wffld, writes what is left to a single associated message, and
        /// removes the folder suffix and icon once no link remains. A folder without a MAPIOBJECT
        /// is left as it is.
        /// </summary>
        private static void UpdateLinkInfoInAssociatdEmail(object objOutlookFolder, IWFilingFolder wffld)
        {
            Folder pOutlookFolder = objOutlookFolder as Folder;
            string suffixString = ConfigFileReader.FolderSuffix;
            // A new MAPIExFolder is created on each call and bound to the folder's MAPIOBJECT
            // below.
            Interop.IMANMAPI.MAPIExFolder oMAPIFolder = (Interop.IMANMAPI.MAPIExFolder)daldaTia.iwObjects.MAPILoader.New_MAPIExFolder();
            StringBuilder strFilingLocation = new StringBuilder();

            object mapiFolder = pOutlookFolder.MAPIOBJECT;
            if (mapiFolder != null)
            {
                oMAPIFolder.MAPIOBJECT = mapiFolder;
                object multiAssociatedMessages = null;
                System.Array multiAssociatedMessagesArray = null;
                string msgClass = "IPM.Note.imFolderLinkInfo";
                multiAssociatedMessages = oMAPIFolder.GetAllAssociatedMessages(msgClass);

                multiAssociatedMessagesArray = multiAssociatedMessages as System.Array;
                if (multiAssociatedMessages != null)
                {
                    // A comma goes in before each message's list only when the buffer already
                    // holds text; for example, messages holding "A!1" and "B!2" give "A!1,B!2". A
                    // message with blank FilingLocations that follows a non-empty one still adds
                    // the comma, and entries repeated across messages are kept.
                    for (int index = 0; index <= multiAssociatedMessagesArray.Length - 1; index++)
                    {
                        Interop.IMANMAPI.MAPIExMessage oAssociatedMessages = multiAssociatedMessagesArray.GetValue(index) as Interop.IMANMAPI.MAPIExMessage;
                        if (oAssociatedMessages != null)
                        {
                            if (!string.IsNullOrWhiteSpace(strFilingLocation.ToString()))
                            {
                                strFilingLocation.Append(",");
                            }

                            if (!string.IsNullOrWhiteSpace(oAssociatedMessages.FilingLocations))
                                strFilingLocation.Append(oAssociatedMessages.FilingLocations);
                        }
                    }
                }
                // Only this one message receives the edited list, which may merge entries read
                // from several messages. Its own FilingLocations is used as the source only when
                // the merge above found nothing. A null result skips both the edit and the suffix
                // removal.
                Interop.IMANMAPI.MAPIExMessage assocMessage = oMAPIFolder.FindAssociatedMessage(msgClass, true);
                if (assocMessage != null)
                {
                    if (string.IsNullOrWhiteSpace(strFilingLocation.ToString()))
                        strFilingLocation.Append(assocMessage.FilingLocations);

                    var strfilLocation = strFilingLocation.ToString();
                    if (strfilLocation.Length > 0)
                    {
                        string findContent = "(?<![^, ])" + System.Text.RegularExpressions.Regex.Escape(wffld.Database + "!" + wffld.folder_id);
                        // The link is removed in three passes. First "db!id," becomes a space,
                        // then a bare "db!id" (the last or only entry) becomes a space, then all
                        // spaces are stripped. For example, removing "A!1" from "A!1,B!2" gives "
                        // B!2" and then "B!2". findContent is escaped, matched only as a whole
                        // entry, and matched ignoring case.
                        strfilLocation = System.Text.RegularExpressions.Regex.Replace(strfilLocation, findContent + ",", " ", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        strfilLocation = System.Text.RegularExpressions.Regex.Replace(strfilLocation, findContent + "(?![^, ])", " ", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        strfilLocation = System.Text.RegularExpressions.Regex.Replace(strfilLocation, " ", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                        assocMessage.FilingLocations = strfilLocation;
                        assocMessage.SaveChanges();
                    }


                    //- Remove folder naming convention if the folder is not linked to any folders. 
                    //- If it's linked to multiple folders, then remove the existing one and keep the convention.
                    if (string.IsNullOrWhiteSpace(strfilLocation))
                    {
                        // strfilLocation is also blank when nothing was collected at all. The
                        // EndsWith guard means that a name the caller has already shortened is cut
                        // again only if it still ends with the suffix, and the icon is cleared
                        // only when the suffix was there.
                        if (pOutlookFolder.Name.EndsWith(suffixString))//remove folder naming convention 
                        {
                            pOutlookFolder.Name = pOutlookFolder.Name.Substring(0,
                            (pOutlookFolder.Name.Length) - suffixString.Length);

                            pOutlookFolder.SetCustomIcon(null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes one link on the server and then, only after the server answers HTTP 200 OK,
        /// undoes it locally: the link rows, the folder suffix and icon, the associated-message
        /// list, the subscriptions and the tree paint entries. Any other status, or a missing
        /// client, changes nothing and skips the children. With bRecursiveFlag it repeats this for
        /// each direct Outlook subfolder that has its own server record, and every deeper call is
        /// recursive. Exceptions are not caught here; they reach the catch in DeleteFilingFolder.
        /// </summary>
        private static void DeleteFolderLinkRecursively(object objOutlookFolder, IWFilingFolder wffld, bool bRecursiveFlag)
        {
            Folder oFolder = objOutlookFolder as Folder;
            if (oFolder == null)
                return;

            Log.TraceEnter();
            // The client is chosen by the record's own database!folder_id, so each level of the
            // recursion may use a different server connection.
            var pServerClt = ConnectionMgr.GetRestClientByObjectID(wffld.Database + "!" + wffld.folder_id);
            if (pServerClt != null)
            {
                string suffixString = ConfigFileReader.FolderSuffix;
                var strOutXML = string.Empty;
                // The entry id is read once and reused for the local link rows and for the tree
                // paint removal.
                string sEntryID = GetFolderEntryId(oFolder);

                // The server record is deleted by its sid within its database. Only
                // LastHttpStatusCode decides what follows; the text returned in strOutXML is not
                // inspected.
                pServerClt.DeleteFilingFolder(wffld.Database, wffld.sid, ref strOutXML);
                if (pServerClt.LastHttpStatusCode == (int)System.Net.HttpStatusCode.OK)
                {
                    Log.Debug("DeleteFolderLinkRecursively: Deleting the mapped folder.");
                    Globals.SuggestionDB.DeleteLinkFolders(wffld.Database, wffld.folder_id, sEntryID);
                    //  Remove the folder naming convention from the Outlook folder.

                    if (IsPrimaryMailbox(wffld.store_entryid) || IsArchiveMailbox(wffld.store_entryid) || !string.IsNullOrEmpty(WorkUser.GetWorkSiteUser(oFolder.StoreID, null)))
                    {
                        
                        // The suffix and icon are removed here only when the record's store is the
                        // primary mailbox or an archive mailbox, or when a work user is mapped for
                        // the folder's store. Otherwise UpdateLinkInfoInAssociatdEmail below may
                        // still remove them once no link is left.
                        if (oFolder.Name.EndsWith(suffixString))
                            oFolder.Name = oFolder.Name.Substring(0,
                                (oFolder.Name.Length) - suffixString.Length);
                       
                        oFolder.SetCustomIcon(null);
                        
                    }

                    // These three steps clear the folder's own link state and run after every
                    // successful server delete, whichever store the folder belongs to.
                    UpdateLinkInfoInAssociatdEmail(oFolder, wffld);

                    OutlookFolderSubscriptions.UnSubscribe(oFolder, wffld);
                    OutlookTreePaint.Folders.RemoveAllMatching(sEntryID);

                    if (bRecursiveFlag)
                    {
                        // Every filing folder record for the mapped databases is fetched once per
                        // level, and each child is matched against this list by entry id. Example:
                        // for a parent with children C1 and C2, where only C2 has a record, the
                        // method recurses into C2 only; C1 and its own subfolders are not visited.
                        IWObjects AllObjects = GetAllFilingFolders(pServerClt);
                        if (AllObjects != null)
                        {
                            Microsoft.Office.Interop.Outlook.Folders pOutlookSubFolders = oFolder.Folders;
                            for (int i = 1; i <= pOutlookSubFolders.Count; i++)
                            {
                                // The Outlook Folders indexer takes the 1-based position passed as
                                // an object.
                                object pArray = i;
                                Microsoft.Office.Interop.Outlook.MAPIFolder pOutlookChildFolder = pOutlookSubFolders[pArray];

                                IWFilingFolder pTempFilingFolder = null;
                                bool bFindFolder = false;


                                string sChildEntryId = GetFolderEntryId(pOutlookChildFolder);

                                // pTempFilingFolder holds the last item seen even when nothing
                                // matches; bFindFolder, not this variable, decides whether to
                                // recurse.
                                foreach (IWFilingFolder item in AllObjects)
                                {
                                    pTempFilingFolder = item;
                                    if (sChildEntryId == pTempFilingFolder.folder_entryid)
                                    {
                                        Log.Debug("DeleteFolderLinkRecursively: Found using EntryID ");
                                        bFindFolder = true;
                                        break;
                                    }
                                }
                                if (bFindFolder)
                                {
                                    DeleteFolderLinkRecursively(pOutlookChildFolder, pTempFilingFolder, true);
                                }
                            }
                        }
                    }
                }
            }

            Log.TraceExit();
        }

        #endregion

        /// <summary>
        /// Cuts a URL just after the part that comes before "/api/v". Example: "srv/api/v2/x" finds
        /// "/api/v" at index 3 and returns "srv/". A string that starts with "/api/v" (index 0)
        /// gives an empty result, as do null and empty input. A string without "/api/v" is returned
        /// whole.
        /// </summary>
        public static string GetUrlWithoutVersion(string strUrl)
        {
            string strResult = string.Empty;

            if (!string.IsNullOrEmpty(strUrl))
            {
                if (strUrl.Contains("/api/v"))
                {
                    int iIndex = strUrl.IndexOf("/api/v", StringComparison.InvariantCulture);
                    if (iIndex > 0)
                    {
                        strResult = strUrl.Substring(0, iIndex + 1);
                    }
                }
                else
                {
                    strResult = strUrl;
                }
            }

            return strResult;
        }

        /// <summary>
        /// Builds a bit mask by ORing in one FilingOptions flag for each true argument, so the
        /// result is 0 when all are false. Example: bDelete and bRename true and the rest false
        /// give eFilingOptionOriginalDelete | eFilingOptionRenameFileNames. The bPrint argument
        /// sets eFilingOptionOneCopyPerFolder.
        /// </summary>
        public static int GetFilingOptions(bool bDelete, bool bPrivate, bool bPrint,
                bool bApprove, bool bDocket, bool bCreateTask, bool bRename)
        {
            int iFilingOptions = 0;

            if (bDelete == true)
                iFilingOptions |= (int)FilingOptions.eFilingOptionOriginalDelete;

            if (bPrivate == true)
                iFilingOptions |= (int)FilingOptions.eFilingOptionMarkPrivate;

            if (bPrint == true)
                iFilingOptions |= (int)FilingOptions.eFilingOptionOneCopyPerFolder;

            if (bApprove == true)
                iFilingOptions |= (int)FilingOptions.eFilingOptionRequestApproval;

            if (bDocket == true)
                iFilingOptions |= (int)FilingOptions.eFilingOptionDocket;

            if (bCreateTask == true)
                iFilingOptions |= (int)FilingOptions.eFilingOptionCreateTask;

            if (bRename == true)
                iFilingOptions |= (int)FilingOptions.eFilingOptionRenameFileNames;

            return iFilingOptions;
        }

        /// <summary>
        /// Returns the REST client of the first link row for this Outlook folder whose
        /// database!folderId maps to a client; rows with no client are skipped. The result is null
        /// when the link database is missing, no row yields a client, or an exception is published.
        /// </summary>
        public static IiClientV2 GetServerUsingFolderID(string sOutlookFolderID)
        {
            IiClientV2 pClient = null;
            iwovEFSWrapper pSuggestionDB = null;
            try
            {
                pSuggestionDB = Globals.SuggestionDB;
                if (pSuggestionDB == null)
                {
                    return pClient;
                }
                List<CLinkFolder> linkFolders = pSuggestionDB.GetLinkedFolder(sOutlookFolderID);
                foreach (CLinkFolder folder in linkFolders)
                {
                    string serverName = folder.m_strDatabase;
                    string sObjectId = folder.m_strFolderID;
                    pClient = ConnectionMgr.GetRestClientByObjectID(string.Format("{0}!{1}", serverName, sObjectId));
                    if (pClient != null)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.ERROR, ex, ex.ToString());
            }
            return pClient;
        }

        /// <summary>
        /// Prefers the public folder entry id read through the MAPIExFolder wrapper, and falls back
        /// to the Outlook EntryID only when that is empty or cannot be read. Every failure,
        /// including a null or non-MAPIFolder argument or a folder without a MAPIOBJECT, yields an
        /// empty string, so callers get "" instead of an exception. The two inner try blocks let
        /// one lookup fail without losing the other.
        /// </summary>
        public static string GetFolderEntryId(object objMapiFolder)
        {
            MAPIFolder oOlFDR = objMapiFolder as MAPIFolder;
            string objFolderEntryId = string.Empty;
            try
            {
                string sFldrName = oOlFDR.Name;
                Interop.IMANMAPI.MAPIExFolder oMAPIFolder = (Interop.IMANMAPI.MAPIExFolder)daldaTia.iwObjects.MAPILoader.New_MAPIExFolder();
                
                object objMAPIOBJ = oOlFDR.MAPIOBJECT;
                if (objMAPIOBJ != null)
                {
                    oMAPIFolder.MAPIOBJECT = objMAPIOBJ;
                    
                    try
                    {
                        objFolderEntryId = oMAPIFolder.PublicFolderEntryId;
                     }
                    catch
                    {
                        // No entry id found for property - use regular folder entry id
                        Log.Debug("Public folder entry id is not found for: " + sFldrName);
                    }
                    
                    try
                    {
                        if (string.IsNullOrEmpty(objFolderEntryId))
                        {
                            objFolderEntryId = oOlFDR.EntryID;
                        }
                    }
                    catch
                    {
                        Log.Debug("Entry id is not found for: " + sFldrName);
                    }
                }
            }
            catch
            {
            }

            return objFolderEntryId;
        }
        /// <summary>
        /// Looks up the link rows by the folder's entry id. For each row it asks that row's server
        /// for the filing folders of the work user mapped to the row's store, and stops at the
        /// first record whose folder_entryid equals the folder's entry id. Rows whose database has
        /// no client are skipped. Returns null when nothing matches, when the link database is
        /// missing, or after a published exception.
        /// </summary>
        public static IWFilingFolder GetFilingFolder(object objMapiFolder)
        {
            IiClientV2 pClient = null;
            IWFilingFolder pFilingFolder = null;
            IWFilingFolder pTempFilingFolder = null;
            IWObjects pAllFolders = null;
            iwovEFSWrapper pSuggestionDB = null;
            MAPIFolder pOutlookFolder = objMapiFolder as MAPIFolder;
            try
            {
                pSuggestionDB = Globals.SuggestionDB;
                if (pSuggestionDB == null)
                {
                    return pFilingFolder;
                }
                string sOutlookFolderID = GetFolderEntryId(pOutlookFolder);

                Log.Debug("GetFilingFolders: Outlook FolderID = " + sOutlookFolderID);
                List<CLinkFolder> linkFolders = pSuggestionDB.GetLinkedFolder(sOutlookFolderID);

                foreach (CLinkFolder folder in linkFolders)
                {
                    string serverName = folder.m_strDatabase;
                    string sStoreEntryID = folder.m_strStoreEntryID;
                    string sLinkedFolderId = "";
                    string sPrevFilingFolders = "";
                    string sObjectId = folder.m_strFolderID;
                    pClient = ConnectionMgr.GetRestClientByObjectID(string.Format("{0}!{1}", serverName, sObjectId));
                    if (pClient != null)
                    {
                        // The value from WorkUser.GetWorkSiteUser is passed as the user argument
                        // of GetFilingFolders, so only that user's records in this database are
                        // searched.
                        sLinkedFolderId = WorkUser.GetWorkSiteUser(sStoreEntryID, pClient);
                        pClient.GetFilingFolders(serverName, sLinkedFolderId, out pAllFolders, ref sPrevFilingFolders);

                        if (pAllFolders != null)
                        {
                            bool bFound = false;
                            foreach (IWFilingFolder item in pAllFolders)
                            {
                                pTempFilingFolder = item;
                                if (sOutlookFolderID == pTempFilingFolder.folder_entryid)
                                {
                                    pFilingFolder = pTempFilingFolder;
                                    bFound = true;
                                    break;
                                }
                            }
                            // bFound carries the match out of the inner loop, so the row loop
                            // stops at the first server that knows the folder.
                            if (bFound)
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.ERROR, ex, ex.ToString());
            }

            return pFilingFolder;
        }

        /// <summary>
        /// To get mapped databases.
        /// </summary>
        /// <returns></returns>
        public static List<string> GetMappedDatabases()
        {
            // Gives the distinct database names of all link rows, compared and returned
            // lower-cased with the invariant culture, in first-seen order. Example: rows for
            // "DB1", "db1" and "Db2" give ["db1", "db2"]. The list is empty when the link database
            // is missing or has no rows. There is no try block, so exceptions from GetLinkFolders
            // reach the caller.
            List<string> mappedDatabases = new List<string>();
            iwovEFSWrapper pSuggestionDB = Globals.SuggestionDB;
            if (pSuggestionDB == null)
            {
                return mappedDatabases;
            }
            //Get all linked folders.
            List<CLinkFolder> linkFolders = pSuggestionDB.GetLinkFolders("*");
            foreach (CLinkFolder folder in linkFolders)
            {
                if(!mappedDatabases.Contains(folder.m_strDatabase.ToLowerInvariant()))
                mappedDatabases.Add(folder.m_strDatabase.ToLowerInvariant());
            }
            return mappedDatabases;
        }

        /// <summary>
        /// Gets the all filing folders.
        /// </summary>
        /// <param name="clt">The CLT.</param>
        /// <param name="bRemoteServer">if set to <c>true</c> [b remote server].</param>
        /// <returns></returns>
        public static IWObjects GetAllFilingFolders(IiClientV2 clt, bool bRemoteServer = false)
        {
            // Collects filing folder records by calling GetFilingFolders once for each pair of
            // user name and database. The user names come from GetUserNamesFromStores. The
            // databases are the client's own list when bRemoteServer is true and the mapped
            // databases otherwise. Example: two user names and three databases make six calls.
            // When bRemoteServer is true, clt.Databases is read before the null check, so clt must
            // not be null then.
            IWObjects pAllFolders = null;
            IWObjects pAllObjects = null;
            string sXML = string.Empty;
            // OutlookApplication.Instance is used here without a null check; the store collection
            // comes from its MAPI namespace.
            Microsoft.Office.Interop.Outlook.Stores pOutlookStores = OutlookApplication.Instance.GetNamespace("MAPI").Stores;
            List<string> tempDbs = null;
            if (bRemoteServer)
            {
                tempDbs = new List<string>();
                tempDbs.AddRange(clt.Databases);
            }
            else
            {
                tempDbs = GetMappedDatabases();
            }
            if (clt == null || pOutlookStores == null)
            {
                return pAllObjects;
            }

            //ADD blank string into the list so first iteration does
            //just the user only WorkAPI call without database.
            if (tempDbs.Count == 0)
                tempDbs.Add("");

            // The set may contain an empty user name when shared mailboxes were found; it is
            // passed to the server as it is.
            HashSet<string> s = GetUserNamesFromStores(pOutlookStores, clt);
            for (int i = 0; i < s.Count; i++)
            {
                foreach (string tempDb in tempDbs)
                {
                    Log.Info("Database: " + tempDb);
                    // sXML is passed by ref and reused across calls, so after the loops it holds
                    // whatever the last call left in it.
                    clt.GetFilingFolders(tempDb, s.ElementAt(i), out pAllFolders, ref sXML);
                    if (pAllFolders != null)
                    {
                        if (pAllObjects != null)
                        {
                            // The first non-null result becomes the accumulator and later results
                            // are appended to it. The method returns null when no call returned
                            // anything.
                            pAllObjects.AppendWObjects(pAllFolders);
                        }
                        else
                        {
                            pAllObjects = pAllFolders;
                        }
                    }
                    Log.Info("AllObjects Count: " + ((pAllObjects == null) ? null : pAllObjects.Count.ToString()));
                }
            }
            return pAllObjects;
        }

        /// <summary>
        /// Joins the names with ";" and adds no trailing separator. Example: {"a", ""} gives "a;",
        /// which Split(';') in GetUserNamesFromStores turns back into "a" and "", so an empty name
        /// survives the round trip.
        /// </summary>
        private static string SerializeNames(HashSet<string> hs)
        {
            var sb = new StringBuilder();
            string separator = "";

            foreach (var name in hs)
            {
                sb.Append(separator).Append(name);
                separator = ";";
            }
            return sb.ToString();
        }
        /// <summary>
        /// Gets the user names from stores.
        /// </summary>
        /// <param name="objOutlookStores">The object outlook stores.</param>
        /// <param name="clt">The CLT.</param>
        /// <returns></returns>
        public static HashSet<string> GetUserNamesFromStores(object objOutlookStores, IiClientV2 clt)
        {
            Microsoft.Office.Interop.Outlook.Stores oOutlookStores = objOutlookStores as Microsoft.Office.Interop.Outlook.Stores;
            var userNames = new HashSet<string>();
            string sLinkUserName = string.Empty;
            OlExchangeConnectionMode exchangeConnectionMode = oOutlookStores.Session.ExchangeConnectionMode;
            Log.Info("ExchangeConnectionMode is: " + exchangeConnectionMode.ToString());
            bool bIndirectShared = false;
            switch (exchangeConnectionMode)
            {
                case OlExchangeConnectionMode.olCachedConnectedFull:
                case OlExchangeConnectionMode.olOnline:
                case OlExchangeConnectionMode.olCachedConnectedDrizzle:
                    {
                        // Stores are indexed from 1. A store that throws while being read is
                        // skipped by the empty catch, so one unreadable store does not stop the
                        // rest.
                        for (int n = 1; n <= oOutlookStores.Count; n++)
                        {
                            try
                            {
                                Microsoft.Office.Interop.Outlook.Store oStore = oOutlookStores[n];
                                if (oStore == null)
                                    continue;
                                Log.Debug("GetAllFilingFolders: Got Store - " + oStore.DisplayName);

                                switch (oStore.ExchangeStoreType)
                                {
                                    // Delegate and additional Exchange mailboxes map to the work
                                    // user recorded for that store, and they mark the set as
                                    // holding shared mailboxes. The primary mailbox maps to the
                                    // login work user. Other store types give no name. Empty names
                                    // and duplicates are not added.
                                    case OlExchangeStoreType.olExchangeMailbox:
                                    case OlExchangeStoreType.olAdditionalExchangeMailbox:
                                        bIndirectShared = true;
                                        sLinkUserName = WorkUser.GetWorkSiteUser(oStore.StoreID, clt);
                                        break;
                                    case OlExchangeStoreType.olPrimaryExchangeMailbox:
                                        sLinkUserName = WorkUser.GetLoginWorkSiteUser(clt);
                                        break;
                                    default:
                                        sLinkUserName = string.Empty;
                                        break;
                                }

                                if (!string.IsNullOrEmpty(sLinkUserName) && !userNames.Contains(sLinkUserName))
                                {
                                    userNames.Add(sLinkUserName);
                                }
                            }
                            catch
                            {
                            }
                        }
                        // The login id prefers user_id and falls back to id; if both are missing,
                        // or clt is null, the result is null.
                        string loginUserName = clt?.LoginUser?.user_id ?? clt?.LoginUser?.id;
                        // When any non-primary Exchange mailbox was seen, an empty name is added
                        // and the login user is removed. Otherwise the login user is added if it
                        // is missing. Example: if GetLoginWorkSiteUser and the login id both give
                        // u1 and one delegate mailbox maps to u2, the set becomes {"u2", ""}; with
                        // no delegate mailbox it becomes {"u1"}.
                        if (bIndirectShared)
                        {
                            userNames.Add(string.Empty);
                            if (!string.IsNullOrEmpty(loginUserName) && userNames.Contains(loginUserName))
                            {
                                userNames.Remove(loginUserName);
                            }
                        }
                        else if (loginUserName != null && !userNames.Contains(loginUserName))
                        {
                            userNames.Add(loginUserName);
                        }
                        //Preserving User IDs to sync.
                        if (userNames.Count > 0)
                        {
                            // Only a non-empty set is saved, so a run that finds no names keeps
                            // the list saved earlier.
                            Preferences.LinkedFolders.UserIDsForSynching = SerializeNames(userNames);
                        }
                    }
                    break;
                default:
                    {
                        // In modes not listed above, the list saved by the last connected run is
                        // split back into a set.
                        userNames = new HashSet<string>(Preferences.LinkedFolders.UserIDsForSynching.Split(';'));
                    }
                    break;
            }
            return userNames;
        }
        /// <summary>
        /// Maps an image id to an embedded icon resource, renders it as a bitmap at the system icon
        /// size (the small icon size for "FolderWorksite"), and converts it into the IPictureDisp
        /// form that EditFilingFolder casts to StdPicture for SetCustomIcon. An unknown id returns
        /// null, and so does any failure, which is only published.
        /// </summary>
        public static IPictureDisp getImages(string imageID)
        {
            IPictureDisp oPictureDisp = null;
            // bTranContent starts as true, so each image goes through MakeTransparent unless its
            // case clears the flag. The login, server, connected server, insert, filing task pane
            // and tracker pane icons are kept as drawn.
            bool bTranContent = true;
            try
            {
                Bitmap oPicture = null;

                switch (imageID)
                {
                    case "LoginIcon":
                        {
                            oPicture = new Icon(
                                Properties.Resources.Connect,
                                SystemInformation.IconSize).ToBitmap();
                            bTranContent = false;
                            break;
                        }
                    case "ServerICON":
                        {
                            oPicture = new Icon(
                                Properties.Resources.Server_Blue,
                                SystemInformation.IconSize).ToBitmap();
                            bTranContent = false;
                            break;
                        }
                    case "ServerConnectedICON":
                        {
                            oPicture = new Icon(
                                Properties.Resources.Server_Connected,
                                SystemInformation.IconSize).ToBitmap();
                            bTranContent = false;
                            break;
                        }
                    case "InsertIcon":
                        {
                            oPicture = new Icon(
                                Properties.Resources.attach_daldatia_doc,
                                SystemInformation.IconSize).ToBitmap();
                            bTranContent = false;
                            break;
                        }
                    case "SaveAttachmentsIcon":
                        {
                            oPicture = new Icon(
                                Properties.Resources.File_Attachment_Folder,
                                SystemInformation.IconSize).ToBitmap();
                            break;
                        }
                    case "PropertiesIcon":
                        {
                            oPicture = new Icon(
                                Properties.Resources.Properties_Icon,
                                SystemInformation.IconSize).ToBitmap();
                            break;
                        }
                    // Two ids share one resource here. "ChooseICON" and "BrowseAndFile" do the
                    // same below, and "FileEMailIcon" and "QuickFile" both use daldaTia_Save.
                    case "FilingTaskPaneIcon":
                    case "idWorkPaneIcon":
                        {
                            oPicture = new Icon(
                                Properties.Resources.FilingTaskPane,
                                SystemInformation.IconSize).ToBitmap();
                            bTranContent = false;
                            break;
                        }
                    case "idTrackerPaneIcon":
                        {
                            oPicture = new Icon(
                                Properties.Resources.TrackerPaneIcon,
                                SystemInformation.IconSize).ToBitmap();
                            bTranContent = false;
                            break;
                        }
                    case "WhereFiled":
                        {
                            oPicture = new Icon(
                                Properties.Resources.Where_Filed,
                                SystemInformation.IconSize).ToBitmap();
                            break;
                        }
                    case "daldaTiaIcon":
                        {
                            oPicture = new Icon(
                                Properties.Resources.Daldatia_Bug_Icon,
                                SystemInformation.IconSize).ToBitmap();
                            break;
                        }
                    case "FileEMailIcon":
                        {
                            oPicture = new Icon(
                                Properties.Resources.daldaTia_Save,
                                SystemInformation.IconSize).ToBitmap();
                            break;
                        }
                    case "FileFolderIcon":
                        {
                            oPicture = new Icon(
                                Properties.Resources.Yellow_File,
                                SystemInformation.IconSize).ToBitmap();

                            break;
                        }
                    case "new_document":
                        {
                            oPicture = new Icon(
                                Properties.Resources.new_document,
                                SystemInformation.IconSize).ToBitmap();
                            break;
                        }
                    case "new_version":
                        {
                            oPicture = new Icon(
                                Properties.Resources.New_version,
                                SystemInformation.IconSize).ToBitmap();
                            break;
                        }
                    case "FilingStatusIcon":
                        {
                            oPicture = new Icon(
                                Properties.Resources.filingstatus,
                                SystemInformation.IconSize).ToBitmap();
                            break;
                        }
                    case "FileToIM":
                        {
                            oPicture = new Icon(
                                Properties.Resources.fileToMultiple,
                                SystemInformation.IconSize).ToBitmap();
                            break;
                        }
                    case "HelpIcon":
                        {
                            oPicture = new Icon(
                                Properties.Resources.Help,
                                SystemInformation.IconSize).ToBitmap();
                            break;
                        }
                    case "AboutIcon":
                        {
                            oPicture = new Icon(
                                Properties.Resources.About,
                                SystemInformation.IconSize).ToBitmap();
                            break;
                        }
                    case "QuickFile":
                        {
                            oPicture = new Icon(
                                Properties.Resources.daldaTia_Save,
                                SystemInformation.IconSize).ToBitmap();
                            break;
                        }
                    case "ChooseICON":
                    case "BrowseAndFile":
                        {
                            oPicture = new Icon(
                                Properties.Resources.Browse,
                                SystemInformation.IconSize).ToBitmap();
                            break;
                        }
                    case "FilingOptionsIcon":
                        {
                            oPicture = new Icon(
                                Properties.Resources.Filing_options,
                                SystemInformation.IconSize).ToBitmap();
                            break;
                        }
                    case "SuggestedLocations":
                        {
                            oPicture = new Icon(
                                Properties.Resources.Suggestion,
                                SystemInformation.IconSize).ToBitmap();
                            break;
                        }
                    case "RecentLocations":
                        {
                            oPicture = new Icon(
                                Properties.Resources.Recent_Folder,
                                SystemInformation.IconSize).ToBitmap();
                            break;
                        }
                    case "daldaTiaFileIcon":
                        {
                            oPicture = new Icon(
                                Properties.Resources.daldaTiaFolder_File,
                                SystemInformation.IconSize).ToBitmap();
                            break;
                        }
                    case "MoreActionsIcon":
                        {
                            oPicture = new Icon(
                                Properties.Resources.MoreActions,
                                SystemInformation.IconSize).ToBitmap();
                            break;
                        }
                    case "ShowHideIcon":
                        {
                            oPicture = new Icon(
                                Properties.Resources.Show_Hide,
                                SystemInformation.IconSize).ToBitmap();
                            break;
                        }
                    case "GoTodaldaTia":
                        {
                            oPicture = new Icon(
                                Properties.Resources.Go_to_daldaTia_Folder,
                                SystemInformation.IconSize).ToBitmap();
                            break;
                        }
                    case "LinkTodaldaTia":
                        {
                            oPicture = new Icon(
                                Properties.Resources.Link_to_daldaTia_Folder,
                                SystemInformation.IconSize).ToBitmap();
                            break;
                        }
                    case "CopyTodaldaTia":
                        {
                            oPicture = new Icon(
                                Properties.Resources.Copy_to_daldaTia_Folder,
                                SystemInformation.IconSize).ToBitmap();
                            break;
                        }
                    case "MoveTodaldaTia":
                        {
                            oPicture = new Icon(
                                Properties.Resources.Move_to_daldaTia_Folder,
                                SystemInformation.IconSize).ToBitmap();
                            break;
                        }
                    case "EditLinkSettings":
                        {
                            oPicture = new Icon(
                                Properties.Resources.Edit_Link_Settings,
                                SystemInformation.IconSize).ToBitmap();
                            break;
                        }
                    case "UnLinkFromdaldaTia":
                        {
                            oPicture = new Icon(
                                Properties.Resources.Unlink_From_daldaTia,
                                SystemInformation.IconSize).ToBitmap();
                            break;
                        }
                    case "FolderWorksite":
                        {
                            // This is the only case sized with SmallIconSize; EditFilingFolder
                            // puts this image on Outlook folders.
                            oPicture = new Icon(
                                Properties.Resources.Link_Folder,
                                SystemInformation.SmallIconSize).ToBitmap();
                            break;
                        }
                    case "RetryFiling":
                        {
                            oPicture = new Icon(
                                Properties.Resources.Retry_Filing,
                                SystemInformation.IconSize).ToBitmap();
                            break;
                        }
                    case "FileNow":
                        {
                            oPicture = new Icon(
                                Properties.Resources.File_Now,
                                SystemInformation.IconSize).ToBitmap();
                            break;
                        }
                    case "ShowFilingErrors":
                        {
                            oPicture = new Icon(
                                Properties.Resources.show_filing_errors,
                                SystemInformation.IconSize).ToBitmap();
                            break;
                        }

                }

                if (oPicture != null)
                {
                    if (bTranContent)
                        oPicture.MakeTransparent();
                    // The bitmap is passed to AxHost2.Convert and its result is returned. A null
                    // bitmap, from an unmatched id, skips the conversion.
                    oPictureDisp = AxHost2.Convert(oPicture);
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.ERROR, ex, ex.ToString());
            }
            return oPictureDisp;
        }

        /// <summary>
        /// Looks the item up by entry id alone first, and retries with the store id only when that
        /// returns null. An exception from either call is not caught and reaches the caller.
        /// Returns a new OutlookItem wrapper, or null when the namespace argument is not a
        /// NameSpace or nothing is found.
        /// </summary>
        public static OutlookItem GetItemFromExchange(string sEntryID, Object objOutlookNamespace, string sStoreID)
        {
            NameSpace oOlns = objOutlookNamespace as NameSpace;
            OutlookItem oOutlookItem = null;

            if (oOlns != null)
            {
                Object objItem = oOlns.GetItemFromID(sEntryID);
                if (objItem == null)
                    objItem = oOlns.GetItemFromID(sEntryID, sStoreID);
                if (objItem != null)
                    oOutlookItem = new OutlookItem(objItem);
            }

            return oOutlookItem;
        }

        /// <summary>
        /// Tests whether the store display name contains either of the two localized archive names,
        /// with both sides lower-cased with the invariant culture, so case is ignored. Null or
        /// empty names are never archives, and the outcome is logged either way.
        /// </summary>
        public static bool IsArchiveMailboxSelected(string storeName)
        {
            bool result = false;
            if (!string.IsNullOrEmpty(storeName))
            {
                if (storeName.ToLowerInvariant().Contains(LocalizableResources.ArchiveMailBox1.ToLowerInvariant()) ||
                    storeName.ToLowerInvariant().Contains(LocalizableResources.ArchiveMailBox2.ToLowerInvariant()))
                {
                    Log.Debug("Archive Mailbox is selected");
                    result = true;
                }
              
            }

            if(result == false)
                Log.Debug("Archive Mailbox is not selected");

            return result;
        }

        /// <summary>
        /// Deletes the Outlook folder named by m_sOutlookFolderEntryID only when it exists and
        /// holds no items. Failures are published, not thrown.
        /// </summary>
        public static void DeleteOutlookFolder(CFolderInfo oFolderInfo)
        {
            try
            {
                MAPIFolder currentFldr = null;
                Microsoft.Office.Interop.Outlook.Application pOutlookApplication = OutlookApplication.Instance;
                if (pOutlookApplication != null)
                {
                    // itemsCount starts at -1, so a folder that cannot be found never passes the
                    // zero test below.
                    int itemsCount = -1;

                    // The ?. on Session makes a missing session behave like a missing folder.
                    currentFldr = pOutlookApplication.Session?.GetFolderFromID(oFolderInfo.m_sOutlookFolderEntryID);
                    if (currentFldr != null)
                        itemsCount = currentFldr.Items.Count;
                    if (itemsCount == 0 && currentFldr != null)
                    {
                        currentFldr.Delete();
                    }
                }

            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.ERROR, ex, "DeleteOutlookFolder");
            }
        }
        /// <summary>
        /// Deletes an empty folder through a separate MAPI session opened on the store named in
        /// oFolderInfo. It waits once with IWorkThread.Sleep(20000), then makes up to five
        /// attempts. Each attempt deletes only when ItemCount is 0 and is followed by
        /// IWorkThread.Sleep(10000) when it does not succeed, so the worst case passes through six
        /// waits. Returns true only after DeleteFolder returns without throwing.
        /// </summary>
        public static bool DeleteOutlookFolderUsingMAPI(CFolderInfo oFolderInfo)
        {
            Log.TraceEnter();
            bool bDeleted = false;
            try
            {
                Interop.IMANMAPI.MAPIExSession oMAPISession = ObjectsCreator.CreateMAPISession();
                if (oMAPISession != null)
                {
                    oMAPISession.Logon(null, null, true);
                    string sMAPIOlkStoreEntryID = oFolderInfo.m_sStoreEntryID;
                    // The store is opened from the entry id saved in oFolderInfo, and the folder
                    // from its Outlook entry id. A null at either step leaves bDeleted false, with
                    // no wait.
                    Interop.IMANMAPI.MAPIExStore oOutlookStore = oMAPISession.OpenStore(sMAPIOlkStoreEntryID);
                    if (oOutlookStore != null)
                    {
                        Interop.IMANMAPI.MAPIExFolder oOutlookFolder = oOutlookStore.OpenFolder(oFolderInfo.m_sOutlookFolderEntryID);
                        if (oOutlookFolder != null)
                        {
                            int iDeleteRetryCount = 0;
                            //Waiting before attempting to delete the empty folder, then retrying a few times.
                            IWorkThread.Sleep(20000);
                            // The post-increment compares before adding: counts 0 to 4 pass, which
                            // gives five attempts, logged as 1 to 5.
                            while (iDeleteRetryCount++ < 5)
                            {
                                try
                                {
                                    if (oOutlookFolder.ItemCount == 0)
                                    {
                                        // bDeleted is set before the call, so a throw from
                                        // DeleteFolder resets it in the catch and the loop tries
                                        // again. A folder that still has items is never deleted,
                                        // and the loop then runs all five attempts.
                                        bDeleted = true;
                                        oOutlookFolder.DeleteFolder();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Log.Info("DeleteOutlookFolderUsingMAPI: Failed to delete outlook folder : " + iDeleteRetryCount.ToString() + " - " + ex.ToString());
                                    bDeleted = false;
                                }

                                if (bDeleted == true)
                                    break;

                                IWorkThread.Sleep(10000);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.ERROR, ex, "DeleteOutlookFolderUsingMAPI");
            }
            Log.TraceExit();
            return bDeleted;
        }

        public static string GetPrimaryMailboxId()
        {
            // The primary mailbox is identified by the SMTP address of the default store's owner,
            // as MAPISession reports it.
            return MAPISession.DefaultStoreOwnerSmtpAddress;
        }

        /// <summary>
        /// Asks the Graph connector for a token for the primary mailbox; null when it gives none.
        /// </summary>
        public static string GetGraphAuthToken()
        {
            // The command takes its input and returns its output through oCtx. The mailbox id goes
            // in under "daldaTia.MailboxID" before Initialize, and the token is read from
            // "daldaTia.GraphAuthToken" after Execute.
            WOutlookGraphConnectorCmd oCmd = new WOutlookGraphConnectorCmd();
            IWContextItems oCtx = new WContextItems();
            oCtx.Add("daldaTia.MailboxID", GetPrimaryMailboxId());
            oCmd.Initialize(oCtx);
            oCmd.Execute();
            return oCtx.ObjectByName("daldaTia.GraphAuthToken")?.ToString();
        }

        /// <summary>
        /// Returns one database's filing folder records for a user as an array, keeping only the
        /// IWFilingFolder entries. The result is null when the client gives no collection. clt must
        /// not be null.
        /// </summary>
        public static IWFilingFolder[] GetFilingFolders(IiClientV2 clt, string sDatabase, string sUser)
        {
            string sXML = string.Empty;
            clt.GetFilingFolders(sDatabase, sUser, out IWObjects pFolders, ref sXML);
            return pFolders?.OfType<IWFilingFolder>().ToArray();
        }

        /// <summary>
        /// An Outlook folder keeps only its first link: the server records of the others are
        /// deleted and left out of the result.
        /// </summary>
        public static IWFilingFolder[] DisableMultipleLinks(IiClientV2 clt, string sDatabase, IWFilingFolder[] folders)
        {
            if (folders == null)
            {
                return null;
            }
            // Entries are compared by folder_entryid in array order, so the first record for an
            // Outlook folder wins. Example: records r1(E1), r2(E2) and r3(E1) keep r1 and r2, and
            // r3 is deleted by its sid in sDatabase. A deleted record is left out of the result
            // whatever the server call returns, and errMsg is not read.
            var kept = new List<IWFilingFolder>();
            foreach (IWFilingFolder folder in folders)
            {
                if (kept.Any(k => k.folder_entryid == folder.folder_entryid))
                {
                    string errMsg = string.Empty;
                    clt.DeleteFilingFolder(sDatabase, folder.sid, ref errMsg);
                }
                else
                {
                    kept.Add(folder);
                }
            }
            return kept.ToArray();
        }

        public static bool IsOutlookInOnlineMode()
        {
            // Cached modes count as online too: the result is true for olOnline and for every mode
            // that IsOutlookInCacheMode accepts.
            OlExchangeConnectionMode mode = OutlookApplication.Instance.Session.ExchangeConnectionMode;
            return mode == OlExchangeConnectionMode.olOnline || IsOutlookInCacheMode();
        }

        public static bool IsOutlookInCacheMode()
        {
            // This includes olCachedConnectedHeaders, which GetUserNamesFromStores does not treat
            // as a connected mode.
            OlExchangeConnectionMode mode = OutlookApplication.Instance.Session.ExchangeConnectionMode;
            return mode == OlExchangeConnectionMode.olCachedConnectedFull || mode == OlExchangeConnectionMode.olCachedConnectedDrizzle || mode == OlExchangeConnectionMode.olCachedConnectedHeaders;
        }

        /// <summary>
        /// The localized subject prefixes for forwards and replies are read from resources on each
        /// call.
        /// </summary>
        public static string LocalizedForwardPrefix()
        {
            return LocalizableResources.outFW;
        }

        public static string LocalizedReplyPrefix()
        {
            return LocalizableResources.outRE;
        }

        /// <summary>
        /// Entry id of the last folder handled by LinkFilingFolder; it is null until the first
        /// event.
        /// </summary>
        public static string s_lastFolderEntryid { get; set; } = null;

        public static readonly string CU_EMM = @"SOFTWARE\daldaTia\Work\10.0\EMM\";

        /// <summary>
        /// Cached name of the default Deleted Items folder. ShouldCallLinkFileFolder fills it on
        /// first use and keeps it for the life of the process, and parent folders are compared with
        /// it by name.
        /// </summary>
        private static string m_strDeletedItemsFolderName = null;

        /// <summary>
        /// A public, settable factory for MAPIExMessage objects; assigning another delegate changes
        /// how every later caller creates messages. The store factory below works the same way.
        /// </summary>
        public static Func<Interop.IMANMAPI.MAPIExMessage> CreateMAPIExMessage = () => (Interop.IMANMAPI.MAPIExMessage)daldaTia.iwObjects.MAPILoader.New_MAPIExMessage();

        public static Func<Interop.IMANMAPI.MAPIExStore> CreateMAPIExStore = () => (Interop.IMANMAPI.MAPIExStore)daldaTia.iwObjects.MAPILoader.New_MAPIExStore();

        /// <summary>
        /// Entry point for folder-add events: ShouldCallLinkFileFolder decides whether the link
        /// prompt is shown at all.
        /// </summary>
        public static void DoAfolderAddEvent(object objMapiFolder)
        {
            MAPIFolder pCurFolder = objMapiFolder as MAPIFolder;
            if (ShouldCallLinkFileFolder(pCurFolder))
            {
                LinkFilingFolder(pCurFolder);
            }
        }

        internal static bool ShouldCallLinkFileFolder(object objMapiFolder)
        {
            MAPIFolder pCurFolder = objMapiFolder as MAPIFolder;
            // A folder is rejected first when the server is unreachable, when both server-side
            // filing and mapped folders are disabled, or when its name already contains the
            // trimmed suffix anywhere (ordinal comparison). The argument must be a MAPIFolder,
            // because its Name is read once the server checks pass.
            if (!ConnectionMgr.IsCurrentServerReachable() || (!ServerSettings.IsServerSideFilingEnabled() && !ConfigFileReader.EnableMappedFolder)
                || pCurFolder.Name.IndexOf(ConfigFileReader.FolderSuffix.Trim(), StringComparison.Ordinal) >= 0)
                return false;

            // New folders whose parent is named like Deleted Items are ignored. Because only names
            // are compared, a parent elsewhere with that same name is treated the same way.
            MAPIFolder parentFolder = pCurFolder.Parent;
            if (parentFolder != null)
            {
                if (m_strDeletedItemsFolderName == null)
                {
                    MAPIFolder deletedItemsFolder = OutlookApplication.Instance.Session.GetDefaultFolder(OlDefaultFolders.olFolderDeletedItems);
                    if (deletedItemsFolder != null)
                        m_strDeletedItemsFolderName = deletedItemsFolder.Name;
                }

                if (parentFolder.Name == m_strDeletedItemsFolderName)
                    return false;
            }
            // Ticks count 100 ns each, so dividing by TicksPerMillisecond gives milliseconds.
            // Example: a difference of 25,000,000 ticks is 2,500 ms, which passes when
            // ExplorerActivateTimeout is above 2,500. A folder is offered for linking only when it
            // is created soon after an explorer activation or a new-inline-folder command.
            if (((DateTime.Now.Ticks - s_lastExplorerActivateTick) / TimeSpan.TicksPerMillisecond) < Preferences.Timeouts.ExplorerActivateTimeout)
            {
                return true;
            }

            if (((DateTime.Now.Ticks - s_lastExplorerNewInlineFolderCommandTick) / TimeSpan.TicksPerMillisecond) < Preferences.Timeouts.NewInlineFolderTimeout)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// These tick counts are read by ShouldCallLinkFileFolder. The default of 0 makes the time
        /// difference huge, so both windows stay closed until a value is assigned.
        /// </summary>
        public static long s_lastExplorerActivateTick { get; set; } = 0L;

        public static long s_lastExplorerNewInlineFolderCommandTick { get; set; } = 0L;

        /// <summary>
        /// Convert document ID to alphanumeric
        /// </summary>
        /// <param name="docID"></param>
        /// <returns></returns>
        public static string ConvertDocId(string docID)
        {
            // Check if document ID is formatted 
            if (docID.IndexOf("!nrtdms", StringComparison.InvariantCulture) >= 0)
            {
                // A formatted id is parsed by fixed marker positions. "!database:" and
                // "!document:" are both 10 characters long, so +10 skips each marker. The database
                // ends one character before "!document:", the document runs up to the first comma,
                // and sExtension runs from just after that comma to the next colon.
                var idx_db = docID.IndexOf("!database:", StringComparison.InvariantCulture);
                var idx_doc = docID.IndexOf("!document:", StringComparison.InvariantCulture);
                var idx_ver = docID.IndexOf(",", StringComparison.InvariantCulture);
                var idx_ext = docID.IndexOf(":", idx_ver, StringComparison.InvariantCulture);

                // Example: "x!nrtdms!database:DB1:!document:42,3:" gives database "DB1" (the colon
                // before "!document:" is dropped), document "42" and sExtension "3", so the result
                // is "DB1!42.3". Ids without "!nrtdms" are returned unchanged, and a null id
                // throws.
                string sDatabase = docID.Substring(idx_db + 10, idx_doc - idx_db - 11);
                string sDocument = docID.Substring(idx_doc + 10, idx_ver - idx_doc - 10);
                string sExtension = docID.Substring(idx_ver + 1, idx_ext - idx_ver - 1);

                docID = sDatabase + "!" + sDocument + "." + sExtension;
            }
            return docID;
        }
    }

}
