using System;
using daldaTia.IWInterfaces;
using System.Collections.Generic;
using daldaTia.iwObjects;

namespace teldeRa
{
    /// <summary>
    /// Creates Folder links and Launches Browser for Folder links and Email links.
    /// </summary>
    public static class UrlLauncher
    {
        /// <summary>
        /// Resolves the folder link to be launched and calls the system shell URL launch API on it.
        /// </summary>
        public static void OpenFolderLinkInBrowser(TaskPanelActionHandler.StartObject start_object)
        {
            // Any failure to build or launch the link is silently ignored.
            try
            {
                string folderLinkUrl = GetFolderLinkUrl(start_object);
                if (!string.IsNullOrEmpty(folderLinkUrl))
                    System.Diagnostics.Process.Start(folderLinkUrl);
            }
            catch
            {}
        }

        /// <summary>
        /// Gets the Folder Link URL in the form of: ServerUrl + Folder link URL + object type + id
        /// </summary>
        private static string GetFolderLinkUrl(TaskPanelActionHandler.StartObject start_object)
        {
            string folderLink = string.Empty;
            // Without a reachable preferred server the link stays empty and nothing is launched.
            if (WServerMgr.Instance?.PreferredServer?.IsReachable == true)
            {
                IWDaldaTiaServer matchedServer = GetBestMatchedServerByDatabase(start_object.database);
                if (matchedServer != null && !string.IsNullOrEmpty(matchedServer.Url))
                    folderLink = string.Format(matchedServer.Url.TrimEnd('/') + "/work/link/{0}/{1}", GetObjectTypeForUrl( start_object ), start_object.id);
            }
            return folderLink;
        }

        /// <summary>
        /// gets the object type for url: "w" when wsType starts with "w", otherwise "f".
        /// </summary>
        private static string GetObjectTypeForUrl( TaskPanelActionHandler.StartObject start_object )
        {
            // The comparison is culture-sensitive and case-sensitive, so an upper-case "W" gives
            // "f".
            if (start_object.wstype != null && start_object.wstype.StartsWith("w"))
                return "w";

            return "f";
        }

        /// <summary>
        /// Gets the Server based on the database.
        /// </summary>
        private static IWDaldaTiaServer GetBestMatchedServerByDatabase(string sDatabase)
        {
            // The preferred server wins when it lists the database, compared without regard to
            // case; otherwise, or for a null database, the server manager picks.
            if (sDatabase != null)
            {
                IWDaldaTiaServer preferredServer = WServerMgr.Instance.PreferredServer;
                if (preferredServer?.Databases != null)
                {
                    List<string> preferredServerDatabases = new List<string>();
                    foreach (string db in preferredServer.Databases)
                        preferredServerDatabases.Add(db.ToUpperInvariant());

                    if (preferredServerDatabases.Contains(sDatabase.ToUpperInvariant()))
                        return preferredServer;
                }
            }
            return WServerMgr.Instance.GetBestMatchedServer(sDatabase, "", out bool _);
        }
    }
}
