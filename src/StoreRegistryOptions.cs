namespace teldeRa
{
    /// <summary>
    /// Per-store settings kept in the user's registry, one value for each store, named by the
    /// store's ID. (Named so it is not hidden by Microsoft.Win32.RegistryOptions.)
    /// </summary>
    public static class StoreRegistryOptions
    {
        private static readonly string EMailFilingFailuresKey = GlobalFunctions.CU_EMM + @"EMailFilingFailures\";

        /// <summary>
        /// The EntryID of the store's "filing failures" search folder.
        /// </summary>
        public static void SetEMailFilingFailuresID(string storeId, string entryId)
        {
            RegistryHandler.SetStringValue(EMailFilingFailuresKey, storeId, entryId ?? string.Empty);
        }

        public static string GetEMailFilingFailuresID(string storeId)
        {
            return RegistryHandler.GetStringValue(EMailFilingFailuresKey, storeId, string.Empty);
        }
    }
}
