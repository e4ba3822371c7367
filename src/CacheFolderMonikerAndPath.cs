/*
 * Resolves folder monikers to display paths and returns one hashtable per location, holding
 * "Moniker" and "FolderPath" entries. Locations already described in the caller's htArray are
 * reused as they stand. Other locations are looked up first in a static cache keyed by lowercased
 * moniker, then through EMMUtilities.GetFolderFromMoniker. Each folder that lookup finds is cached
 * and added as a filing location to Globals.SuggestionDB. Exceptions are published to the cloud
 * log instead of thrown, so a failure yields whatever list was built so far.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace teldeRa
{
    using daldaTia.IWInterfaces;
    using daldaTia.iwObjects;
    using daldaTia.Utilities;
    using pelveVioEMMCommon;

    public static class CacheFolderMonikerAndPath
    {
        public static List<Hashtable> GetDisplayPath(Hashtable[] htArray, string[] sLocations)
        {
            List<string> lstOfMonikers = new List<string>();
            List<Hashtable> lstToReturn = new List<Hashtable>();

            try
            {
                if(htArray == null || htArray.Length == 0)
                {
                    // With no prior results, every entry of sLocations is queued for lookup; the
                    // empty-string filter applies only in the other branch.
                    lstOfMonikers = new List<string>(sLocations);
                }
                else
                {
                    foreach (string sMoniker in sLocations)
                    {
                        if (!string.IsNullOrEmpty(sMoniker))
                        {
                            Hashtable hashValue;
                            // The comparison ignores case, and the matching table is the caller's
                            // own object, so the returned list shares those references with
                            // htArray.
                            if (IsMonikerAlreadyPresent(sMoniker, htArray, out hashValue))
                            {
                                lstToReturn.Add(hashValue);
                            }
                            else
                            {
                                lstOfMonikers.Add(sMoniker);
                            }
                        }
                    }
                }
            
                // Reused tables were added during the loop above, so they come first and looked-up
                // ones follow; output order can differ from sLocations.
                foreach (string sMoniker in lstOfMonikers)
                {
                    Hashtable oHash = new Hashtable();

                    if (_mapMonikerPath.ContainsKey(sMoniker.ToLower()))
                    {
                        // On a cache hit the caller's moniker is echoed back, while a fresh lookup
                        // stores oFolder.ID instead, so the two paths can report different moniker
                        // text.
                        oHash[MONIKER_KEY] = sMoniker;
                        oHash[FOLDER_PATH_KEY] = InternalGetDisplayPath(sMoniker);
                    }
                    else
                    {
                        try
                        {
                            IWFolder oFolder = EMMUtilities.GetFolderFromMoniker(sMoniker);

                            if (oFolder != null)
                            {
                                oHash[MONIKER_KEY] = oFolder.ID;
                                oHash[FOLDER_PATH_KEY] = oFolder.DisplayPath;

                                // Only the first successful lookup of a moniker reaches this
                                // point, because later calls hit the cache; the suggestion entry
                                // is therefore added once per moniker until Clear.
                                Add(sMoniker.ToLower(), oFolder.DisplayPath);
                                LocationInfo oLocationInfo = new pelveVioEMMCommon.LocationInfo(oFolder, new RESTObjectCache());
                                Globals.SuggestionDB.AddFilingLocation(oLocationInfo);
                            }
                            else
                            {
                                oHash[MONIKER_KEY] = sMoniker;
                                oHash[FOLDER_PATH_KEY] = string.Empty;
                                Log.Warn("Cannot get the folder for moniker '" + sMoniker + "'");
                            }
                        }
                        catch (Exception exc)
                        {
                            // oHash stays empty here but is still appended below, so each
                            // looked-up moniker keeps a slot in the result.
                            WProdCloudLog.PublishException(ExceptionType.TSClientFailure, exc, "CacheFolderMonikerAndPath.GetDisplayPath-1");
                        }
                    }
                    lstToReturn.Add(oHash);
                }
            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.TSClientFailure, exc, "CacheFolderMonikerAndPath.GetDisplayPath");
            }
            return lstToReturn;
        }

        /// <summary>
        /// Returns the first non-null table whose "Moniker" value equals sMoniker ignoring case; an
        /// empty moniker never matches.
        /// </summary>
        private static bool IsMonikerAlreadyPresent(string sMoniker, Hashtable[] htArray, out Hashtable htValue)
        {
            htValue = null;

            if (string.IsNullOrEmpty(sMoniker))
                return false;
            
            string sMonikerLower = sMoniker.ToLower();
            foreach (Hashtable oHash in htArray)
            {
                if (oHash != null)
                {
                    // A table lacking the "Moniker" key yields an empty value here and is
                    // skipped.
                    string sMonikerValue = Convert.ToString(oHash[MONIKER_KEY]).ToLower();
                    if (!string.IsNullOrEmpty(sMonikerValue))
                    {
                        if (sMonikerLower == sMonikerValue)
                        {
                            htValue = oHash;
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns an empty string when the key is missing, which can happen if Clear runs between
        /// the caller's ContainsKey check and this lookup.
        /// </summary>
        private static string InternalGetDisplayPath(string sMoniker)
        {
            string sPath;
            
            if (!_mapMonikerPath.TryGetValue(sMoniker.ToLower(), out sPath))
                return string.Empty;

            return sPath;
        }

        private static void Add(string sMoniker, string sDisplayPath)
        {
            try
            {
                //It returns false if the moniker is already present
                if (!_mapMonikerPath.TryAdd(sMoniker, sDisplayPath))
                {
                    Log.Debug("Moniker '" + sMoniker + "' already exists in the cache.", 0);
                }
            }
            catch(Exception exc)
            {
                Log.Error("An exception catched", exc);
            }
        }

        public static void Clear()
        {
            _mapMonikerPath.Clear();
        }

        /// <summary>
        /// Lowercased moniker to display path, shared by every caller until Clear; TryAdd keeps the
        /// first path stored for a key.
        /// </summary>
        private static readonly ConcurrentDictionary<string, string> _mapMonikerPath = new ConcurrentDictionary<string, string>();

        private const string MONIKER_KEY = "Moniker";
        private const string FOLDER_PATH_KEY = "FolderPath";
    }
}
