/*
 * Keeps MarkedFolders objects in a list and looks them up by entry ID with a linear, exact-match
 * search.
 */
using System.Collections.Generic;

namespace teldeRa
{
    public class MarkedFoldersCollection
    {
        private readonly List<MarkedFolders> s_listMarkedFolders = new List<MarkedFolders>();

        public MarkedFoldersCollection()
        {
        }

        /// <summary>
        /// Duplicates are not checked, so Item, Contains and Remove each act on the first match
        /// only.
        /// </summary>
        public void Add(MarkedFolders folder)
        {
            s_listMarkedFolders.Add(folder);
        }

        public MarkedFolders Item(string sEntryID)
        {
            foreach (MarkedFolders folder in s_listMarkedFolders)
            {
                if (folder.EntryiD == sEntryID)
                    return folder;
            }

            return null;
        }

        /// <summary>
        /// Calls CleanUp on each folder before emptying the list; Remove does the same for the one
        /// folder it takes out.
        /// </summary>
        public virtual void Clear()
        {
            foreach (MarkedFolders folder in s_listMarkedFolders)
            {
                folder.CleanUp();
            }

            s_listMarkedFolders.Clear();
        }

        public void Remove(string sEntryID)
        {
            MarkedFolders folder = Item(sEntryID);
            if (folder != null)
            {
                folder.CleanUp();
                s_listMarkedFolders.Remove(folder);
            }
        }

        public bool Contains(string sEntryID)
        {
            return Item(sEntryID) != null;
        }

        public int Count
        {
            get { return s_listMarkedFolders.Count; }
        }
    }
}
