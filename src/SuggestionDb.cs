/*
 * Gives a single accessor to the shared suggestion database.
 */
using pelveVioEMMCommon;

namespace teldeRa
{
    public static class SuggestionDb
    {
        public static iwovEFSWrapper GetSuggestionDb()
        {
            return Globals.SuggestionDB;
        }
    }
}
