/*
 * Refreshes a locally stored list of linked filing folders on a background task.
 * GetAllLinkedFoldersAsync runs GetAllLinkedFolders through Task.Factory.StartNew. That method
 * fetches the folders from the current server's REST service into the shared static
 * s_oAllFilingFolders. It then copies each folder that has a database name into
 * Globals.SuggestionDB, first clearing that database's old link entries once per run, and finally
 * posts an icon-update message. Errors are logged or swallowed inside the task.
 */
using pelveVioEMMCommon;
using daldaTia.iwObjects;
using daldaTia.IWInterfaces;
using daldaTia.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace teldeRa
{
    public static class CLinkedFoldersAync
    {
        /// <summary>
        /// The returned task can be awaited or ignored; because GetAllLinkedFolders catches its own
        /// exceptions, the task does not end faulted from them.
        /// </summary>
        public static Task GetAllLinkedFoldersAsync(bool bRemote = true)
        {
            return Task.Factory.StartNew(() => {
                GetAllLinkedFolders(bRemote);
            });
        }

        /// <summary>
        ///  Gets the folders which are linked for copy/move etc
        /// </summary>
        public static IWObjects s_oAllFilingFolders { get; set; }
        private static void GetAllLinkedFolders(bool bRemote = true)
        {
            Log.Debug("CLinkedFoldersAync GetAllLinkedFolders : New Task");
            // Null when there is no current server; then nothing is cleared, stored or posted.
            var iClient = ConnectionMgr.CurrentServer?.RestService;
            try
            {
                iwovEFSWrapper m_oEFS = Globals.SuggestionDB;

                if (iClient != null)
                {
                    try
                    {
                        // The previous collection is cleared before the property is replaced by
                        // the fresh result.
                        s_oAllFilingFolders?.Clear();
                        s_oAllFilingFolders = GlobalFunctions.GetAllFilingFolders(iClient, bRemote);
                        string sDatabase = string.Empty;
                        List<string> databaseList = new List<string>();
                        if (s_oAllFilingFolders != null && s_oAllFilingFolders.Count > 0)
                        {
                            foreach (IWFilingFolder item in s_oAllFilingFolders)
                            {
                                sDatabase = item.Database;
                                if (!string.IsNullOrEmpty(sDatabase))
                                {
                                    // databaseList makes the delete happen once per database per
                                    // run and before that database's first insert; with three
                                    // folders in database A, A is deleted once and then gets three
                                    // inserts, whereas deleting on every folder would erase the
                                    // ones just inserted.
                                    if (!databaseList.Contains(sDatabase))
                                    {
                                        //File might have left over entries
                                        //Removes all entries of the same database for safety
                                        m_oEFS.DeleteLinkFolders(sDatabase, string.Empty, string.Empty);
                                        databaseList.Add(sDatabase);
                                    }
                                   
                                    m_oEFS.InsertLinkFolder(item.folder_entryid, item.store_entryid, item.folder_name, item.folder_id, item.Database, item.sid);
                                }
                            }
                        }
                        // Posted whenever the fetch and inserts finish without throwing, even if
                        // no folders came back.
                        NotifyWindow.Instance?.PostUserMessage(NotifyWindow.UserMessages.DoUpdateIcons);
                    }
                    catch (System.Exception ex )
                    {
                        // If the fetch throws, the property keeps the already cleared old
                        // collection; if an insert throws, the remaining folders are skipped and
                        // no icon update is posted.
                        WProdCloudLog.PublishException(ExceptionType.CriticalError, ex, "CLinkedFoldersAync-GetAllLinkedFolders");
                    }
                }
            }
            catch { }
            Log.Debug("CLinkedFoldersAync GetAllLinkedFolders : Task completed");
        }
    }
}
