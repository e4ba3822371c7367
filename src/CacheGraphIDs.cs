/*
 * Keeps a static map from MAPI entry IDs to Graph IDs. Add ignores empty IDs and keeps the first
 * Graph ID stored for an ID, and GetGraphID returns an empty string for any ID not present.
 */
using Microsoft.Office.Interop.Outlook;

namespace teldeRa
{
    using daldaTia.Utilities;
    using pelveVioEMMCommon;

    internal static class CacheGraphIDs
    {
        public static string GetGraphID(string sMAPIID)
        {
            string sGraphID = string.Empty;

            if (!_mapEntryIDToGraphID.TryGetValue(sMAPIID, ref sGraphID))
                sGraphID = string.Empty;

            return sGraphID;
        }

        public static void Add(string sMapiID, string sGraphID)
        {
            if (!string.IsNullOrEmpty(sMapiID) && !_mapEntryIDToGraphID.ContainsKey(sMapiID))
            {
                _mapEntryIDToGraphID.Add(sMapiID, sGraphID);
            }
        }

        private static ThreadSafeDictionary<string> _mapEntryIDToGraphID = new ThreadSafeDictionary<string>();
    }
}
