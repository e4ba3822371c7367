/*
 * Collects nine boolean flags that describe where an email's filing location came from, and sends
 * them with an event name to the current server's analytics agent. Callers set the flags directly
 * or through SetSelectedLocationsForLogging, which maps a LocationsSelectedFrom value onto them.
 * The Track overloads then copy the flags into m_mapProperties and post them. The flags are
 * instance state that lasts between calls, so each event depends on call order and on when
 * ResetValues runs. Each public Track method logs exceptions and returns false rather than
 * throwing.
 */
using System;
using System.Collections.Generic;
using pelveVioEMMCommon;
using daldaTia.IWInterfaces;
using daldaTia.iwObjects;
using daldaTia.Utilities;

namespace teldeRa 
{
    public class CFilingDataAnalytics
    {
        /// <summary>
        /// SetSelectedLocationsForLogging sets this for NotSelectedOne and never clears it, and
        /// ResetValues leaves it alone, so once true it stays true for later events unless a caller
        /// assigns false.
        /// </summary>
        public bool m_bEmailFilingSuggestionPresent { get; set; }

        public bool m_bEmailFilingSuggestionLove { get; set; }

        public bool m_bEmailFilingSuggestionMatch { get; set; }

        public bool m_bEmailFilingLocationRecent { get; set; }

        public bool m_bEmailFilingLocationSearch { get; set; }

        public bool m_bEmailFilingLocationAbsent { get; set; }

        public bool m_bEmailFilingLocationNew { get; set; }

        public bool m_bEmailFilingLocationExistingWorkspace { get; set; }

        public bool m_bEmailFilingLocationUsingBrowseDialog { get; set; }

        #region Private property

        /// <summary>
        /// Holds the payload for the analytics agent and is rebuilt on each Track(string) call:
        /// keys are camelCase property names, values are the boxed flags, and the same dictionary
        /// instance is passed each time.
        /// </summary>
        protected IDictionary<string, object> m_mapProperties = new Dictionary<string, object>();
        #endregion

        #region Public methods

        public CFilingDataAnalytics()
        {
        }

        /// <summary>
        /// Clears seven flags; m_bEmailFilingSuggestionPresent and m_bEmailFilingSuggestionLove
        /// keep their values.
        /// </summary>
        public void ResetValues()
        {
            m_bEmailFilingSuggestionMatch = false;
            m_bEmailFilingLocationRecent = false;
            m_bEmailFilingLocationSearch = false;
            m_bEmailFilingLocationAbsent = false;
            m_bEmailFilingLocationNew = false;
            m_bEmailFilingLocationExistingWorkspace = false;
            m_bEmailFilingLocationUsingBrowseDialog = false;
        }

        #endregion Properties

        #region Private methods

        protected void AddLoggingProperties()
        {
            // Dictionary.Add throws on a key already present, so the map must be empty first, and
            // Track(string) clears it just before this call. If an Add throws, the exception is
            // logged and the partly filled map is still sent by Track.
            try
            {
                m_mapProperties.Add("emailFilingLocationAbsent", m_bEmailFilingLocationAbsent);
                m_mapProperties.Add("emailFilingLocationExistingWorkspace", m_bEmailFilingLocationExistingWorkspace);
                m_mapProperties.Add("emailFilingLocationNew", m_bEmailFilingLocationNew);
                m_mapProperties.Add("emailFilingLocationRecent", m_bEmailFilingLocationRecent);
                m_mapProperties.Add("emailFilingLocationSearch", m_bEmailFilingLocationSearch);
                m_mapProperties.Add("emailFilingLocationUsingBrowse", m_bEmailFilingLocationUsingBrowseDialog);
                m_mapProperties.Add("emailFilingSuggestionLove", m_bEmailFilingSuggestionLove);
                m_mapProperties.Add("emailFilingSuggestionMatch", m_bEmailFilingSuggestionMatch);
                m_mapProperties.Add("emailFilingSuggestionPresent", m_bEmailFilingSuggestionPresent);
            }
            catch(Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.Unhandled, ex, "AddLoggingProperties");
            }
        }

        /// <summary>
        /// Track a segment event
        /// Fire the segment log
        /// </summary>
        protected void WriteSegmentLoggingIntoLogFile(string sEventID)
        {
            // Writes the event id, then one line per flag in the same key order as
            // AddLoggingProperties, e.g. "emailFilingLocationNew = True".
            Log.Info(sEventID);
            Log.Info("emailFilingLocationAbsent = " + this.m_bEmailFilingLocationAbsent);
            Log.Info("emailFilingLocationExistingWorkspace = " + this.m_bEmailFilingLocationExistingWorkspace);
            Log.Info("emailFilingLocationNew = " + this.m_bEmailFilingLocationNew);
            Log.Info("emailFilingLocationRecent = " + this.m_bEmailFilingLocationRecent);
            Log.Info("emailFilingLocationSearch = " + this.m_bEmailFilingLocationSearch);
            Log.Info("emailFilingLocationUsingBrowse = " + this.m_bEmailFilingLocationUsingBrowseDialog);
            Log.Info("emailFilingSuggestionLove = " + this.m_bEmailFilingSuggestionLove);
            Log.Info("emailFilingSuggestionMatch = " + this.m_bEmailFilingSuggestionMatch);
            Log.Info("emailFilingSuggestionPresent = " + this.m_bEmailFilingSuggestionPresent);
        }
        #endregion Private methods

        #region Public methods

