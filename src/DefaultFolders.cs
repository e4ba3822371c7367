/*
 * Decides whether an Outlook folder is one of its store's default folders by comparing the
 * folder's EntryID against a cached list of that store's default-folder EntryIDs. IsSpecialFolder
 * finds the folder's store and calls IndexStore the first time that StoreID is seen. It then
 * checks the folder's EntryID against the cached list. The cache is a static dictionary shared by
 * all calls, and entries are never refreshed or removed.
 */
using System.Collections.Generic;
using MSOutlook = Microsoft.Office.Interop.Outlook;
using teldeRa;
using System.Linq;
using System;

namespace teldeRa
{
    // This class is used to detect whether the folder in which the 
    // email is when it's opened is a special folder like 
    // Inbox, Sent Mail, Draft, Deleted Items etc
    public static class DefaultFolders
    {
        // List of default folders we need to check
        static readonly MSOutlook.OlDefaultFolders[] defaultFolders = new MSOutlook.OlDefaultFolders[]
            {    MSOutlook.OlDefaultFolders.olFolderDeletedItems, 
                 MSOutlook.OlDefaultFolders.olFolderInbox, 
                 MSOutlook.OlDefaultFolders.olFolderDrafts,
                 MSOutlook.OlDefaultFolders.olFolderJournal,
                 MSOutlook.OlDefaultFolders.olFolderJunk,
                 MSOutlook.OlDefaultFolders.olFolderOutbox,
                 MSOutlook.OlDefaultFolders.olFolderCalendar,
                 MSOutlook.OlDefaultFolders.olFolderSentMail,
                 MSOutlook.OlDefaultFolders.olFolderConflicts, 
                 MSOutlook.OlDefaultFolders.olFolderContacts, 
                 MSOutlook.OlDefaultFolders.olFolderLocalFailures, 
                 MSOutlook.OlDefaultFolders.olFolderNotes, 
                 MSOutlook.OlDefaultFolders.olFolderServerFailures, 
                 MSOutlook.OlDefaultFolders.olFolderSyncIssues,
                 MSOutlook.OlDefaultFolders.olFolderTasks,
                 MSOutlook.OlDefaultFolders.olFolderRssFeeds,
                 MSOutlook.OlDefaultFolders.olFolderToDo,
                 MSOutlook.OlDefaultFolders.olFolderManagedEmail, 
                 MSOutlook.OlDefaultFolders.olFolderSuggestedContacts,
            };

        /// <summary>
        /// Maps StoreID to the EntryIDs of that store's default folders, filled lazily by
        /// IndexStore.
        /// </summary>
        private static Dictionary<string, List<string>> dictFolders = new Dictionary<string, List<string>>();

        public static bool IsSpecialFolder(MSOutlook.MAPIFolder oFolder)
        {
            // Any COM failure here, such as reading Store or EntryID, makes the method return
            // false instead of throwing.
            try
            {
                MSOutlook.Store oStore = oFolder.Store;
                if (oStore != null)
                {
                    string storeID = oStore.StoreID;
                    if (!dictFolders.ContainsKey(storeID))
                    {
                        IndexStore(oStore);
                    }
                    // IndexStore always stores a list, so an unindexable store gives an empty list
                    // and the result is false; the EntryID match is an exact string comparison.
                    return dictFolders[storeID]?.Contains(oFolder.EntryID) ?? false;
                }
            }
            catch { }
            return false;
        }

        private static void IndexStore(MSOutlook.Store oStore)
        {
            List<string> lstFolderIDs = new List<string>();

            foreach (var defFolder in defaultFolders)
            {
                // Each folder type has its own try, so a store lacking one default folder still
                // records the others.
                try
                {
                    MSOutlook.MAPIFolder oDefFolder = oStore.GetDefaultFolder(defFolder);
                    if (oDefFolder != null)
                    {
                        string entryId = oDefFolder.EntryID;
                        lstFolderIDs.Add(entryId);
                    }
                }
                catch { }
            }

            // Add throws on a duplicate StoreID, which the ContainsKey check in IsSpecialFolder
            // avoids.
            dictFolders.Add(oStore.StoreID, lstFolderIDs);
        }
    }
}
