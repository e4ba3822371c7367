/*
 * Connects Outlook folders to filing folders on a document server through a REST client, and
 * removes those connections. Linking builds a WFilingFolder from the Outlook folder's entry ids,
 * MAPI search key, operator name and the dialog's filing options. It then deletes any earlier link
 * for that folder, inserts the new record on the server and, only after an HTTP 200 reply, records
 * the link locally in the suggestion database, subscriptions, folder suffix and hidden link
 * messages. Lookups start from the local suggestion database and are confirmed against the
 * server's filing folders for each mailbox owner, while unlinking runs the same steps in reverse
 * and can walk child folders. Static state is shared by every instance: CreateLinkedFolder sets
 * the subfolder-mapping flag that MapOutlookFolderToWorkSiteFolder reads, and the last-handled
 * entry id, the command tick and the cached Deleted Items name steer whether a new folder triggers
 * the link prompt.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;
using stdole;
using System.Reflection;
using System.Globalization;
using System.Text.RegularExpressions;
using daldaTia.Common.Properties;
using daldaTia.Utilities;
using daldaTia.IWInterfaces;
using daldaTia.iwObjects;
using daldaTia.IWServices;
using Interop.IMANMAPI;
using daldaTia.iwto;
using pelveVioFiling;
using pelveVioEMMCommon;

namespace teldeRa
{
    /// <summary>
    /// Implements ILinkFolderConnector; the constructor is protected, so outside code obtains
    /// instances through CreateInstance, and all mutable state below is static and therefore shared
    /// by every instance.
    /// </summary>
    public class LinkedFoldersForCiM : ILinkFolderConnector
    {
        /// <summary>
        /// Set on each CreateLinkedFolder call, and true only when the dialog asks for all
        /// subfolders and the descendant count stays within MAX_MAPPED_SUBFOLDERS;
        /// MapOutlookFolderToWorkSiteFolder reads it before descending, so it must be set before
        /// mapping starts.
        /// </summary>
        private static bool _mapSubfoldersAllowed = true;
        /// <summary>
        /// Entry id of the last folder LinkFilingFolder accepted; a repeat call for the same folder
        /// returns at once, which stops two events for one new folder from prompting twice.
        /// </summary>
        public static string s_lastFolderEntryid { get; set; } = null;

        public static readonly string CU_EMM = @"SOFTWARE\daldaTia\Work\10.0\EMM\";

        /// <summary>
        /// DateTime.Now.Ticks of the last new-inline-folder command; ShouldCallLinkFileFolder
        /// treats a folder added within NewInlineFolderTimeout milliseconds of it as user-created.
        /// The initial 0 makes the elapsed time huge, so that check fails until the tick is set.
        /// </summary>
        public static long s_lastExplorerNewInlineFolderCommandTick { get; set; } = 0;

        /// <summary>
        /// Display name of the default Deleted Items folder, looked up lazily by
        /// ShouldCallLinkFileFolder and kept for later calls; it stays null if the lookup returns
        /// no folder, so the lookup is tried again next time.
        /// </summary>
        private static string m_strDeletedItemsFolderName = null;
        /// <summary>
        /// Upper bound on the total number of descendant folders, counted over all levels, for
        /// which mapping of subfolders is allowed; the same number is shown in the warning text.
        /// </summary>
        private static readonly int MAX_MAPPED_SUBFOLDERS = 100;

        protected LinkedFoldersForCiM()
        {
            return;
        }
        
        /// <summary>
        /// Called to create instance of WLinkedFoldersForCiM.
        /// Method is dynamically registered using refection 
        /// and used to create instance of ILinkFolderConnector 
        /// use by MBM and link folder UI.
        /// </summary>
        /// <returns>Instance of ILinkFolderConnector</returns>
        public static ILinkFolderConnector CreateInstance()
        {
            // Each call returns a new connector, but because the fields it uses are static, every
            // returned instance sees the same flags and cached values.
            return new LinkedFoldersForCiM();
        }

        /// <summary>
        /// Tells if the given Outlook Folder is linked by the current user or not
        /// </summary>
        /// <param name="a"></param>
        /// <param name="sOutlookFolderID"></param>
        /// <returns></returns>
        public static bool IsFolderLinkedByMe(string a, string sOutlookFolderID)
        {
            try
            {
                Log.Debug("Outlook FolderID = " + sOutlookFolderID);

                // Without a suggestion database the folder is reported as not linked instead of
                // throwing.
                iwovEFSWrapper suggDB = Globals.SuggestionDB;
                if (suggDB == null)
                {
                    return false;
                }
                // The database query already takes the entry id, yet each returned record is
                // compared again with an exact, case-sensitive string match, so only a record
                // whose m_strFolderEntryID equals sOutlookFolderID counts as a link.
                List<CLinkFolder> linkedFolder = suggDB.GetLinkedFolder(sOutlookFolderID);
                List<string> folderIDList = linkedFolder.Select(f => f.m_strFolderEntryID).ToList();

                foreach (string folderID in folderIDList)
                { 
                    if(sOutlookFolderID == folderID)
                    {
                        return true;
                    }
                }
                // Only reach here when there's no matching entry in the DB.
            }
            catch (Exception e)
            {
                // Any failure in the lookup is published to the cloud log and the method falls
                // through to return false.
                WProdCloudLog.PublishException(ExceptionType.SyncRelated, e, e.ToString());
            }

            return false;
        }
        
        /// <summary>
        /// Called to create a new linked folder.
        /// </summary>
        /// <param name="dlg">The link folder dialog.</param>
        /// <param name="objMAPIFolder">Interop.Outlook.MAPIFolder</param>
        /// <returns>true on success.</returns>
        public bool CreateLinkedFolder(IfiwEMMFilingFolderForm dlg, object objMAPIFolder)
        {
            // Anything that is not an Outlook MAPIFolder is rejected with false before any state
            // changes, including the static subfolder flag.
            Outlook.MAPIFolder outlookFolder = objMAPIFolder as Outlook.MAPIFolder;
            if (outlookFolder == null) return false;

            int incrementalSubfoldersCount = 0;
            // Because of the && short-circuit, the tree is only counted when MapAllSubfolders is
            // set. Example: a folder with 3 children of 40 subfolders each counts 3, then 43, 83
            // and 123; at 123 the limit of 100 is passed, counting stops and the flag becomes
            // false, so mapping later shows the warning instead of descending.
            _mapSubfoldersAllowed = dlg.MapAllSubfolders && ! IsSubFoldersExceedMax(outlookFolder, MAX_MAPPED_SUBFOLDERS, ref incrementalSubfoldersCount);
            
            // A new link is mapped straight onto the server folder picked in the dialog, and
            // nothing happens if none was picked; edit mode rebuilds the filing folder record
            // through CreateFilingFolder instead.
            if (!dlg.EditMode)
            {
                if (dlg.Folder != null)
                {
                    MapOutlookFolderToWorkSiteFolder(dlg, outlookFolder, dlg.Folder, dlg.MapAllSubfolders);
                }
            }
            else
            {
                CreateFilingFolder(dlg, objMAPIFolder);
            }
            // True is returned whether or not mapping or record creation succeeded; the outcomes
            // of the called methods are not inspected.
            return true;
        }

        /// <summary>
        /// Creates or replaces the server filing-folder record for an Outlook folder from the
        /// dialog's choices. The REST client comes from the dialog's chosen folder; the old link is
        /// removed through a client found from the folder entry id, the new record is inserted
        /// through the first client, and local bookkeeping follows only on HTTP 200. Returns false
        /// for a non-MAPIFolder or when no mailbox owner can be found, and true otherwise,
        /// including after a logged exception.
        /// </summary>
        protected static bool CreateFilingFolder(IfiwEMMFilingFolderForm dlg, object objMAPIFolder)
        {
            try
            {
                Outlook.MAPIFolder outlookFolder = objMAPIFolder as Outlook.MAPIFolder;
                if (outlookFolder == null)
                {
                    return false;
                }

                CLinkFolder newLinkedFolder = null;

                // If the dlg.folder == null, then the owner is a group, 
                // and the owner/user is specified as wlinkedFolder
                IWFilingFolder wlinkedFolder = null;
                IWFilingFolder newfilingFolder = new WFilingFolder();

                // get the rest client to get user id associated with the folder
                IiClientV2 client = null;
                // A client is resolved only when the dialog holds a folder; with no folder there
                // is no client, so no server insert and no local update take place further down.
                if (dlg.Folder != null)
                    client = ConnectionMgr.GetRestClientByObjectID(dlg.Folder.ID);
                // The existing filing folder is looked up only when a client exists; it supplies
                // the folder id and database when the dialog has no folder.
                if (client != null)
                {
                    // try to get existing filing folder for the folder
                    wlinkedFolder = GlobalFunctions.GetFilingFolder(outlookFolder);
                }

                // Repost folder entryid in the case of offline profile
                string strFolderEntryId = GlobalFunctions.GetFolderEntryId(outlookFolder);

                newfilingFolder.folder_entryid = strFolderEntryId;
                newfilingFolder.store_entryid = outlookFolder.StoreID;

                // Set the other_properties that we need: email-searchkey, PR_OPERATOR, and shareaccess(if needed)
                newfilingFolder.other_properties.Clear();
                // Set email-searchkey
                object objEmailSearchkey = outlookFolder.PropertyAccessor.GetProperty(Constants.sMapiPropertySearchKey);
                // The MAPI search key is binary; it is turned into a string and added as
                // email-searchkey only when that string is non-empty.
                string strEmailSearchkey = null;
                if (objEmailSearchkey != null)
                {
                    strEmailSearchkey = MAPIFunctions.MapiBinaryPropValToString(objEmailSearchkey);
                }
                if (strEmailSearchkey != null && strEmailSearchkey.Length > 0)
                    newfilingFolder.other_properties.AddItem("email-searchkey=" + strEmailSearchkey);

                // Set PR_OPERATOR
                // The "\" is there in the folder creator. We need to remove it.
                var strUserName = System.Text.RegularExpressions.Regex.Replace((client?.UserID), @".*\\(.*)", @"$1", System.Text.RegularExpressions.RegexOptions.None, TimeSpan.FromSeconds(1));
                newfilingFolder.other_properties.AddItem("PR_OPERATOR=" + strUserName);

                // Set the entry id, folder id and database.
                string[] strSplitArr = null;
                if (dlg.Folder != null)
                {
                    // Folder ids have the form database!folder, so db1!123 gives the folder id
                    // 123. An id with no '!' makes index 1 throw; the outer catch logs that and
                    // the method still returns true.
                    strSplitArr = dlg.Folder.ID.Split('!');
                    newfilingFolder.folder_id = strSplitArr[1];
                    newfilingFolder.Database = dlg.Folder.Database;
                    newfilingFolder.folder_name = dlg.Folder.Name;
                }
                else if (wlinkedFolder != null)
                {
                    // Without a dialog folder, the id and database come from the existing link;
                    // the folder name is not carried over in this branch.
                    newfilingFolder.folder_id = wlinkedFolder.folder_id;
                    newfilingFolder.Database = wlinkedFolder.Database;
                }

                // filing options
                if (dlg.FileMessagesAsPrivate)
                {
                    newfilingFolder.other_properties.AddItem("profile-shareaccess=private");
                }

                // Leaving messages in Outlook maps to ILK_LEAVE and the other choice to ILK_MOVE;
                // the enum value is stored as an unsigned integer.
                if (dlg.LeaveMessagesInOutlookAfterFiling)
                    newfilingFolder.filing_option = (uint)iwlEnums.ILK_FILING_OPTIONS.ILK_LEAVE;
                else
                    newfilingFolder.filing_option = (uint)iwlEnums.ILK_FILING_OPTIONS.ILK_MOVE;

                string strError = "";

                // This client, found from the Outlook folder entry id rather than from the dialog
                // folder, is only used to delete the earlier link.
                IiClientV2 clt = GlobalFunctions.GetServerUsingFolderID(newfilingFolder.folder_entryid);

                // The owner is taken from the store first, then from the login user; if both are
                // empty a warning is shown and false is returned before anything on the server is
                // touched.
                string strMailboxOwner = WorkUser.GetWorkSiteUser(outlookFolder.StoreID, client);
                if (string.IsNullOrEmpty(strMailboxOwner))
                {
                    strMailboxOwner = WorkUser.GetLoginWorkSiteUser(client);
                    if (string.IsNullOrEmpty(strMailboxOwner))
                    {
                        Log.Info($"LinkFolder.DialogSucceded: Failed to get WorkSite User for {outlookFolder.StoreID} using Login WorkSite User {strMailboxOwner}");
                        iwMessageBox.Show(LocalizableResources.LabelInvalidEmailAddressForLinkingFolder, LocalizableResources.daldaTiaLabel, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }
                }
                newfilingFolder.mailbox_owner = strMailboxOwner;

                string previous_linked_foldId = string.Empty;
                // The old link is removed only once the mailbox owner is known, so a failed owner
                // lookup leaves the folder with its old link.
                RemoveFilingFolder(clt, outlookFolder, ref previous_linked_foldId);
                // A previous link id is qualified with the database of the new record, e.g. 456 on
                // db1 becomes db1!456; it stays empty when there was no earlier link.
                if (previous_linked_foldId.Length > 0)
                {
                    previous_linked_foldId = newfilingFolder.Database + "!" + previous_linked_foldId;
                }

                // The record is passed by ref, so fields read afterwards, such as sid, are those
                // of the object held after the call returns.
                if (client != null)
                    client.InsertFilingFolder(newfilingFolder.Database, ref newfilingFolder, ref strError);
                // Only an HTTP 200 reply leads to local bookkeeping; any other status leaves the
                // suggestion database, subscriptions, suffix and hidden message untouched, and the
                // method still returns true.
                if (client != null && client.LastHttpStatusCode == (int)System.Net.HttpStatusCode.OK)
                {
                    newLinkedFolder = new CLinkFolder
                    {
                        m_strFolderID = newfilingFolder.folder_id,
                        m_iServerSid = newfilingFolder.sid,
                        m_strDatabase = newfilingFolder.Database,
                        m_strStoreEntryID = newfilingFolder.store_entryid,
                        m_strFolderEntryID = newfilingFolder.folder_entryid,
                        m_strFolderName = newfilingFolder.folder_name
                    };

                    // The entry is keyed by folder entry id; IsFolderLinkedByMe and
                    // GetFilingFolder query the same database by that id.
                    Globals.SuggestionDB.UpdateLinkFolder(newLinkedFolder.m_strFolderEntryID, // folder entry id
                        newLinkedFolder.m_strStoreEntryID, // store entry id
                        newLinkedFolder.m_strFolderName, // folder name
                        newLinkedFolder.m_strFolderID, // folder id
                        newLinkedFolder.m_strDatabase, // database
                        newLinkedFolder.m_iServerSid // Server Sid
                        );

                    OutlookFolderSubscriptions.UpdateMarkedFolder(outlookFolder, newfilingFolder);

                    LinkedFolders.UpdateFolderSuffix(outlookFolder);

                    // add AttachFolderFile to folder as hidden message
                    LinkedFolders.AddHiddenMessageToLinkedFolder(outlookFolder, newfilingFolder, previous_linked_foldId);

                }
            } catch (Exception e)
            {
                WProdCloudLog.PublishException(ExceptionType.SyncRelated, e, "CreateFilingFolder");
            }
            return true;
        }

        /// <summary>
        /// Offers to link a newly created Outlook folder: after the duplicate check it asks the
        /// user, opens the server browse dialog, preferably starting at the parent's linked folder,
        /// and hands the chosen folder to LinkedFolders.LinkFolder. Failures are only logged.
        /// </summary>
        public static void LinkFilingFolder(object objMapiFolder)
        {
            var outlookFolder = objMapiFolder as Outlook.MAPIFolder;
            if (outlookFolder == null)
            {
                return;
            }
            // If the folder has been handled before in the same it may mean that 2 parallel actions has been
            // triggerred: such as 'explorerOnNavigate' and 'onNEwWSFolder'. In that case ignore the later event
            if ( outlookFolder.EntryID == s_lastFolderEntryid)
            {
                return; 
            }
            // The id is recorded before the prompt, so a declined prompt also counts as handled
            // and the same folder is not offered again while it is the last one seen.
            s_lastFolderEntryid = outlookFolder.EntryID;

            var strPrompt = String.Format(CultureInfo.InvariantCulture, LocalizableResources.txtLinkTodaldaTiaFolderPrompt, outlookFolder.Name);
            bool dialogResult = false;

         
            // When the prompt is disabled in configuration, dialogResult stays false and the
            // method returns, so no link is offered without asking.
            if (ConfigFileReader.ShowPromptOnFolderCreate)
            {
                var strMsg = strPrompt;
                var strCaption = LocalizableResources.daldaTiaLabel;
                dialogResult = (iwMessageBox.Show(strMsg, strCaption, MessageBoxButtons.YesNo) == DialogResult.Yes);
            }
           
            if (!dialogResult)
                return;
            try
            {
                // Connectivity state is stored before the modal browse dialog and checked right
                // after it closes, so the pair must stay around BrowseLocations.
                ConnectionMgr.StoreConnectivityState();
                //-> Show the browse Folder dialog.
                CBrowseFolder oBrowseFolder = new CBrowseFolder(System.IntPtr.Zero);

                // check to see if the parent folder is a linkedfolder. if it is, then set the browse location to that folder.
                IWFilingFolder linkFilingFolder = GetFilingFolder(outlookFolder.Parent);
                // If the parent folder is linked, the browse dialog opens there; a record without
                // ID falls back to the database!folder_id form, e.g. db1 and 77 give db1!77.
                if (linkFilingFolder != null)
                {
                    if (linkFilingFolder.ID == null)
                    {
                        string id = linkFilingFolder.Database + "!" + linkFilingFolder.folder_id;
                        oBrowseFolder.StartingLocation = id;
                    }
                    else
                        oBrowseFolder.StartingLocation = linkFilingFolder.ID;
                }
                // A null result from the browse dialog leaves the folder unlinked.
                var iBrowseForFolder = oBrowseFolder.BrowseLocations("getfolder", false, false);

                ConnectionMgr.CheckIfConnectivityChanged();
                //-> Put the link.
                if (iBrowseForFolder != null)
                    LinkedFolders.LinkFolder(outlookFolder, iBrowseForFolder);
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.SyncRelated, ex, "LinkFilingFolder");
            }
        }
        
         /// <summary>
         /// Finds the server record of an Outlook folder by scanning the linked folders on the
         /// current server's REST service for a matching folder entry id; the first match wins, and
         /// null is returned when there is no server, no match, or an exception.
         /// </summary>
         public IWFilingFolder GetWorkLinkedFolder(object objOutlookFolder)
         {
             IWFilingFolder ret = null;
             var outlookFolder = objOutlookFolder as Outlook.Folder;

             try
             {

                 IiClientV2 clt = ConnectionMgr.CurrentServer?.RestService;

                 if (clt != null)
                 {
                     string sFolderId = GlobalFunctions.GetFolderEntryId(outlookFolder);

                     // Get all linked folders from the server. False - Don't include the remote server
                    IWObjects objs = null;

                    objs = GetAllLinkedFolders(clt);
                    
                    if (objs != null)
                     {
                         // Find the folder which is for us.
                         foreach (IWObject obj in objs)
                         {
                             // Each object is cast directly to IWFilingFolder; an object of
                             // another type throws, which the catch logs before null is returned.
                             IWFilingFolder folder = (IWFilingFolder)obj;
                             if (sFolderId == folder.folder_entryid)
                             {
                                 ret = folder;
                                 break;
                             }
                         }
                     }
                 }
             }
             catch (Exception ex)
             {
                  WProdCloudLog.PublishException(ExceptionType.SyncRelated, ex, "GetWorkLinkedFldr");
            }
             
             return ret;
         }

         /// <summary>
         /// Reopens the link for a folder that resolves to a filing folder and reapplies the custom
         /// icon; a folder that does not resolve is handed to ResolveLinkFolder. Exceptions are
         /// logged only.
         /// </summary>
         public void EditLinkedFolder(object objMAPIFolder)
         {
             var outlookFolder = objMAPIFolder as Outlook.MAPIFolder;

             try
             {
                 if (GetFilingFolder(outlookFolder) != null)
                 {
                     LinkedFolders.LinkFolder(outlookFolder, null);

                     // The icon is reset only after LinkFolder returns without throwing.
                     StdPicture pic = (StdPicture)GlobalFunctions.getImages("FolderWorksite");
                     outlookFolder.SetCustomIcon(pic);
                 }
                 else
                 {
                     Log.Info("EditFilingFolder: Not able to find linked folder - Error");
                     ResolveLinkFolder(objMAPIFolder);
                 }
             }
             catch (Exception ex)
             {
                WProdCloudLog.PublishException(ExceptionType.SyncRelated, ex, "OnEditFilingFolder");

             }
         }

         /// <summary>
         /// Tries to rebuild a link from what the Outlook folder itself records. When the lookup
         /// reports an error it has already been shown and nothing more happens; a found record is
         /// turned into a database!folder_id id, the server folder is fetched and relinked;
         /// otherwise the user is told the link could not be resolved.
         /// </summary>
         public static void ResolveLinkFolder(object objMAPIFolder)
         {
             try
             {
                 var outlookFolder = objMAPIFolder as Outlook.MAPIFolder;
                bool bIsError;
                IWFilingFolder wffld = ExplorerWrapper.GetWorkFilingFolderFromOutlookFolder(outlookFolder, true, out bIsError);
                if (bIsError)
                {
                    Log.Info("ResolveLinkFolder: Error Displayed");
                    return;
                }
                else if (wffld != null)
                {
                     daldaTia.IWInterfaces.IWFolder wsFolder = null;
                     string strError = string.Empty;
                     string folderId = string.Format("{0}!{1}", wffld.Database, wffld.folder_id);
                     // Without a REST client for that id the method ends silently, with neither
                     // relinking nor a message.
                     daldaTia.IWInterfaces.IiClientV2 clt = ConnectionMgr.GetRestClientByObjectID(folderId);
                     if (clt != null){
                         daldaTia.IWInterfaces.IWObject wsObj = new WObject(wffld.Database, folderId);
                         clt.GetDmsFolder(wsObj, "EMM.036", out wsFolder, ref strError);
                         LinkedFolders.LinkFolder(outlookFolder, (WFolder)wsFolder);
                     }
                }
                else
                {
                    iwMessageBox.Show(LocalizableResources.LabelEditLinkNotResolved, LocalizableResources.labeldaldaTiaConfirmation, MessageBoxButtons.OK);
                }
             }
             catch (Exception ex)
             {
                 WProdCloudLog.PublishException(ExceptionType.SyncRelated, ex, "ResolveLinkFolder");
             }
         }

         /// <summary>
         /// Removes the link of an Outlook folder after confirmation. Returns false only when the
         /// argument is not an Outlook.Folder; every other path, including a logged and displayed
         /// exception, returns true.
         /// </summary>
         public object DeleteLinkedFolder(object objOutlookFolder)
         {
             var outlookFolder = objOutlookFolder as Outlook.Folder;

             if (outlookFolder == null)
             {
                 return false;
             }

             try
             {
                 IWFilingFolder wffld = null;

                 wffld = GetFilingFolder(outlookFolder);
                 if (wffld != null)
                 {
                    IfDeleteFolderLinkDialog oDialog = DeleteFolderLinkDialog.CreateInstance();
                    // Only a Yes answer deletes; the dialog's RecursiveDelete choice decides
                    // whether linked child folders are unlinked as well.
                    if (oDialog.ShowForm() == DialogResult.Yes)
                        DeleteFolderLinkRecursively(outlookFolder, wffld, oDialog.RecursiveDelete);
                 }
                 else
                 {
                     // When no filing folder resolves, the server is not contacted; after the
                     // message the folder loses its suffix and custom icon locally. Example: a
                     // name equal to Projects plus the configured suffix becomes Projects.
                     iwMessageBox.Show(LocalizableResources.LabelDeleteLinkNotResolved, LocalizableResources.labeldaldaTiaConfirmation, MessageBoxButtons.OK); 
                     var suffix = ConfigFileReader.FolderSuffix;

                     if (outlookFolder.Name.EndsWith(ConfigFileReader.FolderSuffix))
                     {
                         outlookFolder.Name = outlookFolder.Name.Substring(0, outlookFolder.Name.Length - suffix.Length);
                     }

                     outlookFolder.SetCustomIcon(null);
                                       
                 }
             }
             catch (Exception ex)
             {
                 WProdCloudLog.PublishException(ExceptionType.SyncRelated, ex, "DeleteFilingFolder");
                 // Theming is enabled only for the lifetime of the error box.
                 using (new EnableThemingInScope(true))
                 {
                     iwErrorBox.Show(ex, "DeleteFilingFolder");
                 }
             }
             return true;
         }

         /// <summary>
         /// Rewrites the link history kept in hidden associated messages of the Outlook folder
         /// after a link is removed. FilingLocations of every associated message of class
         /// IPM.Note.imFolderLinkInfo are gathered into one comma-separated list, the removed
         /// database!folder_id is cut out, and the result is saved on the one message
         /// FindAssociatedMessage returns; when nothing is left the folder loses its suffix and
         /// icon.
         /// </summary>
         private static void UpdateLinkInfoInAssociatdEmail(object objOutlookFolder, IWFilingFolder wffld)
         {
             var outlookFolder = objOutlookFolder as Outlook.Folder;
             string strSuffix = ConfigFileReader.FolderSuffix;

             MAPIExFolder folder = (MAPIExFolder)MAPILoader.New_MAPIExFolder();
             StringBuilder sb = new StringBuilder();
             object objMAPIOBJECT = outlookFolder.MAPIOBJECT;

             // Without an underlying MAPI object nothing is read or changed.
             if (objMAPIOBJECT != null)
             {
                 folder.MAPIOBJECT = objMAPIOBJECT;

                 // Get all associated messages of daldaTiar folder link history
                 string messageClass = "IPM.Note.imFolderLinkInfo";
                 object op = folder.GetAllAssociatedMessages(messageClass);
                 Array arr = op as Array;
                 if (op != null)
                 {
                     for (int i = 0; i < arr.Length; i++)
                     {
                         MAPIExMessage msg = arr.GetValue(i) as MAPIExMessage;
                         if (msg != null)
                         {
                             // A comma goes in whenever text is already collected, even when this
                             // message then adds nothing, so the joined list can hold empty
                             // entries.
                             if (!string.IsNullOrWhiteSpace(sb.ToString()))
                                 sb.Append(',');

                             if (!string.IsNullOrWhiteSpace(msg.FilingLocations))
                                 sb.Append(msg.FilingLocations);
                         }
                     }
                 }

                 // Find associated message of current linked filing folder for corresponding linked folder
                 MAPIExMessage foundAssociatedMessage = folder.FindAssociatedMessage("IPM.Note.imFolderLinkInfo", true);
                 if (foundAssociatedMessage != null)
                 {
                     // If the gathered list is empty, the found message's own FilingLocations is
                     // used instead.
                     if (string.IsNullOrWhiteSpace(sb.ToString()))
                         sb.Append(foundAssociatedMessage.FilingLocations);

                     // Remove current folder deleted from daldaTia folder link history 
                     string finalFilingLocation = sb.ToString();
                     if (finalFilingLocation.Length > 0)
                     {
                         // The removed link appears as "database!folder_id". Its entries with a
                         // trailing comma are removed first, then any remaining bare entry, and
                         // finally the spaces left behind. The id is matched literally and only as
                         // a whole entry, and matching ignores case.
                         string id = "(?<![^, ])" + Regex.Escape(wffld.Database + "!" + wffld.folder_id);
                         // Example with db1!12 removed from db1!12,db1!123,db2!12: the first step
                         // turns the leading db1!12, into a space, the second finds no bare db1!12
                         // because db1!123 continues with 3, and the last step drops the space,
                         // leaving db1!123,db2!12. A removed final entry leaves its comma:
                         // db2!5,db1!12 becomes db2!5,. The last step also removes every other
                         // space in the list.
                         finalFilingLocation = System.Text.RegularExpressions.Regex.Replace(finalFilingLocation, id + ",", " ", RegexOptions.IgnoreCase, TimeSpan.FromSeconds(1));
                         finalFilingLocation = System.Text.RegularExpressions.Regex.Replace(finalFilingLocation, id + "(?![^, ])", " ", RegexOptions.IgnoreCase, TimeSpan.FromSeconds(1));
                         finalFilingLocation = System.Text.RegularExpressions.Regex.Replace(finalFilingLocation, " ", "", RegexOptions.IgnoreCase, TimeSpan.FromSeconds(1));
                         foundAssociatedMessage.FilingLocations = finalFilingLocation;
                         foundAssociatedMessage.SaveChanges();
                     }

                     // Folder deleted is a linked filing folder, we need to delete the linkedfolder suffix
                     if (string.IsNullOrWhiteSpace(finalFilingLocation) && outlookFolder.Name.EndsWith(strSuffix))
                     {
                         // The suffix and icon go only when the saved list is empty or whitespace;
                         // with db2!5, left over they stay.
                         outlookFolder.Name = outlookFolder.Name.Substring(0, outlookFolder.Name.Length - strSuffix.Length);
                         outlookFolder.SetCustomIcon(null);
                     }
                 }
             }
         }

         /// <summary>
         /// Deletes a filing-folder link on the server and, on HTTP 200, clears the local traces of
         /// it: suggestion database rows, name suffix and icon, link history, subscription and
         /// tree-paint entries. With bRecursiveFlag set it repeats this for each immediate child
         /// whose entry id matches a server link, passing true so the walk continues below. Nothing
         /// happens for a non-Outlook.Folder argument or without a REST client.
         /// </summary>
         public static void DeleteFolderLinkRecursively(object objOutlookFolder, IWFilingFolder wffld, bool bRecursiveFlag)
        {
            Log.TraceEnter();
            Outlook.Folder outlookFolder = objOutlookFolder as Outlook.Folder;

            if (outlookFolder == null)
                return;

            IiClientV2 clt = ConnectionMgr.GetRestClientByObjectID(wffld.Database + "!" + wffld.folder_id);

            if (clt != null)
            {
                var strSuffix = ConfigFileReader.FolderSuffix;
                string strError = "";

                // The entry id is read before the server delete, because the local database and
                // tree-paint cleanup below are keyed by it.
                string sAvatorEntryId = GlobalFunctions.GetFolderEntryId(outlookFolder);

                clt.DeleteFilingFolder(wffld.Database, wffld.sid, ref strError);
                // Any reply other than HTTP 200 stops here, so no local state is changed for a
                // failed server delete.
                if (clt.LastHttpStatusCode == (int)System.Net.HttpStatusCode.OK)
                {
                    Log.Debug("DeleteFolderLinkRecursively: Deleting the mapped folder.");
                    Globals.SuggestionDB.DeleteLinkFolders(wffld.Database, // database 
                           wffld.folder_id, // folder id
                           sAvatorEntryId); // avator folder entry id

                    try
                    {
                        // Only a name that ends with the suffix is trimmed; any failure is only
                        // logged so the rest of the cleanup still runs.
                        if (outlookFolder.Name.EndsWith(strSuffix))
                            outlookFolder.Name = outlookFolder.Name.Substring(0, outlookFolder.Name.Length - strSuffix.Length);

                        // clear out the icon we had drawn.
                        outlookFolder.SetCustomIcon(null);
                    }
                    catch (Exception)
                    {
                        Log.Info("DeleteFolderLinkRecursively: Failed to change folder name and icon after delete folder link");
                    }

                    // Updating the AssociatedMessages for daldaTia linked folder deleted
                    UpdateLinkInfoInAssociatdEmail(outlookFolder, wffld);

                    // Delete the vfolder subscription
                    OutlookFolderSubscriptions.UnSubscribe(outlookFolder, wffld);

                    // Remove the local survey table entry
                    OutlookTreePaint.Folders.RemoveAllMatching(sAvatorEntryId);

                    // Record needs to handle the subfolders. Recursive delete is not supported by server. The server 
                    // deletes only the immediate child and the immediate parent link.
                    if (bRecursiveFlag)
                    {
                        // The list of linked folders is fetched once for this folder's children,
                        // and fetched again by each recursive call.
                        IWObjects wos = LinkFolderConnector.Instance.GetAllLinkedFolders(clt);
                        if (wos != null)
                        {
                            Outlook.Folders oaFolders = outlookFolder.Folders;
                            // Find out child is on here.
                            // Loop through all the child folders, check if there is any mapping for each
                            // of them locally( no quick way to check it through server because of two server
                            // support): if found locally, delete it, else, move on
                            for (int i = 1; i <= oaFolders.Count; i++)
                            {
                                object objIndex = i;
                                Outlook.MAPIFolder child = oaFolders[objIndex];

                                IWFilingFolder filingChild = null;
                                bool bChildFound = false;

                                // check w/ entryId
                                string sEntryId = GlobalFunctions.GetFolderEntryId(child);
                                foreach (IWFilingFolder childWff in wos)
                                {
                                    if (sEntryId == childWff.folder_entryid)
                                    {
                                        Log.Debug("DeleteFolderLinkRecursively: Found using EntryID ");
                                        bChildFound = true;
                                        filingChild = childWff;
                                        break;
                                    }
                                }

                                // A child without a matching link is skipped together with its
                                // whole subtree; its own children are not examined.
                                if (bChildFound)
                                {
                                    DeleteFolderLinkRecursively(child, filingChild, true);
                                }
                            }
                        }
                    }
                }
            }
            Log.TraceExit();
        }
        

        /// <summary>
        /// Resolves an Outlook folder's filing folder in two stages: candidates come from the local
        /// suggestion database by folder entry id, and each is confirmed against the server's
        /// filing folders for the mailbox owner of the candidate's store. The first server record
        /// with the same entry id is returned; null means no database, no confirmed candidate, or a
        /// logged exception.
        /// </summary>
        public static IWFilingFolder GetFilingFolder(object objMapiFolder)
        {
            IWFilingFolder filingFld = null;
            try
            {
                iwovEFSWrapper suggDB = Globals.SuggestionDB;
                if (suggDB == null)
                {
                    return filingFld;
                }
                
                string sFolderId = GlobalFunctions.GetFolderEntryId(objMapiFolder as Outlook.MAPIFolder);;
                Log.Debug("GetFilingFolders: Outlook FolderID = " + sFolderId);

                List<CLinkFolder> linkFolder = suggDB.GetLinkedFolder(sFolderId);
                foreach (CLinkFolder linkedFolder in linkFolder)
                {
                    string dbName = linkedFolder.m_strDatabase;
                    string folderID = linkedFolder.m_strFolderID;
                    // Candidates whose database!folder id maps to no REST client are skipped.
                    IiClientV2 client = ConnectionMgr.GetRestClientByObjectID(dbName + "!" + folderID);
                    if (client != null)
                    {
                        string mailboxOwner = WorkUser.GetWorkSiteUser(linkedFolder.m_strStoreEntryID, client);

                        daldaTia.IWInterfaces.IWFilingFolder[] aWFilingFolder = GlobalFunctions.GetFilingFolders(client, dbName, mailboxOwner);
                        // A null or empty server list moves on to the next candidate.
                        if (aWFilingFolder == null || aWFilingFolder.Length == 0)
                        {
                            continue;
                        }
                        bool bIsFound = false;
                        foreach (daldaTia.IWInterfaces.IWFilingFolder filingFolder in aWFilingFolder)
                        {
                            if (sFolderId == filingFolder.folder_entryid)
                            {
                                filingFld = filingFolder;
                                bIsFound = true;
                                break;
                            }
                        }
                        if (bIsFound)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.SyncRelated, ex, ex.ToString());
            }
            return filingFld;
        }
        
        /// <summary>
        /// Return a list of databases on which (filing)folders are mapped.
        /// </summary>
        /// <returns></returns>
        public static List<string> GetMappedDatabases()
        {
            List<string> ret = new List<string>();

            iwovEFSWrapper suggDB = Globals.SuggestionDB;
            if (suggDB == null)
            {
                return ret;
            }
            // The * pattern asks the suggestion database for all link records; their database
            // names are reduced to distinct lower-case values in first-seen order, e.g. DB1, db1
            // and Db2 give db1 and db2. A missing database yields an empty list.
            List<CLinkFolder> linkFolders = suggDB.GetLinkFolders("*");

            foreach (string dbName in linkFolders.Select(f => f.m_strDatabase).ToList())
            {
                if (!ret.Contains(dbName.ToLowerInvariant()))
                {
                    ret.Add(dbName.ToLowerInvariant());
                }
            }
            return ret;
        }
        
        /// <summary>
        /// Collects filing folders from the server for every pair of user id from the open stores
        /// and database name, appending each non-empty batch into one IWObjects. Returns null
        /// without a client, without stores, or when no call found anything. Example: two user ids
        /// and one mapped database make two GetFilingFolders calls.
        /// </summary>
        public IWObjects GetAllLinkedFolders(IiClientV2 clt, bool bRemoteServer = false)
        {
            
            if (clt == null)
            {
                return null;
            }

            IMAPICollection<MAPIExStore> Stores = MAPICollection<MAPIExStore>.Create(MAPISession.MXSession.Stores);
            if (Stores == null)
            {
                return null;
            }

            IWObjects wsObjects = null;

            List<string> dbNames;
            // With bRemoteServer every database the client reports is queried; otherwise only
            // databases that already have local link records.
            if (bRemoteServer)//for lock & print
            {
                dbNames = new List<string>();
                dbNames.AddRange(clt.Databases);
            }
            else
            {
                //Get the list of mapped databases to filter objects
                dbNames = GetMappedDatabases();
            }

            // THis ensures that linked folders without valid user_id is also returned.
            if (dbNames.Count == 0)
                dbNames.Add("");

            /* Donot break out of the below for loops for single user based on other user's preferences.
             * Always gets all the user mapped folders. Issue visible in WCS project where the distinct sharedwith users are listed.
             * That's why these for loops need to always gets all the filing folders.
             */
            Outlook.OlExchangeConnectionMode connectionMode = OutlookApplication.Instance.GetNamespace("MAPI").Session.ExchangeConnectionMode;
            // The connection mode decides whether user ids come from the live stores or from the
            // cached preference string.
            HashSet<String> userIds = GetUserNamesFromStores(Stores, clt, connectionMode);

            for (int j = 0; j < userIds.Count; j++)
            {
                foreach (var dbName in dbNames)
                {

                    Log.Info("Database: " + dbName);
                    // ElementAt walks the HashSet from the start on each call, so users are
                    // visited in the set's enumeration order.
                    daldaTia.IWInterfaces.IWFilingFolder[] folders = GlobalFunctions.GetFilingFolders(clt, dbName, userIds.ElementAt(j));

                    // Disabling multiple links to the same folder - v9.8 HF 32.1 / v10.2
                    folders = GlobalFunctions.DisableMultipleLinks(clt, dbName, folders);

                    // This condition to must be unwrapped. If it rather come at first condition, then the values in Set of database AND userId's may be less than expected
                    if (folders != null && folders.Length > 0)
                    {
                        var objects = new WObjects(folders);
                        if (wsObjects != null)
                        {
                            wsObjects.AppendWObjects(objects);
                        }
                        else
                        {
                            wsObjects = objects;
                        }
                    }
                    Log.Info("AllObjects Count: " + wsObjects?.Count);
                }
            }

            return wsObjects;
        }
         
        /// <summary>
        /// Joins the names with ';' and no trailing separator, e.g. u1, u2 and an empty name give
        /// u1;u2; and an empty set gives an empty string. Splitting that on ';' restores the same
        /// entries, including the empty one.
        /// </summary>
        private static string SerializeNames(HashSet<String> hs)
        {
            var sb = new StringBuilder();
            string separator = "";
            foreach (String o in hs)
            {
                sb.Append(separator).Append(o);
                separator = ";";
            }
            return sb.ToString();
        }

        /// <summary>
        /// Builds the set of server user ids whose filing folders should be read. In cached or
        /// online Exchange modes each store is asked for its user: a private store yields the login
        /// user, an Exchange store the user for its entry id, other types nothing; failures on one
        /// store are ignored. The set is then adjusted for the login user and cached in
        /// preferences; in any other mode the cached string is split back into a set.
        /// </summary>
        public static HashSet<String> GetUserNamesFromStores(IMAPICollection<MAPIExStore> stores, IiClientV2 clt, object objConnectionMode)
        {
            Log.TraceEnter();

            Outlook.OlExchangeConnectionMode connectionMode = ((Outlook.OlExchangeConnectionMode)objConnectionMode);

            HashSet<String> userIds = new HashSet<String>();
            bool bHasExchangeAccount = false;

            Log.Info("ExchangeConnectionMode is: " + connectionMode.ToString());

            if (connectionMode == Outlook.OlExchangeConnectionMode.olCachedConnectedFull ||
                connectionMode == Outlook.OlExchangeConnectionMode.olOnline ||
                connectionMode == Outlook.OlExchangeConnectionMode.olCachedConnectedDrizzle)

            {
                //Check which user's is currently logged in.

                int j = 0;
                foreach (MAPIExStore store in stores)
                {
                    try
                    {
                        Log.Debug($"Getting store #{j}...");
                        Stopwatch sw = new Stopwatch();

                        sw.Start();                        
                        if (store == null)
                        {
                            sw.Stop();
                            Log.Debug($"Store #{j} is null");
                            continue;
                        }

                        sw.Stop();
                        Log.Debug($"Store #{j}: {store.EntryId}. Time taken: {sw.ElapsedMilliseconds} ms");

                        string sUserName;

                        switch (store.StoreType)
                        {
                            case MXStoreTypes.MXStoreTypePrivate:
                                {
                                    Log.Debug("Getting primary WorkSite user for StoreID " + store.EntryId + "...");
                                    sw.Restart();
                                    // Always use the method that doesn't need EntryId
                                    sUserName = WorkUser.GetLoginWorkSiteUser(clt);
                                    sw.Stop();
                                    Log.Debug($"Finished getting primary WorkSite user for StoreID {store.EntryId}. Time taken: {sw.ElapsedMilliseconds} ms");
                                    break;
                                }
                            case MXStoreTypes.MXStoreTypeExchange:
                                {
                                    bHasExchangeAccount = true;
                                    Log.Debug("Getting WorkSite user for StoreID " + store.EntryId + "...");
                                    sw.Restart();
                                    sUserName = WorkUser.GetWorkSiteUser(store.EntryId, clt);
                                    sw.Stop();
                                    Log.Debug($"Finished getting WorkSite user for StoreID {store.EntryId}. Time taken: {sw.ElapsedMilliseconds} ms");
                                    break;
                                }
                            default:
                                sUserName = "";
                                break;
                        }

                        if (!string.IsNullOrEmpty(sUserName))
                        {
                            userIds.Add(sUserName);
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // Detaching in finally runs for every non-null store, whether the lookup
                        // succeeded, threw or was skipped, and j advances even on continue, so
                        // store numbers in the log stay in step.
                        if (store != null)
                        {
                            store.Detach();
                        }
                        j++;
                    }
                }

                // If current store is exchange account, add null user for remove the user link withoout user id is null
                // Some user don't have have exchange account mailbox in hybrid mode, but work need to get linked folder without mailbox owner.
                // Hence the special handling is required
                var loginUser = clt?.LoginUser?.user_id ?? clt?.LoginUser?.id;

                // Example: one Exchange store mapped to u1 with login user u1 gives u1, then u1
                // plus an empty id, then only the empty id. Without an Exchange store the login
                // user is added instead, even when it is an empty string.
                if (bHasExchangeAccount)
                {
                    userIds.Add("");
                    // if current login user is part of exsiting email, e.g. login by adapter, remove it to avoid create "user without user_id" folder
                    if(!string.IsNullOrEmpty(loginUser) && userIds.Contains(loginUser))
                        userIds.Remove(loginUser);
                }
                // if current account type is cloud, or neutral, and login user not hadve exchange mailbox, add user id which has rss feed on cloud account
                else if (loginUser != null)
                {
                    userIds.Add(loginUser);
                }
                // store last retrieved users in prefs to serve as a cache when offline.
                if (userIds.Count () > 0)
                    Preferences.LinkedFolders.UserIDsForSynching = SerializeNames(userIds);
            }
            else
            {
                // Online passes cache only a non-empty set, so a pass that found nobody keeps the
                // previous cache. Offline the cached string is split; an empty cached string
                // yields a set holding one empty id.
                userIds = new HashSet<String>(Preferences.LinkedFolders.UserIDsForSynching.Split(';'));
            }

            Log.TraceExit();
            return userIds;
        }

        /// <summary>
        /// Handles a folder-added event by running LinkFilingFolder only when
        /// ShouldCallLinkFileFolder allows it.
        /// </summary>
        public static void DoAfolderAddEvent(object objMapiFolder)
        {
            var outlookFolder = objMapiFolder as Outlook.MAPIFolder;
            if (ShouldCallLinkFileFolder(outlookFolder))
                LinkFilingFolder(outlookFolder);
        }

        /// <summary>
        /// Decides whether a newly added folder should get the link prompt. The checks run in order
        /// and the first failing one returns false: server reachable, server-side filing or mapped
        /// folders enabled, folder not already linked, parent not Deleted Items. After those, true
        /// needs a recent explorer activation or new-inline-folder command.
        /// </summary>
        internal static bool ShouldCallLinkFileFolder(object objMapiFolder)
        {
            var outlookFolder = objMapiFolder as Outlook.MAPIFolder;

            if (!ConnectionMgr.IsCurrentServerReachable())
                return false;
            if (!ServerSettings.IsServerSideFilingEnabled() && !ConfigFileReader.EnableMappedFolder)
                return false;
            if (OutlookExtensionMethods.IsLinkedFolder(outlookFolder as Outlook.Folder))
                return false;
            Outlook.MAPIFolder parent = outlookFolder.Parent;
            if (parent != null)
            {
                if (m_strDeletedItemsFolderName == null)
                {
                    Outlook.NameSpace np = OutlookApplication.Instance.Session;
                    Outlook.OlDefaultFolders deletedFolderName = Outlook.OlDefaultFolders.olFolderDeletedItems;
                    Outlook.MAPIFolder deletedfolder = np.GetDefaultFolder(deletedFolderName);
                    if ( deletedfolder != null)
                        m_strDeletedItemsFolderName = deletedfolder.Name;
                }
                // The parent is matched by display name only, so any parent named like the default
                // Deleted Items folder counts.
                if (parent.Name == m_strDeletedItemsFolderName)
                {
                    // if the parent folder is deletedItems, this may be when user is move a folder 
                    // to being a subfolder of a worksite mapped folder. In that case
                    return false;
                }
            }
            // Check for ExplorerActivate before showing up the LinkedFilingFolder dialog
            if ((System.DateTime.Now.Ticks - GlobalFunctions.s_lastExplorerActivateTick) / TimeSpan.TicksPerMillisecond < Preferences.Timeouts.ExplorerActivateTimeout)
            {
                // Ticks are 100 ns, so dividing by TicksPerMillisecond (10000) gives milliseconds:
                // 15,000,000 ticks since activation is 1500 ms, which passes a 2000 ms timeout.
                Log.Info("ShouldCallLinkFileFolder (1): returning true for [" + outlookFolder.Name + "]");
                return true;
            }

            // Check if user just hit New InlineFolder command in which case returning true
            if ((System.DateTime.Now.Ticks - s_lastExplorerNewInlineFolderCommandTick) / TimeSpan.TicksPerMillisecond < Preferences.Timeouts.NewInlineFolderTimeout)
            {
                Log.Info("ShouldCallLinkFileFolder (2): returning true for [" + outlookFolder.Name + "]");
                return true;
            }
            // A folder added outside both time windows gets no prompt.
            Log.Info("ShouldCallLinkFileFolder (3): returning false for [" + outlookFolder.Name + "]");

            return false;
        }

        /// <summary>
        /// Creates a server filing-folder record that links one Outlook folder to a given server
        /// folder, then, when bRecursive is set and insertion succeeds, pairs each unlinked Outlook
        /// child with a server child of the same Name or Description, creating a server subfolder
        /// when none matches, and recurses. The REST client comes from the server folder id; a
        /// missing client or mailbox owner ends the call without a message.
        /// </summary>
        private static void MapOutlookFolderToWorkSiteFolder(IfiwEMMFilingFolderForm dlg, object objMAPIFolder, IWFolder wsFolder, bool bRecursive = true)
        {
            Log.TraceEnter("Map to folder with ID = '" + wsFolder.ID + "'");
            Outlook.MAPIFolder outlookFolder = objMAPIFolder as Outlook.MAPIFolder;
            IiClientV2 clt = ConnectionMgr.GetRestClientByObjectID(wsFolder.ID);
            
            if (clt == null)
            {
                Log.TraceExit("Failed to get REST client by folder ID");
                return;
            }

            IWFilingFolder newfilingFolder = new WFilingFolder();

            // Mailbox owner and public-folder entry id are only worked out for folders with a
            // store id; otherwise the plain EntryID is used and no owner is set.
            if (!String.IsNullOrEmpty(outlookFolder.StoreID))
            {
                string mailboxOwner = WorkUser.GetWorkSiteUser(outlookFolder.StoreID, clt);
                if (String.IsNullOrEmpty(mailboxOwner))
                {
                    mailboxOwner = WorkUser.GetLoginWorkSiteUser(clt);
                    if (String.IsNullOrEmpty(mailboxOwner))
                    {
                        Log.TraceExit("Failed to get WorkSite User for " + outlookFolder.StoreID + " using Login WorkSite User " + mailboxOwner);
                        return;
                    }
                }
                newfilingFolder.mailbox_owner = mailboxOwner;

                // Repost folder entryid in the case of offline profile, so retrieve folder entryid from Public Folder
                MAPIExFolder public_folder = (MAPIExFolder)MAPILoader.New_MAPIExFolder();
                object objMAPIOBJECT = outlookFolder.MAPIOBJECT;
                if (objMAPIOBJECT != null)
                {
                    public_folder.MAPIOBJECT = objMAPIOBJECT;
                    try
                    {
                        // The public folder entry id is preferred; if reading it throws, the plain
                        // EntryID is used. When the MAPI object is null, folder_entryid is not
                        // assigned here.
                        newfilingFolder.folder_entryid = public_folder.PublicFolderEntryId;
                    }
                    catch
                    {
                        Log.Warn("Failed to get public folder entry id");
                        newfilingFolder.folder_entryid = outlookFolder.EntryID;
                    }
                }
            }
            else
            {
                newfilingFolder.folder_entryid = outlookFolder.EntryID;
            }

            newfilingFolder.store_entryid = outlookFolder.StoreID;

            // Set the other properties that we need: "email-searchkey" and "profile-shareaccess" (if needed)
            // PR_OPERATOR
            // Set email-searchkey
            object objEmailSearchkey = outlookFolder.PropertyAccessor.GetProperty(Constants.sMapiPropertySearchKey);
            string strEmailSearchkey = null;
            if (objEmailSearchkey != null)
            {
                strEmailSearchkey = MAPIFunctions.MapiBinaryPropValToString(objEmailSearchkey);
            }
            if (strEmailSearchkey != null && strEmailSearchkey.Length > 0)
                newfilingFolder.other_properties.AddItem("email-searchkey=" + strEmailSearchkey);

            // Set PR_OPERATOR, the "\" is there in the folder creator. We need to remove it
            var strUserName = System.Text.RegularExpressions.Regex.Replace(clt.UserID, @".*\\(.*)", @"$1", System.Text.RegularExpressions.RegexOptions.None, TimeSpan.FromSeconds(1));
            newfilingFolder.other_properties.AddItem("PR_OPERATOR=" + strUserName);

            // Set the entry id, folder id and database.
            string[] strSplitArr = wsFolder.ID.Split('!');
            // As in CreateFilingFolder, db1!123 yields folder id 123. The database is not written
            // to the record; it is passed to InsertFilingFolder separately.
            newfilingFolder.folder_id = strSplitArr[1];
            newfilingFolder.folder_name = wsFolder.Name;

            // filing options
            if (dlg.FileMessagesAsPrivate)
            {
                newfilingFolder.other_properties.AddItem("profile-shareaccess=private");
            }

            if (dlg.LeaveMessagesInOutlookAfterFiling)
                newfilingFolder.filing_option = (uint)iwlEnums.ILK_FILING_OPTIONS.ILK_LEAVE;
            else
                newfilingFolder.filing_option = (uint)iwlEnums.ILK_FILING_OPTIONS.ILK_MOVE;

            string strError = "";
            string previous_linked_foldId = string.Empty;

            // The old link of this Outlook folder is removed before the insert and its id is
            // qualified with the target database, e.g. 456 becomes db1!456.
            RemoveFilingFolder(clt, outlookFolder, ref previous_linked_foldId);

            if (previous_linked_foldId.Length > 0)
            {
                previous_linked_foldId = wsFolder.Database + "!" + previous_linked_foldId;
            }

            clt.InsertFilingFolder(wsFolder.Database, ref newfilingFolder, ref strError);

            // Local link records are updated only for an HTTP 200 reply.
            if (clt.LastHttpStatusCode == (int)System.Net.HttpStatusCode.OK)
            {
                // update linked folder information in database
                LinkedFolders.UpdateCreatedLinkedFolder( outlookFolder, newfilingFolder, previous_linked_foldId);
            }

            if (clt.LastHttpStatusCode == (int)System.Net.HttpStatusCode.OK & bRecursive)
            {
                // Reached only when recursion was requested and the insert succeeded; if
                // CreateLinkedFolder found too many descendants, the warning is shown here and no
                // child is mapped, leaving just this folder linked.
                if (!_mapSubfoldersAllowed)
                {
                    ShowWarning(outlookFolder.Name,MAX_MAPPED_SUBFOLDERS);
                    Log.TraceExit("Map subfolders is not allowed");
                    return;
                }
                Outlook.Folders folders = outlookFolder.Folders;
                for (int i = 1; i <= folders.Count; i++)
                {
                    Outlook.MAPIFolder childOLFolder = folders[i];

                    // Children that are already linked are left as they are and not descended
                    // into.
                    if (!OutlookExtensionMethods.IsLinkedFolder(childOLFolder as Outlook.Folder))
                    {
                        string nextStart = string.Empty;
                        bool bFound = false;
                        WFolder childWSFolder = null;

                        // The server children are fetched again for each Outlook child and reduced
                        // to folders before matching.
                        clt.GetFolderChildren(new WObject(wsFolder.Database, wsFolder.ID), 0, out IWObjects wsObjects, ref nextStart);
                        if (wsObjects != null)
                        {
                            wsObjects = wsObjects.Filter(WSTypes.WS_FOLDER);
                            if (wsObjects != null)
                            {
                                foreach (var wsObject in wsObjects)
                                {
                                    childWSFolder = (WFolder)wsObject;

                                    // A match on Name is tried over all server folders first; only
                                    // if none matches is Description compared.
                                    if (childWSFolder.Name == childOLFolder.Name)
                                    {
                                        bFound = true;
                                        break;
                                    }
                                }
                                if (!bFound)
                                {
                                    foreach (var wsObject in wsObjects)
                                    {
                                        childWSFolder = (WFolder)wsObject;

                                        if (childWSFolder.Description == childOLFolder.Name)
                                        {
                                            bFound = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                     
                        if (bFound)
                        {
                            MapOutlookFolderToWorkSiteFolder(dlg, childOLFolder, childWSFolder, bRecursive);
                        }
                        else
                        {
                            // New server folders take the parent's owner, inherited security and
                            // the Outlook name as both Name and Description, so a later pass can
                            // match them by either field.
                            WFolderProfile profile = new WFolderProfile()
                            {
                                Owner = wsFolder.Owner,
                                DefaultSecurity = "inherit",
                                Name = childOLFolder.Name,
                                Description = childOLFolder.Name,
                                EditDate = DateTime.Now
                            };

                            string strFolderId = string.Empty;
                            clt.CreateSubFolder(new WObject(wsFolder.Database, wsFolder.ID), profile, ref strFolderId, ref nextStart);

                            // A null or empty new id leaves that child unmapped and the loop
                            // continues with the next child.
                            if (strFolderId != null && strFolderId != string.Empty)
                            {
                                nextStart = string.Empty;
                                clt.GetDmsFolder(new WObject(wsFolder.Database, strFolderId), "EMM.037", out IWFolder out_folder, ref nextStart);
                                if (out_folder != null)
                                    MapOutlookFolderToWorkSiteFolder(dlg, childOLFolder, out_folder, bRecursive);
                            }
                        }
                    }
                }
            }

            Log.TraceExit();
            return;
        }

        /// <summary>
        /// Deletes the server record of any link the Outlook folder already has and reports its
        /// folder id through the ref parameter. Every exception is swallowed and the server's reply
        /// is not checked, so callers only learn whether a previous link was found.
        /// </summary>
        private static void RemoveFilingFolder(IiClientV2 clt, object objMAPIFolder, ref string previous_linked_foldId)
        {
            
            try
            {
                Outlook.MAPIFolder mapiFolder = objMAPIFolder as Outlook.MAPIFolder;

                string strError = string.Empty;

                IWFilingFolder prevLF = null;

                // clean up the filing folder if any on the client and server 
                prevLF = GlobalFunctions.GetFilingFolder(mapiFolder);

                if (prevLF != null)
                {
                    strError = string.Empty;

                    previous_linked_foldId = prevLF.folder_id;

                    clt.DeleteFilingFolder(prevLF.Database, prevLF.sid, ref strError);
                }
            }
            catch { }
        }

        /// <summary>
        /// Counts descendant folders depth first into the shared ref total and returns true as soon
        /// as the total exceeds maximum. The caller's counter keeps growing across siblings and
        /// levels, so the limit applies to the whole tree, not to one level.
        /// </summary>
        public bool IsSubFoldersExceedMax(object oObjMapiFolder, int maximum, ref int incrementalSubfoldersCount)
        {
            Outlook.MAPIFolder oOutlookFolder = (oObjMapiFolder as Outlook.MAPIFolder);
            Outlook.Folders folders = oOutlookFolder.Folders;

            int subfoldersCountInCurrentFolder = folders.Count;

            // Add all counted elements from folders in the same level of recursion
            incrementalSubfoldersCount += subfoldersCountInCurrentFolder;
            if (incrementalSubfoldersCount > maximum)
            {
                // Never go for recursion if maximum is already hit
                return true;
            }

            // A folder without children adds nothing further, and the check above already showed
            // the total is within the limit.
            if (subfoldersCountInCurrentFolder == 0)
            {
                return incrementalSubfoldersCount > maximum;
            }

            for (int i = 1; i <= folders.Count; i++)
            {
                Outlook.MAPIFolder childOLFolder = folders[i];

                // The recursive result is ignored; the updated ref total is checked instead, and
                // each child COM object is released right after it is counted.
                IsSubFoldersExceedMax(childOLFolder, maximum, ref incrementalSubfoldersCount);
                ComUtil.ComRelease(childOLFolder);
                if (incrementalSubfoldersCount > maximum)
                {
                    // Never search further if maximum is already hit
                    return true;
                }
            }
           
            return incrementalSubfoldersCount > maximum;
        }

        private static void ShowWarning(string folder, int maximum)
        {
            // The four format arguments fill the resource string's placeholders in the order
            // maximum, folder, folder, maximum.
            var strMessage = String.Format(LocalizableResources.MAP_SUBFOLDERS_WARNING, maximum, folder, folder, maximum);

            using (new EnableThemingInScope(true))
            {
                iwMessageBox.Show(strMessage,
                    LocalizableResources._DALDATIA_NORMAL,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Sends the dirty-folder notification and reports true on every call; the outcome of the
        /// notification is not returned.
        /// </summary>
        public bool SyncALinkedFolder(object objMAPIFolder)
        {
            // mark the folder as dirty.
            OutlookFolderSubscriptions.SendDirtyFolderNotification(objMAPIFolder);
            return true;
        }

        /// <summary>
        /// Returns whatever WcsNotify.Send reports for the given filing folder.
        /// </summary>
        public bool NotifyDirtyFolderRequest(IWFilingFolder wFilingFolder)
        {
            return WcsNotify.Send(wFilingFolder);
        }

        /// <summary>
        /// Identifies this implementation to callers of ILinkFolderConnector as the ClouddaldaTia
        /// connector.
        /// </summary>
        public LinkFolderConnectorEnum GetLinkFolderConnector()
        {
            return LinkFolderConnectorEnum.ClouddaldaTia;
        }

        /// <summary>
        /// Notifications go out in list order; an exception stops the remaining folders and is
        /// logged once for the whole batch.
        /// </summary>
        public void RetryFiling(List<object> listFolders)
        {
            try
            {
                // Send notification for all the Linked Folders
                foreach (object o in listFolders)
                {
                    OutlookFolderSubscriptions.SendDirtyFolderNotification(o);
                }
            }
            catch (Exception ex)
            {
                Log.PublishException(ExceptionType.SyncRelated, ex, "LinkedFoldersForCiM.RetryFiling");
            }
        }

        /// <summary>
        /// Returns false on every call, so callers see no link in progress for any folder.
        /// </summary>
        public bool CheckLinkedFolderInProcess(object objMAPIFolder)
        {
            // For CiM, this check is only valid for using File Folder
            return false;
        }

    }
}
