// Stand-in for the maker's e-mail-management common library (pelveVioEMMCommon): brings the local database file up to the current version.
namespace pelveVioEMMCommon
{
    public static class MigrationHelper
    {
        public static bool MigrateDatabaseIfNeeded(DatabaseType databaseType, bool bForce)
        {
            if (databaseType != DatabaseType.SuggestionDB)
            {
                return false;
            }
            return LocalFilingDb.Upgrade(bForce);
        }
    }
}
