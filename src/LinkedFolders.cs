/*
 * Links an Outlook folder to a server filing folder and keeps the Outlook side in step. LinkFolder
 * shows the filing-folder dialog. Before the form is handed to LinkFolderConnector, it decides,
 * through the shared _mapSubfoldersAllowed flag, whether subfolders may be mapped. DialogSucceded
 * and MapOutlookFolderToWorkSiteFolder each build a filing-folder record from the Outlook folder
 * and the dialog choices, delete any record already linked to that folder, insert the new one, and
 * update local state only when the server answers HTTP OK. Mapping then recurses into Outlook
 * subfolders, pairing each with a server child or creating one. The hidden associated message
 * keeps a comma-separated list of "database!folderid" filing locations.
 */
using Microsoft.Office.Interop.Outlook;
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Excep = daldaTia.Utilities;
using teldeRa.Properties;
using Log = daldaTia.Utilities.Log;
using daldaTia.iwObjects;
using daldaTia.IWInterfaces;
using pelveVioEMMCommon;

namespace teldeRa
{
    internal static class LinkedFolders
    {
        /// <summary>
        /// Ceiling on the total number of descendant folders, at every depth, that
        /// IsSubFoldresExceedMax accepts before subfolder mapping is refused.
        /// </summary>
        private static readonly int MAX_MAPPED_SUBFOLDERS = 100;
        /// <summary>
        /// Static state shared between LinkFolder, which sets it, and
        /// MapOutlookFolderToWorkSiteFolder, which reads it at every level of recursion; a false
        /// value makes mapping stop after the current folder and show a warning.
        /// </summary>
        private static bool _mapSubfoldersAllowed = true;

        internal static void LinkFolder(Microsoft.Office.Interop.Outlook.MAPIFolder mapiFolder, WFolder destinationFolder)
        {
            IfiwEMMFilingFolderForm eMMFilingFolderForm = EMMFilingFolderDialog.CreateInstance();
            eMMFilingFolderForm.MAPIFolder = mapiFolder;
            eMMFilingFolderForm.Folder = destinationFolder;
            // Reset before each dialog so a refusal from an earlier link does not carry over to
            // this one.
            _mapSubfoldersAllowed = true;
            if (eMMFilingFolderForm.ShowForm() == DialogResult.OK)
            {
                // Running total passed by ref through the whole recursive count, so sibling
                // branches add to the same number.
                int incrementalSubfoldersCount = 0;
                // The && short-circuits: when the user did not ask to map all subfolders, the tree
                // is not counted and the flag is simply false. For example, three children holding
                // 40 subfolders each give 3, then 43, 83 and 123, which passes 100, so the flag
                // becomes false.
                _mapSubfoldersAllowed = eMMFilingFolderForm.MapAllSubfolders && !IsSubFoldresExceedMax(mapiFolder, MAX_MAPPED_SUBFOLDERS, ref incrementalSubfoldersCount);
                LinkFolderConnector.Instance.CreateLinkedFolder(eMMFilingFolderForm, mapiFolder);
            }
        }

