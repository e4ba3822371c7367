/*
 * Keeps a static map from an e-mail string to a store ID. Add ignores empty addresses and keeps
 * the first store ID stored for each address, and GetStoreID returns an empty string for any
 * unknown address.
 */
using Microsoft.Office.Interop.Outlook;

namespace teldeRa
{
    using daldaTia.Utilities;
    using pelveVioEMMCommon;

    internal static class StoreEmailIDCache
    {
        public static void Add(string sEMail, string sStoreID)
        {
            if(!string.IsNullOrEmpty(sEMail) && !_mapStoreEMailToID.ContainsKey(sEMail))
            {
                _mapStoreEMailToID.Add(sEMail, sStoreID);
            }
        }

        public static string GetStoreID(string sEMail)
        {
            string sStoreID = string.Empty;

            if (!_mapStoreEMailToID.TryGetValue(sEMail, ref sStoreID))
                sStoreID = string.Empty;

            return sStoreID;
        }

        private static ThreadSafeDictionary<string> _mapStoreEMailToID = new ThreadSafeDictionary<string>();
    }
}
