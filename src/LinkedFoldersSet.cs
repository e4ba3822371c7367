/*
 * Wraps an OutlookTreePaint and forwards adding, removing, counting and lookup by entry ID to it.
 * When built with a null tree, every call does nothing, Count is 0 and Contains is false.
 */
using pelveVioEMMCommon;

namespace teldeRa
{
    public class LinkedFoldersSet
    {
        private readonly OutlookTreePaint treePaint;

        public LinkedFoldersSet(OutlookTreePaint treePaint)
        {
            this.treePaint = treePaint;
        }

        public void Add(CLinkFolder folder)
        {
            treePaint?.Add(folder);
        }

        public void RemoveAllMatching(string sEntryID)
        {
            treePaint?.RemoveAllMatching(sEntryID);
        }

        public int Count { get { return treePaint?.FolderCount ?? 0; } }

        public bool Contains(string sEntryID)
        {
            return treePaint?.HasFolder(sEntryID) ?? false;
        }

    }

}