        private static void DialogSucceded(IfiwEMMFilingFolderForm dlg, Microsoft.Office.Interop.Outlook.MAPIFolder mapiFolder)
        {
            try
            {
                // A new link maps the selected folder, recursing only if MapAllSubfolders was
                // chosen; with no selected folder nothing happens.
                if (!dlg.EditMode)
                {
                    if (dlg.Folder != null)
                        MapOutlookFolderToWorkSiteFolder(dlg, mapiFolder, dlg.Folder, dlg.MapAllSubfolders);
                }
                else
                {
                    CLinkFolder folder = null;
                    IWFilingFolder fldrToLink = null;
                    IWFilingFolder newFolder = new WFilingFolder();

                    IiClientV2 clientToLink = null;
                    // The client is chosen by the selected folder's object ID, and the existing
                    // link record is only looked up when such a client exists.
                    if (dlg.Folder != null)
                        clientToLink = ConnectionMgr.GetRestClientByObjectID(dlg.Folder.ID);

                    if (clientToLink != null)
                        fldrToLink = GlobalFunctions.GetFilingFolder(mapiFolder);

                    string folder_entryid = GlobalFunctions.GetFolderEntryId(mapiFolder);
                    newFolder.folder_entryid = folder_entryid;
                    newFolder.store_entryid = mapiFolder.StoreID;
                    // Cleared so that the record carries only the properties added below.
                    newFolder.other_properties.Clear();

                    string searchkey = null;
                    // The binary search-key property is turned into a string, and it is added only
                    // when that string is non-empty.
                    object My_property = mapiFolder.PropertyAccessor.GetProperty(Constants.sMapiPropertySearchKey);
                    if (My_property != null)
                        searchkey = MAPIFunctions.MapiBinaryPropValToString(My_property);

                    if (searchkey != null && searchkey.Length > 0)
                        newFolder.other_properties.AddItem("email-searchkey=" + searchkey);
                    string user = Regex.Replace(clientToLink != null ? clientToLink.UserID:null, @".*\\(.*)", "$1", RegexOptions.None);
                    newFolder.other_properties.AddItem("PR_OPERATOR=" + user);
                    string[] split = null;
                    if (dlg.Folder != null)
                    {
                        // The object ID has the form "database!id"; the part after the first '!'
                        // is the folder number, and the database comes from the folder itself.
                        split = dlg.Folder.ID.Split('!');
                        newFolder.folder_id = split[1];
                        newFolder.Database = dlg.Folder.Database;
                        newFolder.folder_name = dlg.Folder.Name;
                    }
                    else if (fldrToLink != null)
                    {
                        // With no folder selected, the folder number and database are kept from
                        // the record currently linked to this Outlook folder.
                        newFolder.folder_id = fldrToLink.folder_id;
                        newFolder.Database = fldrToLink.Database;
                    }

                    if (dlg.FileMessagesAsPrivate)
                        newFolder.other_properties.AddItem("profile-shareaccess=private");

                    // filing_option is 1 when messages stay in Outlook after filing and 2
                    // otherwise.
                    if (dlg.LeaveMessagesInOutlookAfterFiling)
                        newFolder.filing_option = 1;
                    else
                        newFolder.filing_option = 2;

                    string errMsg = "";
                    // This client is found by the Outlook folder entry ID and is the one used to
                    // delete the old record, so it can differ from clientToLink, which performs
                    // the insert.
                    IiClientV2 clt = GlobalFunctions.GetServerUsingFolderID(newFolder.folder_entryid);
                    string user1 = WorkUser.GetWorkSiteUser(mapiFolder.StoreID, clientToLink);
                    // The store owner is tried first and the login user second. With neither,
                    // linking stops before the old record is removed or anything is inserted.
                    if (string.IsNullOrEmpty(user1))
                    {
                        user1 = WorkUser.GetLoginWorkSiteUser(clientToLink);
                        if (string.IsNullOrEmpty(user1))
                        {
                            Log.Info("LinkFolder.DialogSucceded:  Failed to get WorkSite User for " + mapiFolder.StoreID + " using Login WorkSite User " + user1);
                            iwMessageBox.Show(daldaTia.Common.Properties.LocalizableResources.LabelInvalidEmailAddressForLinkingFolder, daldaTia.Common.Properties.LocalizableResources.daldaTiaLabel, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            return;
                        }
                    }
                    newFolder.mailbox_owner = user1;

                    string previous_linked_foldId = string.Empty;
                    // The old link must be read before it is deleted so its ID can later be
                    // removed from the hidden message; it is prefixed with the new record's
                    // database to match the "database!id" form stored there.
                    RemoveFilingFolder(clt, mapiFolder, ref previous_linked_foldId);
                    if (previous_linked_foldId.Length > 0)
                    {
                        previous_linked_foldId = newFolder.Database + "!" + previous_linked_foldId;
                    }

                    if (clientToLink != null)
                        clientToLink.InsertFilingFolder(newFolder.Database, ref newFolder, ref errMsg);

                    // Success is judged only by the last HTTP status; on any other status neither
                    // the local database nor the hidden message changes.
                    if (clientToLink != null && clientToLink.LastHttpStatusCode == (int)System.Net.HttpStatusCode.OK)
                    {
                        folder = new CLinkFolder()
                        {
                            m_strFolderID = newFolder.folder_id,
                            m_iServerSid = newFolder.sid,
                            m_strDatabase = newFolder.Database,
                            m_strStoreEntryID = newFolder.store_entryid,
                            m_strFolderEntryID = newFolder.folder_entryid,
                            m_strFolderName = newFolder.folder_name
                        };
                        // The edit path updates the existing local row, whereas
                        // UpdateCreatedLinkedFolder inserts a new one and also renames, repaints
                        // and subscribes.
                        Globals.SuggestionDB.UpdateLinkFolder(folder.m_strFolderEntryID, folder.m_strStoreEntryID, folder.m_strFolderName, folder.m_strFolderID, folder.m_strDatabase, folder.m_iServerSid);
                        AddHiddenMessageToLinkedFolder(mapiFolder, newFolder, previous_linked_foldId);
                    }
                }
            }
            catch (System.Exception e)
            {
                // Any failure in the steps above ends here: it is published to the cloud log and
                // then shown to the user.
                WProdCloudLog.PublishException(daldaTia.Utilities.ExceptionType.ThrownInCode, e);
                using (new daldaTia.Utilities.EnableThemingInScope(true))
                {
                    iwErrorBox.Show(e, "LinkFolder-DialogSucceded");
                }
            }
        }

        /// <summary>
        /// Builds and inserts one filing record for mapiFolder against wsFolder, then, when
        /// bRecursive is set and the insert returned OK, walks the Outlook subfolders. It matches
        /// each to a server child by Name, then by Description, or creates the child, and recurses.
        /// It returns without any message when no client or no user can be found.
        /// </summary>
        private static void MapOutlookFolderToWorkSiteFolder(IfiwEMMFilingFolderForm dlg, Microsoft.Office.Interop.Outlook.MAPIFolder mapiFolder, IWFolder wsFolder, bool bRecursive = true)
        {
            IiClientV2 client = ConnectionMgr.GetRestClientByObjectID(wsFolder.ID);
            if (client == null)
                return;
            IWFilingFolder newFolder = new WFilingFolder();

            // With a store ID, the mailbox owner is resolved from the store owner first and the
            // login user second. The entry ID is then taken from the MAPI wrapper's public-folder
            // entry ID, with a fallback to EntryID if that throws. If MAPIOBJECT is null,
            // folder_entryid is not assigned here.
            if (!string.IsNullOrEmpty(mapiFolder.StoreID))
            {
                string user = WorkUser.GetWorkSiteUser(mapiFolder.StoreID, client);
                if (string.IsNullOrEmpty(user))
                {
                    user = WorkUser.GetLoginWorkSiteUser(client);
                    if (string.IsNullOrEmpty(user))
                    {
                        Log.Info("MapOutlookFolderToWorkSiteFolder:  Failed to get WorkSite User for " + mapiFolder.StoreID + " using Login WorkSite User " + user);
                        return;
                    }
                }
                newFolder.mailbox_owner = user;
                Interop.IMANMAPI.MAPIExFolder wmapi = (Interop.IMANMAPI.MAPIExFolder)MAPILoader.New_MAPIExFolder();
                object mapiexfolder = mapiFolder.MAPIOBJECT;
                if (mapiexfolder != null)
                {
                    wmapi.MAPIOBJECT = mapiexfolder;
                    try
                    {
                        newFolder.folder_entryid = wmapi.PublicFolderEntryId;
                    }
                    catch
                    {
                        Log.Info("MapOutlookFolderToWorkSiteFolder:  Failed to get public folder entry id");
                        newFolder.folder_entryid = mapiFolder.EntryID;
                    }
                }
            }
            else
                newFolder.folder_entryid = mapiFolder.EntryID;
            newFolder.store_entryid = mapiFolder.StoreID;
            string searchkey = null;
            object My_property = mapiFolder.PropertyAccessor.GetProperty(Constants.sMapiPropertySearchKey);
            if (My_property != null)
                searchkey = MAPIFunctions.MapiBinaryPropValToString(My_property);

            if (searchkey != null && searchkey.Length > 0)
                newFolder.other_properties.AddItem("email-searchkey=" + searchkey);
            string user1 = Regex.Replace(client.UserID, @".*\\(.*)", "$1", RegexOptions.None);
            newFolder.other_properties.AddItem("PR_OPERATOR=" + user1);

            string[] split = null;
            split = wsFolder.ID.Split('!');
            // This takes the part after the first '!' of an ID such as "db!123", so the folder
            // number here is "123".
            newFolder.folder_id = split[1];
            newFolder.folder_name = wsFolder.Name;

            if (dlg.FileMessagesAsPrivate)
                newFolder.other_properties.AddItem("profile-shareaccess=private");

            if (dlg.LeaveMessagesInOutlookAfterFiling)
                newFolder.filing_option = 1;
            else
                newFolder.filing_option = 2;

            string errMsg = "";
            string previous_linked_foldId = string.Empty;
            // Remove-before-insert keeps a single server record per Outlook folder and captures
            // the old ID for the hidden message.
            RemoveFilingFolder(client, mapiFolder, ref previous_linked_foldId);
            if (previous_linked_foldId.Length > 0)
            {
                previous_linked_foldId = wsFolder.Database + "!" + previous_linked_foldId;
            }
            client.InsertFilingFolder(wsFolder.Database, ref newFolder, ref errMsg);
            if (client.LastHttpStatusCode == (int)System.Net.HttpStatusCode.OK)
            {
                UpdateCreatedLinkedFolder(mapiFolder, newFolder, previous_linked_foldId);
            }
            // The non-short-circuit & evaluates both operands, with the same outcome as &&;
            // subfolders are visited only after this folder linked successfully.
            if (client.LastHttpStatusCode == (int)System.Net.HttpStatusCode.OK & bRecursive)
            {
                // Because the flag does not change during recursion, a refusal stops at the top
                // folder: it is linked, its children are not, and the warning appears once.
                if (!_mapSubfoldersAllowed)
                {
                    ShowWarning(mapiFolder.Name, MAX_MAPPED_SUBFOLDERS);
                    return;
                }
                Microsoft.Office.Interop.Outlook.Folders folders = mapiFolder.Folders;
                // Outlook collections are 1-based, so the loop runs from 1 through Count.
                for (int nSubFolders = 1; nSubFolders <= folders.Count; nSubFolders++)
                {
                    Microsoft.Office.Interop.Outlook.MAPIFolder childFolder = folders[nSubFolders];
                    // Children whose names already contain the trimmed link suffix, which
                    // UpdateFolderSuffix appends, are skipped as already linked.
                    if (childFolder.Name.Contains(ConfigFileReader.FolderSuffix.Trim()))
                        continue;
                    string iwErrMsg = "";
                    bool blFolderFound = false;
                    WFolder childWsFolder = null;
                    IWObjects cFolders;
                    // The server children are fetched again for every Outlook child and then
                    // filtered to folder objects only.
                    client.GetFolderChildren(new WObject(wsFolder.Database, wsFolder.ID), 0, out cFolders, ref iwErrMsg, false);
                    if (cFolders != null)
                    {
                        cFolders = cFolders.Filter(WSTypes.OT_FOLDER);
                        if (cFolders != null)
                        {
                            foreach (var iter in cFolders)
                            {
                                childWsFolder = (WFolder)((IWObject)iter);
                                if (childWsFolder.Name == childFolder.Name)
                                {
                                    blFolderFound = true;
                                    break;
                                }
                            }
                            // The second pass matches on Description, which the creation branch
                            // below sets to the Outlook name, so folders created here are found
                            // again on a later run.
                            if (!blFolderFound)
                            {
                                // search by custom
                                foreach (var iter in cFolders)
                                {
                                    childWsFolder = (WFolder)((IWObject)iter);
                                    if (childWsFolder.Description == childFolder.Name)
                                    {
                                        blFolderFound = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // childWsFolder is used only when a match set blFolderFound; otherwise it
                    // holds the last child iterated, which is ignored.
                    if (blFolderFound)
                        MapOutlookFolderToWorkSiteFolder(dlg, childFolder, childWsFolder, true);
                    else
                    {
                        // A new server subfolder takes the parent's owner, inherits security, and
                        // uses the Outlook name as both Name and Description.
                        WFolderProfile fp = new WFolderProfile()
                        {
                            Owner = wsFolder.Owner,
                            DefaultSecurity = "inherit",
                            Name = childFolder.Name,
                            Description = childFolder.Name,
                            EditDate = DateTime.Now
                        };
                        string subFolderId = string.Empty;
                        client.CreateSubFolder(new WObject(wsFolder.Database, wsFolder.ID), fp, ref subFolderId, ref iwErrMsg);
                        // When creation returns no ID, or the new folder cannot be fetched, that
                        // Outlook child is left unlinked and the loop goes on.
                        if (subFolderId != null && subFolderId != string.Empty)
                        {
                            iwErrMsg = "";
                            IWFolder newWsFolder;
                            client.GetFolder(new WObject(wsFolder.Database, subFolderId), out newWsFolder, ref iwErrMsg);
                            if (newWsFolder != null)
                            {
                                MapOutlookFolderToWorkSiteFolder(dlg, childFolder, newWsFolder, true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks a folder that the server now links: its name suffix, icon, local link record,
        /// new-mail watch and hidden link-info message.
        /// </summary>
        internal static void UpdateCreatedLinkedFolder(Microsoft.Office.Interop.Outlook.MAPIFolder mapiFolder, IWFilingFolder newFolder, string previous_linked_foldId)
        {
            UpdateFolderSuffix(mapiFolder);
            OutlookTreePaint.SetLinkedFolderIcon(mapiFolder, true);
            CLinkFolder folder = new CLinkFolder()
            {
                m_strFolderID = newFolder.folder_id,
                m_iServerSid = newFolder.sid,
                m_strDatabase = newFolder.Database,
                m_strStoreEntryID = newFolder.store_entryid,
                m_strFolderEntryID = newFolder.folder_entryid,
                m_strFolderName = newFolder.folder_name
            };
            // The in-memory list feeds OutlookTreePaint, while the local database keeps the link
            // across sessions.
            OutlookTreePaint.Folders.Add(folder);
            Globals.SuggestionDB.InsertLinkFolder(folder);
            
            OutlookFolderSubscriptions.Subscribe(mapiFolder, newFolder);

            AddHiddenMessageToLinkedFolder(mapiFolder, newFolder, previous_linked_foldId);
        }

        /// <summary>
        /// Any old-style suffix is replaced first, and the current suffix is appended only if it is
        /// missing, so repeated calls never double it.
        /// </summary>
        internal static void UpdateFolderSuffix(Microsoft.Office.Interop.Outlook.MAPIFolder mapiFolder)
        {
            Helper.ReplaceOldFolderSuffix(mapiFolder);
            if (!mapiFolder.Name.Contains(ConfigFileReader.FolderSuffix))
            {
                string name = mapiFolder.Name + ConfigFileReader.FolderSuffix;
                mapiFolder.Name = name;
            }
        }

        /// <summary>
        /// Keeps the hidden associated message of class "IPM.Note.imFolderLinkInfo", whose
        /// FilingLocations holds comma-separated "database!folderid" entries. The new location is
        /// added to it, or the message is created holding just that location.
        /// </summary>
        internal static void AddHiddenMessageToLinkedFolder(Microsoft.Office.Interop.Outlook.MAPIFolder mapiFolder, IWFilingFolder newFolder, string previous_linked_foldId)
        {
            Interop.IMANMAPI.MAPIExFolder wmapi = (Interop.IMANMAPI.MAPIExFolder)MAPILoader.New_MAPIExFolder();
            object mapiexfolder = mapiFolder.MAPIOBJECT;
            if (mapiexfolder != null)
            {
                wmapi.MAPIOBJECT = mapiexfolder;
                Interop.IMANMAPI.MAPIExMessage message = wmapi.FindAssociatedMessage("IPM.Note.imFolderLinkInfo", false);
                if (message != null)
                {
                    string locationsStr = (string)message.FilingLocations;
                    if (locationsStr.Length > 0 && previous_linked_foldId.Length > 0)
                    {
                        // The previous ID is used as a case-insensitive regular-expression
                        // pattern. For example, "db!1,db!2" with previous "db!1" becomes ",db!2",
                        // and after the append it reads ",db!2,db!3".
                        locationsStr = Regex.Replace(locationsStr, previous_linked_foldId, "", RegexOptions.IgnoreCase);
                    }
                    // A string of length 0 or 1, such as a lone leftover comma, is overwritten by
                    // the new location alone; for example, "db!1" with previous "db!1" becomes
                    // "db!3".
                    if (locationsStr.Length > 1)
                        message.FilingLocations = locationsStr + "," + newFolder.Database + "!" + newFolder.folder_id;
                    else
                        message.FilingLocations = newFolder.Database + "!" + newFolder.folder_id;
                    message.SaveChanges();
                }
                else if (wmapi != null)
                {
                    message = wmapi.CreateAssociatedMessage("IPM.Note.imFolderLinkInfo");
                    if (message != null)
                    {
                        message.Subject = "Linked Folders Info";
                        message.FilingLocations = newFolder.Database + "!" + newFolder.folder_id;
                        message.SaveChanges();
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the filing record currently linked to the Outlook folder, reports its folder_id
        /// through the ref parameter, and deletes the record on the server by its sid. All
        /// exceptions are swallowed so that linking continues; the ID can be reported even when the
        /// delete fails.
        /// </summary>
        private static void RemoveFilingFolder(IiClientV2 clt, Microsoft.Office.Interop.Outlook.MAPIFolder mapiFolder, ref string previous_linked_foldId)
        {
            try
            {
                string errMsg = string.Empty;
                IWFilingFolder fldr2Ret = null;
                fldr2Ret = GlobalFunctions.GetFilingFolder(mapiFolder);
                if (fldr2Ret != null)
                {
                    errMsg = string.Empty;
                    previous_linked_foldId = fldr2Ret.folder_id;
                    clt.DeleteFilingFolder(fldr2Ret.Database, fldr2Ret.sid, ref errMsg);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Counts the descendant folders depth-first into the ref total and returns true as soon as
        /// the total passes maximum. The recursive call's own result is ignored; the shared total
        /// is checked after each child instead. Each child COM object is released after it has been
        /// visited, and a leaf just reports whether the total so far is over the limit.
        /// </summary>
        private static bool IsSubFoldresExceedMax(Microsoft.Office.Interop.Outlook.MAPIFolder mapiFolder, int maximum, ref int incrementalSubfoldersCount)
        {
            Microsoft.Office.Interop.Outlook.Folders folders = mapiFolder.Folders;
            int count = folders.Count;
            incrementalSubfoldersCount += count;
            if (incrementalSubfoldersCount > maximum)
            {
                return true;
            }
            if (count == 0)
            {
                return incrementalSubfoldersCount > maximum;
            }
            for (int i = 1; i <= folders.Count; i++)
            {
                Microsoft.Office.Interop.Outlook.MAPIFolder childFolder = folders[i];
                IsSubFoldresExceedMax(childFolder, maximum, ref incrementalSubfoldersCount);
                Excep.ComUtil.ComRelease(childFolder);
                if (incrementalSubfoldersCount > maximum)
                {
                    return true;
                }
            }
            return incrementalSubfoldersCount > maximum;
        }

        private static void ShowWarning(string folder, int maximum)
        {
            // The localized format receives maximum, folder, folder and maximum, in that order, as
            // arguments 0 through 3.
            string warning = string.Format(daldaTia.Common.Properties.LocalizableResources.MAP_SUBFOLDERS_WARNING, maximum, folder, folder, maximum);
            using (new daldaTia.Utilities.EnableThemingInScope(true))
            {
                iwMessageBox.Show(warning, daldaTia.Common.Properties.LocalizableResources._DALDATIA_NORMAL, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}
