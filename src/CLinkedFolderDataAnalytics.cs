/*
 * Sends linked-folder analytics events to the current server's REST analytics agent. Each public
 * overload clears one shared static property map, fills it, and passes it with the event ID to the
 * agent's Track. It returns that result. If no agent is available, or any step throws, the failure
 * is logged or published rather than thrown, and the caller gets false.
 */
using System;
using System.Collections.Generic;
using daldaTia.IWInterfaces;
using daldaTia.iwObjects;
using daldaTia.Utilities;
using pelveVioEMMCommon;

namespace teldeRa
{
    public static class CLinkedFolderDataAnalytics
    {
        #region private members
        /// <summary>
        /// One map reused by every tracking call. It is cleared and refilled at the start of each
        /// call, then handed to the agent.
        /// </summary>
        private static IDictionary<string,object> m_mapProperties = new Dictionary<string, object>();
        #endregion private members

        #region private Methods

        /// <summary>
        /// Track the Linked folder
        /// </summary>
        /// <returns></returns>
        public static bool TrackLinkedFolder(string sEventID, LinkedFolderInfo oLinkedFolderInfo)
        {
            bool rtn = false;

            try
            {
                // Clearing is required because Dictionary.Add throws on an existing key. Without
                // it, a second call would fail when adding "filingFolderBackend" again.
                m_mapProperties.Clear();
                AddLoggingProperties(oLinkedFolderInfo);
                // The null-conditional chain yields null if there is no current server, agency or
                // agent. That leads to the else branch, so rtn stays false.
                IWRestAnalyticsAgent analyticsAgent = ConnectionMgr.CurrentServer?.RestAgency?.AnalyticsAgent;
                if(analyticsAgent!=null)
                {
                    rtn = analyticsAgent.Track(sEventID, m_mapProperties);
                }
                else
                {
                    Log.Error("Track:: AnalyticsAgent is null");
                }
            }
            catch (Exception e)
            {
                // Exceptions from building the map or from Track end here. The method then returns
                // false, since rtn is only set when Track returns.
                WProdCloudLog.PublishException(ExceptionType.Class, e, "TrackLinkedFolder");
            }

            return rtn;
        }

        /// <summary>
        /// Add logging properties
        /// </summary>
        /// <param name="oLinkedFolderInfo"></param>
        private static void AddLoggingProperties(LinkedFolderInfo oLinkedFolderInfo)
        {
            // Failures here are swallowed, so tracking still goes ahead with whatever keys were
            // already added. For example, a null argument throws at the EditMode check, and Track
            // is called with an empty map.
            try
            {
                // The destinationChanged key appears only in edit mode. With EditMode false the
                // map holds three keys, with it true it holds four.
                if(oLinkedFolderInfo.EditMode)
                {
                    m_mapProperties.Add("destinationChanged", oLinkedFolderInfo.DestinationFolderChanged);
                }
                m_mapProperties.Add("filingFolderBackend", oLinkedFolderInfo.FilingProcess);
                m_mapProperties.Add("fileAsPrivate", oLinkedFolderInfo.FileAsPrivate);
                m_mapProperties.Add("deleteAfterFiling", oLinkedFolderInfo.DeleteAfterFiling);
            }
            catch (Exception e)
            {
                WProdCloudLog.PublishException(ExceptionType.Class, e, "AddLoggingProperties");
            }
        }
        #endregion // private Methods

        #region Methods public
        /// <summary>
        /// Track the Linked folder
        /// </summary>
        /// <returns></returns>
        public static bool TrackLinkedFolder(string sEventID, int nFilingProcess)
        {
            bool rtn = false;

            try
            {
                m_mapProperties.Clear();
                // Uses the same key as the other overload, but sends only the filing process
                // value.
                m_mapProperties.Add("filingFolderBackend", nFilingProcess);
                IWRestAnalyticsAgent analyticsAgent = ConnectionMgr.CurrentServer?.RestAgency?.AnalyticsAgent;
                if(analyticsAgent!=null)
                {
                    rtn = analyticsAgent.Track(sEventID, m_mapProperties);
                }
                else
                {
                    Log.Error("Track:: AnalyticsAgent is null");
                }
            }
            catch (Exception e)
            {
                WProdCloudLog.PublishException(ExceptionType.Class, e, "TrackLinkedFolder");
            }

            return rtn;
        }
        #endregion // Methods public
    }
}
