/*
 * Resolves a location ID (moniker) to folder data. The lookup searches the suggestion tables
 * passed to the constructor first, then the recent locations, which are read from the suggestion
 * database on first use and cached. A matching table is turned into an IWFolder or TagItems
 * through HashTableParser, and the two IsThisFrom methods report which source holds an ID.
 */
using daldaTia.IWInterfaces;
using pelveVioEMMCommon;
using System.Collections;
using System.Linq;

namespace teldeRa
{
    public class OfflineFoldersAccessor
    {
        public OfflineFoldersAccessor(Hashtable[] oSuggestions)
        {
            m_oSuggestions = oSuggestions;
        }
        public IWFolder GetFolderFromID(string sID)
        {
            // Suggestions take precedence, so an ID present in both sources resolves to its
            // suggestion entry.
            Hashtable oItem = GetItemFromSuggestion(sID) ?? GetItemFromRecentLocations(sID);
            return oItem == null ? null : new HashTableParser(oItem).ToWFolder();
        }
        public TagItems GetTagItemsFromID(string sID)
        {
            Hashtable oItem = GetItemFromSuggestion(sID) ?? GetItemFromRecentLocations(sID);
            return  oItem == null ? null : new TagItems(new HashTableParser(oItem));
        }
        private Hashtable GetItemFromRecentLocations(string sID)
        {
            // Loaded only once; whichever of this method or IsThisFromRecentLocations runs first
            // fills the cache for both.
            if (m_oRecentLocations == null)
            {
                m_oRecentLocations = Globals.SuggestionDB.GetRecentLocationsEx().ToArray();
            }
            return m_oRecentLocations != null && !string.IsNullOrEmpty(sID) ? GetLocationFromID(m_oRecentLocations, sID) : null;
        }
        private Hashtable GetItemFromSuggestion(string sID)
        {
            return m_oSuggestions != null && !string.IsNullOrEmpty(sID) ?
                   GetLocationFromID(m_oSuggestions, sID) : null;
        }

        /// <summary>
        /// Matching is an exact, case-sensitive comparison of the Moniker value, and the first
        /// match is returned; a null or empty ID returns null.
        /// </summary>
        private Hashtable GetLocationFromID(Hashtable[] locations, string sID)
        {
            Hashtable tbAItem = null;
            if (locations != null && !string.IsNullOrEmpty(sID))
            {

                foreach (Hashtable oItem in locations)
                {
                    if (oItem[CONSTANTS.Moniker].ToString() == sID)
                    {
                        tbAItem = oItem;
                        break;
                    }
                }
            }
            return tbAItem;
        }

        /// <summary>
        /// Same search as GetItemFromSuggestion, reduced to a yes/no answer.
        /// </summary>
        public bool IsThisFromSuggestion(string sID)
        {
            bool bIsFromQuickPick = false;
            if (m_oSuggestions != null && !string.IsNullOrEmpty(sID))
            {

                foreach (Hashtable oItem in m_oSuggestions)
                {
                    if (oItem[CONSTANTS.Moniker].ToString() == sID)
                    {
                        bIsFromQuickPick = true;
                        break;
                    }
                }
            }
            return bIsFromQuickPick;
        }

        public bool IsThisFromRecentLocations(string sID)
        {
            bool bIsFromRecentLocations = false;
            if (m_oRecentLocations == null)
            {
                m_oRecentLocations = Globals.SuggestionDB.GetRecentLocationsEx().ToArray();
            }
            if (m_oRecentLocations != null && !string.IsNullOrEmpty(sID))
            {

                foreach (Hashtable oItem in m_oRecentLocations)
                {
                    if (oItem[CONSTANTS.Moniker].ToString() == sID)
                    {
                        bIsFromRecentLocations = true;
                        break;
                    }
                }
            }
            return bIsFromRecentLocations;
        }

        private readonly Hashtable[] m_oSuggestions;
        /// <summary>
        /// Lazily filled cache of recent locations; null until first needed.
        /// </summary>
        private Hashtable[] m_oRecentLocations;
    }
}