        /// <summary>
        /// Track a segment event
        /// send : event string and properties map to the analytics agent
        /// of the current server
        /// </summary>
        public bool Track(string sEventID)
        {
            bool bReturn = false;
            try
            {
                // Without this Clear, the keys left from the previous event would make the first
                // Add in AddLoggingProperties throw.
                m_mapProperties.Clear();
                AddLoggingProperties();
                // Any null link in the chain gives a null agent, which is logged below; nothing is
                // sent and the method returns false.
                IWRestAnalyticsAgent analyticsAgent = ConnectionMgr.CurrentServer?.RestAgency?.AnalyticsAgent;
                if (analyticsAgent != null)
                {
                    bReturn = analyticsAgent.Track(sEventID, m_mapProperties);
                }
                else
                {
                    Log.Error("Track:: AnalyticsAgent is null");
                }
            }
            catch(Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.Unhandled, ex, "Track");
            }

            return bReturn;
        }

        /// <summary>
        /// #9 EMAIL FILING CANCELLED
        /// </summary>
        /// <param name="sEventID"></param>
        /// <param name="selectedLocations"></param>
        /// <returns></returns>
        public bool TrackCancelledEvent(string sEventID, List<LocationInfo> selectedLocations = null)
        {
            bool bReturn = false;
            try
            {
                // With locations, one cancelled event is sent per location; with a null or empty
                // list, a single event is sent with Absent set, plus any Present or Love flag that
                // ResetValues does not clear.
                if (selectedLocations != null && selectedLocations.Count > 0)
                {
                    foreach (LocationInfo location in selectedLocations)
                    {
                        ResetValues();
                        m_bEmailFilingLocationAbsent = true;
                        // This is assigned before SetSelectedLocationsForLogging, so a
                        // NewWorkspace source still forces the flag to true even when
                        // m_bNewLocation is false.
                        m_bEmailFilingLocationNew = location.m_bNewLocation;
                        SetSelectedLocationsForLogging(location.m_eLocationsSelectedFrom);
                        // bReturn is overwritten on each pass, so with three locations where only
                        // the first send succeeds, the method returns false.
                        bReturn = Track(sEventID);
                    }
                }
                else
                {
                    ResetValues();
                    m_bEmailFilingLocationAbsent = true;
                    bReturn = Track(sEventID);
                }
            }
            catch(Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.Unhandled, ex, "TrackCancelledEvent");
            }
            return bReturn;
        }

        /// <summary>
        /// Sends one event per location and resets after each send, so the first location's event
        /// also carries any flags set before the call. An empty list sends nothing and returns
        /// false; a null list throws inside the try, is logged as "Track2", and returns false.
        /// </summary>
        public bool Track(string sEventID, List<LocationInfo> selectedLocations)
        {
            bool bReturn = false;
            try
            {
                foreach (LocationInfo location in selectedLocations)
                {
                    m_bEmailFilingLocationNew = location.m_bNewLocation;
                    SetSelectedLocationsForLogging(location.m_eLocationsSelectedFrom);
                    bReturn = Track(sEventID);
                    ResetValues();
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.Unhandled, ex, "Track2");
            }

            return bReturn;
        }

        // Sent only for incomplete messages i.e., when send button is clicked or filed button is clicked
        //#2: EMAIL FILING INCOMPLETE
        //#3: EMAIL FILING INITIATED
        public bool Track(string sEventID, LocationsSelectedFrom eLocationsSelectedFrom)
        {
            bool bReturn = false;
            try
            {
                // No reset happens here, so the new source's flag is added to the flags already
                // set on the instance.
                SetSelectedLocationsForLogging(eLocationsSelectedFrom);
                bReturn = Track(sEventID);
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.Unhandled, ex, "Track3");
            }

            return bReturn;
        }
        #endregion

        #region internal methods

        /// <summary>
        /// Update the property to be sent to data analytics with 
        /// selected location source
        /// </summary>
        public void SetSelectedLocationsForLogging(LocationsSelectedFrom eLocationsSelectedFrom)
        {
            // Match is cleared on every call, and Love for every source except MatchSuggestion and
            // None; the other flags are only set here, never cleared, so stale ones go away only
            // through ResetValues. For example, LoveSuggestion ends with Match false and Love
            // true, while MatchSuggestion keeps an earlier Love value and sets Match.
            m_bEmailFilingSuggestionMatch = false; //high priority
            if (eLocationsSelectedFrom != LocationsSelectedFrom.MatchSuggestion &&
                eLocationsSelectedFrom != LocationsSelectedFrom.None)
            {
                m_bEmailFilingSuggestionLove = false;
            }

            switch (eLocationsSelectedFrom)
            {
                case LocationsSelectedFrom.None:
                    break;
                case LocationsSelectedFrom.NotSelectedOne:
                    m_bEmailFilingSuggestionPresent = true;
                    break;
                case LocationsSelectedFrom.LoveSuggestion:
                    m_bEmailFilingSuggestionLove = true;
                    break;
                case LocationsSelectedFrom.MatchSuggestion:
                    m_bEmailFilingSuggestionMatch = true;
                    break;
                case LocationsSelectedFrom.RecentOrPinned:
                    m_bEmailFilingLocationRecent = true;
                    break;
                case LocationsSelectedFrom.SearchResults:
                    m_bEmailFilingLocationSearch = true;
                    break;
                case LocationsSelectedFrom.NewWorkspace:
                    m_bEmailFilingLocationNew = true;
                    break;
                case LocationsSelectedFrom.ExistingWorkSpace:
                    m_bEmailFilingLocationExistingWorkspace = true;
                    break;
                case LocationsSelectedFrom.BrowsePath:
                    m_bEmailFilingLocationUsingBrowseDialog = true;
                    break;
                default:
                    // An enum value with no case is logged, and the flags stay as cleared above.
                    Log.Error("SetSelectedLocationsForLogging - SelectionFrom is missing...");
                    break;
            }
        }

        #endregion internal methods
    }
}
