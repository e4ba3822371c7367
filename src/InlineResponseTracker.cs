using System;
using System.Collections.Generic;
using System.Linq;
using pelveVioEMMCommon;


namespace teldeRa
{
    /// <summary>
    /// Tracks which explorers have an open inline reply, and the filing locations chosen for each
    /// new mail item.
    /// </summary>
    public static class InlineResponseTracker
    {
        public static void StartInlineResponse(int id)
        {
            try
            {
                // The list allows duplicates, so starting twice for one id counts it twice, and
                // one close removes only one of those entries.
                ExplorersWithInlineResponse.Add(id);
            }
            catch
            {
                // ignored. This shouldnt happen.
            }
        }

        public static void CloseInlineResponse(int id)
        {
            try
            {
                if (ExplorersWithInlineResponse.Contains(id))
                {
                    ExplorersWithInlineResponse.Remove(id);
                }
            }
            catch
            {
                //ignored. This shouldnt happen
            }

        }

        static List<int> ExplorersWithInlineResponse = new List<int>();

        /// <summary>
        /// Counts entries, not distinct explorers.
        /// </summary>
        public static int InlineResponseCount => ExplorersWithInlineResponse.Count;

        public static class InlineResponseSelectedLocations
        {
            /// <summary>
            /// Keyed by the caller's mail item key; a null key would throw inside Dictionary.
            /// </summary>
            static Dictionary<string, FilingLocations> dict = new Dictionary<string, FilingLocations>();


            /// <summary>
            /// Remove any saved selection for the specified new mail item
            /// </summary>
            /// <param name="sKey"></param>
            public static void Remove(string sKey)
            {
                if (dict.ContainsKey(sKey))
                {
                    try
                    {
                        dict.Remove(sKey);

                    }
                    catch
                    {
                        //ignored. This shouldnt happen
                    }
                }
            }


            public static bool ContainsKey(string sKey)
            {
                return dict.ContainsKey(sKey);
            }

            /// <summary>
            /// Get the selection (if any) for the specified new mail item
            /// </summary>
            /// <param name="sKey"></param>
            /// <returns></returns>
            public static FilingLocations GetItem(string sKey)
            {
                // A missing key gives null instead of an exception.
                if (!dict.ContainsKey(sKey)) return (null);

                return dict[sKey];


            }

            /// <summary>
            /// Store the selection for the new mail item
            /// </summary>
            /// <param name="sKey"></param>
            /// <param name="loc"></param>
            public static void Add(string sKey, FilingLocations loc)
            {
                {
                    // The indexer replaces any earlier selection for the same key rather than
                    // throwing on a duplicate.
                    dict[sKey] = loc;
                }
            }

        }



    }
}
