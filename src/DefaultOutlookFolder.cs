/*
 * Decides whether an Outlook folder counts as a default folder near the top of its store.
 * CheckFolder builds, once per store ID, the set of entry IDs of that store's default folders, and
 * caches it in static fields along with the MAPI namespace. IsDefaultFolder uses that set, then
 * inspects the folder's ancestors, and last treats a folder named "Rss feeds" as default.
 */
using System.Collections.Generic;

namespace teldeRa
{
    using daldaTia.Utilities;
    using pelveVioEMMCommon;

    public static class DefaultOutlookFolder
    {
        /// <summary>
        /// Maps a store ID to the entry IDs of that store's default folders; each set is filled
        /// once and never refreshed.
        /// </summary>
        static readonly Dictionary<string, HashSet<string>> defaultFolders = new Dictionary<string, HashSet<string>>();

        static Microsoft.Office.Interop.Outlook.NameSpace nameSpace = null;

        /// <summary>
        /// Returns true when the folder's entry ID is among its store's default folders. An empty
        /// StoreID gives false, and so does a store GetStoreFromID doesn't return, in which case
        /// nothing is cached and the next call tries again.
        /// </summary>
        static bool CheckFolder(object selectedFolderObject)
        {
            Log.TraceEnter();
            if (null == selectedFolderObject)
            {
                Log.TraceExit("false; the selected folder is null");
                return false;
            }

            var folder = selectedFolderObject as Microsoft.Office.Interop.Outlook.Folder;
            if (null == folder)
            {
                Log.TraceExit("false; the selected folder is not a folder");
                return false;
            }

            var storeID = folder.StoreID;
            HashSet<string> f = null;
            if (!string.IsNullOrEmpty(storeID) && !defaultFolders.TryGetValue(storeID, out f))
            {
                if (null == nameSpace)
                {
                    nameSpace = OutlookApplication.Instance?.GetNamespace("MAPI");
                    if (null == nameSpace)
                    {
                        Log.TraceExit("false; can not get the Outlook namespace");
                        return false;
                    }
                }

                var storeObject = nameSpace.GetStoreFromID(storeID);
                if (null != storeObject)
                {
                    f = new HashSet<string>();
                    defaultFolders[storeID] = f;
                    foreach (var defaultFolder in CDefaultFolders.DefaultFolders)
                    {
                        try
                        {
                            // A store may not support every default folder kind; such failures are
                            // logged and skipped so the remaining kinds are still collected.
                            var defaultFolderObject = storeObject.GetDefaultFolder(defaultFolder);
                            if (null != defaultFolderObject && !string.IsNullOrEmpty(defaultFolderObject.EntryID))
                            {
                                f.Add(defaultFolderObject.EntryID);
                                Log.Debug("Default folder added: '" + defaultFolderObject.Name + "' from store '" + storeObject.DisplayName + "'");
                            }
                        }
                        catch (System.Exception exc)
                        {
                            Log.Debug("Failed to get a default folder object; ignore the exception", exc);
                        }
                    }
                }
            }

            var result = f != null && f.Contains(folder.EntryID);
            Log.TraceExit($"{result}");
            return result;
        }

        public static bool IsDefaultFolder(object selectedFolderObject)
        {
            Log.TraceEnter();
            if (null == selectedFolderObject)
            {
                Log.TraceExit("false; selected folder is null");
                return false;
            }

            Microsoft.Office.Interop.Outlook.Folder oSelectedFolder = selectedFolderObject as Microsoft.Office.Interop.Outlook.Folder;

            if (null == oSelectedFolder)
            {
                Log.TraceExit("false; the selected folder is not a folder");
                return false;
            }

            bool bRetVal = true;

            Log.Debug("Check '" + oSelectedFolder.Name + "' folder");

            // A default folder is then confirmed by position: true when its parent's parent is the
            // NameSpace, or a MAPIFolder with no parent of its own, and false for a deeper chain.
            // If the grandparent is neither, bRetVal keeps its initial true.
            if (CheckFolder(oSelectedFolder))
            {
                Microsoft.Office.Interop.Outlook.MAPIFolder oParentFolder = oSelectedFolder.Parent as Microsoft.Office.Interop.Outlook.MAPIFolder;

                if (null == oParentFolder)
                {
                    Log.TraceExit("false; selected folder parent is null");
                    return false;
                }
                Log.Info("IsDefaultFolder - Checking parent folder is Primary Exchange mailbox or delegate user mailbox");
                if (oParentFolder.Parent is Microsoft.Office.Interop.Outlook.NameSpace)
                {
                    Log.Debug("The parent folder's parent is NameSpace");
                    bRetVal = true;
                }
                else
                {
                    Microsoft.Office.Interop.Outlook.MAPIFolder oParentMAPIFolder = oParentFolder.Parent as Microsoft.Office.Interop.Outlook.MAPIFolder;
                    if (oParentMAPIFolder != null)
                    {
                        Log.Debug("The parent folder's parent is MAPIFolder");

                        if (oParentMAPIFolder.Parent == null)
                        {
                            bRetVal = true;
                        }
                        else
                        {
                            bRetVal = false;
                        }
                    }
                    else
                    {
                        Log.Info("IsDefaultFolder - folder parent is not MAPI folder or Namespace");
                    }
                }
            }
            else
            {
                bRetVal = false;
                Log.Debug("'" + oSelectedFolder.Name + "' is not in default folders list");
            }

            // This runs after every other check, so a folder named "Rss feeds" in any letter case
            // returns true even when it isn't a default folder.
            if (!bRetVal && string.Compare(oSelectedFolder.Name, "Rss feeds", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                // ignore RSS feed folder to navigate
                bRetVal = true;
                Log.Debug("Rss feeds selected");
            }

            Log.TraceExit($"{bRetVal}");
            return bRetVal;
        }
    }
}
