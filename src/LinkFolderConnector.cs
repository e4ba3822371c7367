/*
 * Lazily picks and caches one link-folder connector. On first access, Instance uses the CloudEM
 * implementation if the user is activated, and the CiM one otherwise. Reset clears the cache so
 * the next access chooses again.
 */
using daldaTia.Utilities;
namespace teldeRa
{
    /// <summary>
    /// Provides link folder connector to either CEM or CiM
    /// </summary>
    public static class LinkFolderConnector
    {
        #region public methods
        private static ILinkFolderConnector _oLinkFolderConnector = null;
        public static ILinkFolderConnector Instance
        {
            get {
                if (_oLinkFolderConnector == null)
                {
                    if (CloudEMHelper.IsUserActivated())
                    {
                        Log.Info("Connect to CEM");
                        _oLinkFolderConnector = LinkedFoldersForCloudEM.CreateInstance();
                        // This analytics event, with filing process 2, fires only when the CEM
                        // connector is created, not on later cached reads.
                        CLinkedFolderDataAnalytics.TrackLinkedFolder("WDW Connected to CEM", 2);
                    }
                    else
                    {
                        _oLinkFolderConnector = LinkedFoldersForCiM.CreateInstance();
                    }
                }

                return _oLinkFolderConnector;
            }
        }

        /// <summary>
        /// Resets the ILinkFolderConnector object
        /// </summary>
        public static void Reset()
        {
            try
            {
                _oLinkFolderConnector = null;
                // CloudEMHelper is reset along with the cache so the next activation check starts
                // fresh. Any exception from either step is silently ignored.
                CloudEMHelper.Reset();
            }
            catch { }
        }
        #endregion
    }
}
