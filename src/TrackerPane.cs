/*
 * Hosts a web tracker page in an Office custom task pane docked on the right of an explorer
 * window, and sends data to that page through JavaScript calls. The constructor works out the pane
 * size from the window and a stored preference. It then wraps a browser control in a container
 * control, registers that container as a task pane and attaches a script handler; the four fields
 * are set only when the task pane is created. Show and RefreshPage ask for a start URL for the
 * current server and load it with an auth token, and fall back to a static HTML notice when no URL
 * comes back. SetDefaultFolderForTracker and RefreshTrackers turn small objects into JSON and pass
 * them to window functions, but only once the page document has loaded.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Office.Tools;
using iwForms;
using daldaTia;
using daldaTia.Utilities;
using daldaTia.iwObjects;

namespace teldeRa
{
    /// <summary>
    /// Contract used by callers so they can show, refresh and release the pane without depending on
    /// the concrete task pane class.
    /// </summary>
    public interface ITrackerPane : IDisposable
    {
        void Show();
        int Width { get; }
        bool Visible { get; }
        void UnInitialize();
        void RefreshPage();
        void RefreshTrackers(List<string> trackerIdsToRefresh);
        void SetDefaultFolderForTracker(string libraryId, string folderId);
    }

    /// <summary>
    /// Each instance is built for one explorer window through CreateInstance and owns the task
    /// pane, container, browser and script handler it creates.
    /// </summary>
    public class TrackerPane : BaseDisposable, ITrackerPane
    {
        /// <summary>
        /// Null when the task pane could not be added; Width, Visible and every refresh or show
        /// path check this before use.
        /// </summary>
        protected CustomTaskPane m_oTaskPane;
        /// <summary>
        /// Container that is registered as the task pane's content and holds the browser control.
        /// </summary>
        protected readonly WWorkPaneContainerControl m_oContainerControl;
        /// <summary>
        /// Browser control that loads the tracker URL or the fallback HTML and runs the JavaScript
        /// calls.
        /// </summary>
        protected IWWorkPaneUserControl m_oBrowser;
        /// <summary>
        /// Kept only so that Dispose can release it; no other member uses it.
        /// </summary>
        protected readonly EMMScriptHandler m_oScriptHandler;

        /// <summary>
        /// Leaves all fields null, so Width returns 200, Visible returns false and members that
        /// need the browser or pane skip their work.
        /// </summary>
        protected TrackerPane()
        {
        }

        /// <summary>
        /// Size is worked out before the pane exists because the browser control is created at that
        /// size. If Add returns null, no field is assigned and the object behaves like one built by
        /// the parameterless constructor.
        /// </summary>
        protected TrackerPane(ExplorerWrapper oExpWrapper)
        {
            Log.TraceEnter();

            // The window handle gives the height; the width comes from preferences or a fraction
            // of the window, as worked out in GetAreaFromHandle.
            var explorerArea = GetAreaFromHandle(oExpWrapper.Handle);
            var oCtrl = new WWorkPaneContainerControl();
            var oTaskPane = CustomTaskPanes.Instance.Add(oCtrl, daldaTia.Common.Properties.LocalizableResources.labelTrackerPaneTitle, oExpWrapper.Explorer);
            if (oTaskPane != null)
            {
                // The browser is created at the computed width and the full window height, and the
                // pane width below is set to match it.
                var oBrowser = WTrackerPaneUserControl.CreateTrackerPaneUserControl(explorerArea.Width, explorerArea.Height) as WTrackerPaneUserControl;
                oCtrl.AddControl(oBrowser);
                oTaskPane.Width = explorerArea.Width;

                // Restrict the pane type, and docking it to the right by default
                oTaskPane.DockPosition = Microsoft.Office.Core.MsoCTPDockPosition.msoCTPDockPositionRight;
                // With the restriction set to no change, the pane stays docked on the right and
                // cannot be moved to another edge.
                oTaskPane.DockPositionRestrict = Microsoft.Office.Core.MsoCTPDockPositionRestrict.msoCTPDockPositionRestrictNoChange;
                // The handler gets both the browser and the explorer wrapper, which lets the
                // page's script calls reach the explorer.
                var oScriptHandler = new EMMScriptHandler(oBrowser, oExpWrapper);

                // The fields are assigned together only after every setup step above has run, so
                // either all four are set or none are.
                m_oScriptHandler = oScriptHandler;
                m_oBrowser = oBrowser;
                m_oContainerControl = oCtrl;
                m_oTaskPane = oTaskPane;
            }

            Log.TraceExit();
        }

        /// <summary>
        /// Returns the interface so that callers do not depend on the concrete class.
        /// </summary>
        public static ITrackerPane CreateInstance(ExplorerWrapper oExpWrapper)
        {
            return new TrackerPane(oExpWrapper);
        }

        /// <summary>
        /// The token is fetched first, and GetToken may prompt a login. When no token is obtained,
        /// nothing loads and the pane stays hidden. Otherwise both branches below make the pane
        /// visible, whether they load the tracker URL or the fallback notice.
        /// </summary>
        public void Show()
        {
            var sToken = GetToken();
            if (!string.IsNullOrEmpty(sToken))
            {
                if (m_oBrowser != null && m_oTaskPane != null)
                {
                    string sExtra;
                    // sExtra is not used here; only the URL decides which branch runs.
                    var sUrl = pelveVioEMMCommon.TrackerUrls.GetStartUrl(pelveVioEMMCommon.ConnectionMgr.CurrentServer, out sExtra);
                    if (!string.IsNullOrEmpty(sUrl))
                    {
                        m_oBrowser.ShowPage(sUrl, sToken);
                        m_oTaskPane.Visible = true;
                    }
                    else
                    {
                        // An empty or null URL means the tracker address is not configured, so the
                        // static notice page is shown instead.
                        TrackerPaneHelper.ShowHTML(m_oBrowser);
                        m_oTaskPane.Visible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Property of TrackerPane width.
        /// </summary>
        public int Width => m_oTaskPane?.Width ?? 200;

        /// <summary>
        /// Property of TrackerPane visibility.
        /// </summary>
        public bool Visible => m_oTaskPane?.Visible ?? false;

        /// <summary>
        /// Only asks the browser to uninitialize and ignores any exception it throws; the controls
        /// and pane are still released later by Dispose.
        /// </summary>
        public void UnInitialize()
        {
            try
            {
                m_oBrowser?.UnInitialize();
            }
            catch (System.Exception)
            {
                // ignore
            }
        }

        /// <summary>
        /// The call is skipped until the browser reports a loaded document, because the JavaScript
        /// function exists only once the page is loaded.
        /// </summary>
        public void SetDefaultFolderForTracker(string libraryId, string folderId)
        {
            try
            {
                if (m_oBrowser != null && m_oBrowser.DocumentLoaded)
                {
                    // If either id is null or empty, the object is still sent with its default
                    // field values and without the "ok" status, which lets the page tell a valid
                    // folder from a missing one.
                    var folder = new WorkPane.TrackerDefaultFolder();
                    if (!string.IsNullOrEmpty(libraryId) && !string.IsNullOrEmpty(folderId))
                    {
                        folder.library_id = libraryId;
                        folder.folder_id = folderId;
                        folder.status = "ok";
                    }

                    // Newtonsoft uses the member names as JSON keys, so the page receives keys
                    // such as library_id, folder_id and status.
                    string sFolderInJSON = Newtonsoft.Json.JsonConvert.SerializeObject(folder);
                    // Calls window.setDefaultFolder with the JSON text as its single argument.
                    m_oBrowser?.CallJavascriptFunction("window", "setDefaultFolder", sFolderInJSON);
                }
            }
            catch (System.Exception ex)
            {
                // Failures are logged as critical and not rethrown, so a script error does not
                // reach the caller.
                WProdCloudLog.PublishException(ExceptionType.Critical, ex, ex.ToString());
            }
        }

        /// <summary>
        /// This function is used to refresh the Tracker pane page.
        /// </summary>
        public virtual void RefreshPage()
        {
            // Unlike Show, this method does not call GetToken or log in, and it does not change
            // whether the pane is visible; it only reloads the content of an existing browser.
            var oBrowser = m_oBrowser;
            var oServer = pelveVioEMMCommon.ConnectionMgr.CurrentServer;

            if (oServer != null && oBrowser != null)
            {
                // The server's current token is used as it stands and may be null when the server
                // holds none.
                var sToken = oServer.Token?.ToString();
                string sExtra;
                var sTrackerUrl = pelveVioEMMCommon.TrackerUrls.GetStartUrl(oServer, out sExtra);
                if (!string.IsNullOrEmpty(sTrackerUrl))
                {
                    if (oBrowser != null)
                    {
                        oBrowser.ShowPage(sTrackerUrl, sToken);
                    }
                }
                else
                {
                    // Same fallback as in Show: a missing start URL leads to the static notice
                    // page.
                    TrackerPaneHelper.ShowHTML(oBrowser);
                }
            }
        }

        /// <summary>
        /// A null or empty list, a missing pane or browser, or a page that has not finished loading
        /// all make this call do nothing.
        /// </summary>
        public void RefreshTrackers(List<string> trackerIdsToRefresh)
        {
            try
            {
                if ((trackerIdsToRefresh != null) && (trackerIdsToRefresh.Count > 0) && m_oTaskPane != null &&
                    m_oBrowser != null && m_oBrowser.DocumentLoaded)
                {
                    // The list is wrapped so that the JSON takes the form of an object with a
                    // tracker_ids array.
                    var value = new WorkPane.TrackerIdsToRefresh { tracker_ids = trackerIdsToRefresh };
                    string trackerIdsInJSON = Newtonsoft.Json.JsonConvert.SerializeObject(value);
                    // Calls window.wsResetBrowseDialog with the serialized id list.
                    m_oBrowser?.CallJavascriptFunction("window", "wsResetBrowseDialog", trackerIdsInJSON);
                }
            }
            catch (System.Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.Critical, ex, ex.ToString());
            }
        }

        #region Private Methods

        /// <summary>
        /// Asks for a token without forcing a refresh. If none comes back, it logs in and retries
        /// once. If that retry also fails, it logs an error and returns the null or empty value,
        /// which Show treats as a reason not to display anything.
        /// </summary>
        private string GetToken()
        {
            var sToken = pelveVioEMMCommon.ConnectionMgr.GetToken(false);

            if (string.IsNullOrEmpty(sToken))
            {
                // Try to login first
                pelveVioEMMCommon.ConnectionMgr.Login();
                sToken = pelveVioEMMCommon.ConnectionMgr.GetToken(false);

                if (string.IsNullOrEmpty(sToken))
                {
                    Log.Error("Failed to get auth token");
                }
            }

            return sToken;
        }

        /// <summary>
        /// Height is always the window height. Width is the stored preference when that is
        /// non-zero. Otherwise it is a fifth of the window width, or a fifth of the screen working
        /// area when the window width is not positive, with a floor of 100. For example, a
        /// 1600-pixel window gives 320 and a 400-pixel window gives 80, which is raised to 100. A
        /// non-zero preference is used unchanged, even when it is below 100.
        /// </summary>
        private Area GetAreaFromHandle(IntPtr hWindow)
        {
            var rect = UnManagedMethodsWrapper.GetWindowRect(hWindow);
            var iHeight = rect.Bottom - rect.Top;

            var iWidth = Preferences.TrackerPane.Width;
            if (iWidth == 0)
            {
                iWidth = rect.Right - rect.Left;
                if (iWidth > 0)
                {
                    iWidth = iWidth / 5;
                }
                else
                {
                    iWidth = SystemInformation.WorkingArea.Width / 5;
                }

                if (iWidth < 100)
                {
                    iWidth = 100;
                }
            }

            return new Area(iWidth, iHeight);
        }

        #endregion // Private Methods

        #region IDisposable Support

        /// <summary>
        /// Runs only for managed disposal and when the base class flag bDisposed is not yet set. It
        /// releases the script handler first, then the browser, then its container and finally the
        /// task pane that hosts the container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (!bDisposed)
                {
                    SafeDispose(m_oScriptHandler);
                    SafeDispose(m_oBrowser);
                    SafeDispose(m_oContainerControl);
                    SafeDispose(m_oTaskPane);
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Builds and displays the fallback page that is shown when no tracker URL is available; it is
    /// used through its static methods only.
    /// </summary>
    public class TrackerPaneHelper
    {
        protected TrackerPaneHelper()
        {
        }

        /// <summary>
        /// Static HTML page with inline CSS and an SVG logo, and a {0} placeholder in the inner div
        /// for the message. The placeholder is filled with string.Replace rather than
        /// string.Format, because the braces in the CSS would make Format throw a FormatException.
        /// </summary>
        protected static string s_sHTMLTemplate { get; set; } =
            @"<html lang = ""en"">" +
            @"<head><title>daldaTia Tracker</title><style>body, html {height: 100%;width: 100%;position: relative;background-color: rgb(250,250,250);font-family: ""OpenSans-Regular"",sans-serif;}.logo {position: fixed;top: 15%;left: 50%;transform: translate(-50%,-50%);text-align: center;width: 320px;}</style></head>" +
            @"<body><div class=""logo""><svg viewBox = ""0 0 249 59"" fill=""none"" xmlns=""http://www.w3.org/2000/svg"">" +
            @"<path fillRule = ""evenodd"" clipRule=""evenodd"" d=""M12.423 6.30313C33.3968 -1.40321 80.362 29.9218 48.8002 44.295C36.8242 49.749 21.152 50.2019 12.9706 38.6279C7.74175 31.231 2.92396 10.1624 12.423 6.30313"" fill=""#92DEFF"" />" +
            @"<path fillRule = ""evenodd"" clipRule=""evenodd"" d=""M37.485 5.96788C34.5172 5.52011 31.7086 5.67996 29.1056 6.34506C28.7064 6.44742 28.3138 6.56567 27.924 6.6914C41.7028 10.3515 55.9455 20.2934 58.6662 30.0993C58.8551 29.8721 59.0399 29.6426 59.2161 29.4094C60.0367 28.3237 60.7179 27.1772 61.2338 25.9736C64.4709 17.6414 45.4109 7.1644 37.485 5.96788"" fill=""#6778F2"" />" +
            @"<path fillRule = ""evenodd"" clipRule=""evenodd"" d=""M29.1056 6.34525C21.9072 8.18536 16.284 13.8908 13.2382 21.2994C2.15466 48.2558 46.7677 45.8786 59.2161 29.4096C57.0226 19.7201 42.7124 9.74365 29.1056 6.34525"" fill=""#3B69F2"" />" +
            @"<path fillRule = ""evenodd"" clipRule=""evenodd"" d=""M40.2294 19.1179C38.5212 19.1179 36.9815 19.8452 35.9096 21.0024C34.8372 19.8452 33.2975 19.1179 31.5893 19.1179C28.3574 19.1179 25.7283 21.719 25.7283 24.9164V32.0263H28.81V24.9164C28.81 23.4002 30.0567 22.1667 31.5893 22.1667C33.1218 22.1667 34.3685 23.4002 34.3685 24.9164V32.0263H37.4502V24.9164C37.4502 23.4002 38.6969 22.1667 40.2294 22.1667C41.762 22.1667 43.0087 23.4002 43.0087 24.9164V32.0263H46.0899V24.9164C46.0899 21.719 43.4608 19.1179 40.2294 19.1179"" fill=""white"" />" +
            @"<path fillRule = ""evenodd"" clipRule=""evenodd"" d=""M24.3386 14.775C25.5754 14.775 26.5642 15.7537 26.5642 16.9774C26.5642 18.1734 25.5754 19.1521 24.3386 19.1521C23.1292 19.1521 22.1404 18.1734 22.1404 16.9774C22.1404 15.7537 23.1292 14.775 24.3386 14.775"" fill=""white"" />" +
            @"<path fillRule = ""evenodd"" clipRule=""evenodd"" d=""M71.7601 10.4115H73.5992V17.7182H71.7601V10.4115Z"" fill=""black"" fillOpacity=""0.85"" />" +
            @"<path fillRule = ""evenodd"" clipRule=""evenodd"" d=""M86.6768 17.718H84.7361V11.4349L81.7835 17.718H80.3152L77.3625 11.4349V17.718H75.4218V6.97786H77.2779L81.0578 14.7295L84.8207 6.97786H86.6768V17.718Z"" fill=""black"" fillOpacity=""0.85"" />" +
            @"<path fillRule = ""evenodd"" clipRule=""evenodd"" d=""M94.0005 13.8282C94.0005 12.4929 93.0891 11.3576 91.6719 11.3576C90.2881 11.3576 89.3768 12.4929 89.3768 13.8282C89.3768 15.1636 90.2881 16.2989 91.6719 16.2989C93.0891 16.2989 94.0005 15.1636 94.0005 13.8282V13.8282ZM95.8396 9.93859V17.7179H94.0004V16.6662C93.511 17.451 92.4816 17.9184 91.5708 17.9184C89.1742 17.9184 87.5377 16.032 87.5377 13.8282C87.5377 11.6245 89.1742 9.73808 91.5708 9.73808C92.4816 9.73808 93.511 10.2055 94.0004 10.9902V9.93859H95.8396Z"" fill=""black"" fillOpacity=""0.85"" />" +
            @"<path fillRule = ""evenodd"" clipRule=""evenodd"" d=""M96.9397 9.93855H98.7789V11.0238C99.2683 10.1891 100.18 9.73804 101.344 9.73804C102.474 9.73804 103.267 10.1386 103.706 10.7901C104.094 11.3744 104.212 12.0255 104.212 13.0939V17.7178H102.373V13.6945C102.373 12.3592 101.985 11.3407 100.669 11.3407C99.3864 11.3407 98.7789 12.3592 98.7789 13.6945V17.7178H96.9397V9.93855Z"" fill=""black"" fillOpacity=""0.85"" />" +
            @"<path fillRule = ""evenodd"" clipRule=""evenodd"" d=""M111.577 13.8282C111.577 12.4929 110.665 11.3576 109.248 11.3576C107.864 11.3576 106.953 12.4929 106.953 13.8282C106.953 15.1636 107.864 16.2989 109.248 16.2989C110.665 16.2989 111.577 15.1636 111.577 13.8282V13.8282ZM113.416 9.93859V17.7179H111.577V16.6662C111.087 17.451 110.058 17.9184 109.147 17.9184C106.75 17.9184 105.114 16.032 105.114 13.8282C105.114 11.6245 106.75 9.73808 109.147 9.73808C110.058 9.73808 111.087 10.2055 111.577 10.9902V9.93859H113.416Z"" fill=""black"" fillOpacity=""0.85"" />" +
            @"<path fillRule = ""evenodd"" clipRule=""evenodd"" d=""M116.116 13.8282C116.116 15.1636 117.027 16.2989 118.41 16.2989C119.828 16.2989 120.739 15.1636 120.739 13.8282C120.739 12.4929 119.828 11.3576 118.41 11.3576C117.027 11.3576 116.116 12.4929 116.116 13.8282V13.8282ZM122.579 18.102C122.579 20.7064 120.992 21.808 118.377 21.808C115.762 21.808 114.513 20.2221 114.411 18.6026H116.268C116.369 19.4374 117.044 20.189 118.377 20.189C119.845 20.189 120.739 19.5711 120.739 18.102V16.6662C120.25 17.451 119.221 17.9184 118.309 17.9184C115.913 17.9184 114.277 16.032 114.277 13.8282C114.277 11.6245 115.913 9.73808 118.309 9.73808C119.221 9.73808 120.25 10.2055 120.739 10.9902V9.93859H122.579V18.102Z"" fill=""black"" fillOpacity=""0.85"" />" +
            @"<path fillRule = ""evenodd"" clipRule=""evenodd"" d=""M125.312 13.0269H129.16C129.16 11.9416 128.367 11.2574 127.253 11.2574C126.173 11.2574 125.312 11.8753 125.312 13.0269V13.0269ZM125.295 14.3791C125.312 15.4976 125.869 16.3992 127.354 16.3992C128.4 16.3992 128.788 15.9318 129.025 15.3807H130.881C130.628 16.7165 129.362 17.9182 127.354 17.9182C124.705 17.9182 123.422 15.9486 123.422 13.828C123.422 11.4911 124.823 9.73837 127.303 9.73837C129.345 9.73837 130.948 11.2574 130.948 13.2443C130.948 13.5111 130.948 13.8785 130.864 14.3791H125.295Z"" fill=""black"" fillOpacity=""0.85"" />" +
            @"<path fillRule = ""evenodd"" clipRule=""evenodd"" d=""M72.6727 6.97777C73.3209 6.97777 73.8391 7.4905 73.8391 8.13176C73.8391 8.75853 73.3209 9.27172 72.6727 9.27172C72.0392 9.27172 71.5205 8.75853 71.5205 8.13176C71.5205 7.4905 72.0392 6.97777 72.6727 6.97777"" fill=""black"" fillOpacity=""0.85"" />" +
            @"<path d = ""M77.4775 43.6292H80.0421L85.0478 28.2107L90.0225 43.6292H92.5871L100.065 22H96.3259L91.3511 37.4185L86.3455 22H83.7191L78.7135 37.4185L73.7388 22H70L77.4775 43.6292Z"" fill=""black"" fillOpacity=""0.85"" />" +
            @"<path d = ""M98.2674 36.4298C98.2674 40.4775 101.265 44 105.838 44C110.472 44 113.47 40.4775 113.47 36.4298C113.47 32.3511 110.472 28.8595 105.838 28.8595C101.265 28.8595 98.2674 32.382 98.2674 36.4298ZM101.635 36.4298C101.635 33.9579 103.304 31.8567 105.838 31.8567C108.402 31.8567 110.102 33.9579 110.102 36.4298C110.102 38.9017 108.402 41.0028 105.838 41.0028C103.304 41.0028 101.635 38.9017 101.635 36.4298Z"" fill=""black"" fillOpacity=""0.85"" />" +
            @"<path d = ""M120.279 43.6292V37.4185C120.279 33.8034 121.854 32.1966 124.728 32.1966C125.253 32.1966 125.531 32.2275 126.057 32.3511V29.2612C125.717 29.1067 125.253 29.0449 124.728 29.0449C122.812 29.0449 120.927 30.2191 120.279 31.5477V29.2303H116.911V43.6292H120.279Z"" fill=""black"" fillOpacity=""0.85"" />" +
            @"<path d = ""M131.956 43.6292V37.2949L137.24 43.6292H141.442L135.448 36.4298L141.442 29.2303H137.24L131.956 35.5955V22H128.588V43.6292H131.956Z"" fill=""black"" fillOpacity=""0.85"" />" +
            @"<path d = ""M155.131 25.1826V43.6292H158.684V25.1826H164.061V22H149.785V25.1826H155.131Z"" fill=""black"" fillOpacity=""0.85"" />" +
            @"<path d = ""M165.601 43.6292V37.4185C165.601 33.8034 167.177 32.1966 170.05 32.1966C170.576 32.1966 170.854 32.2275 171.379 32.3511V29.2612C171.039 29.1067 170.576 29.0449 170.05 29.0449C168.135 29.0449 166.25 30.2191 165.601 31.5477V29.2303H162.233V43.6292H165.601Z"" fill=""black"" fillOpacity=""0.85"" />" +
            @"<path d = ""M172.226 36.4298C172.226 40.4775 175.254 44 179.61 44C181.279 44 183.164 43.1039 184.06 41.6826V43.6292H187.428V29.2303H184.06V31.177C183.164 29.7556 181.279 28.8595 179.61 28.8595C175.254 28.8595 172.226 32.382 172.226 36.4298ZM175.594 36.4298C175.594 33.9579 177.262 31.8567 179.796 31.8567C182.36 31.8567 184.06 33.9579 184.06 36.4298C184.06 38.9017 182.36 41.0028 179.796 41.0028C177.262 41.0028 175.594 38.9017 175.594 36.4298Z"" fill=""black"" fillOpacity=""0.85"" />" +
            @"<path d = ""M190.905 36.4298C190.905 40.3539 193.408 44 198.105 44C202.307 44 204.47 41.6826 204.933 38.6854H201.565C201.102 40.1376 200.329 41.0028 198.352 41.0028C195.478 41.0028 194.273 38.9017 194.273 36.4298C194.273 33.9888 195.509 31.8567 198.135 31.8567C200.484 31.8567 201.318 32.9382 201.534 34.4831H204.902C204.655 31.7022 202.77 28.8595 198.074 28.8595C193.408 28.8595 190.905 32.5365 190.905 36.4298Z"" fill=""black"" fillOpacity=""0.85"" />" +
            @"<path d = ""M211.798 43.6292V37.2949L217.082 43.6292H221.284L215.29 36.4298L221.284 29.2303H217.082L211.798 35.5955V22H208.43V43.6292H211.798Z"" fill=""black"" fillOpacity=""0.85"" />" +
            @"<path d = ""M221.261 36.4298C221.261 40.3539 223.609 44 228.46 44C232.168 44 234.424 41.7444 234.918 39.3034H231.519C231.087 40.3539 230.345 41.1882 228.46 41.1882C225.772 41.1882 224.691 39.5196 224.691 37.4494H234.887C235.042 36.4916 235.042 35.8427 235.042 35.3483C235.042 31.6713 232.106 28.8595 228.368 28.8595C223.825 28.8595 221.261 32.1039 221.261 36.4298ZM224.722 34.9466C224.722 32.7837 226.359 31.6713 228.275 31.6713C230.314 31.6713 231.766 32.9382 231.766 34.9466H224.722Z"" fill=""black"" fillOpacity=""0.85"" />" +
            @"<path d = ""M242.064 43.6292V37.4185C242.064 33.8034 243.639 32.1966 246.513 32.1966C247.038 32.1966 247.316 32.2275 247.842 32.3511V29.2612C247.502 29.1067 247.038 29.0449 246.513 29.0449C244.597 29.0449 242.712 30.2191 242.064 31.5477V29.2303H238.696V43.6292H242.064Z"" fill=""black"" fillOpacity=""0.85"" />" +
            @"</svg><div>{0}</div ></div></body></html>";

        /// <summary>
        /// Shows the template with a fixed message saying that the tracker service URL is not
        /// configured. A null browser is ignored, and any exception is logged instead of thrown.
        /// </summary>
        public static void ShowHTML(IWWorkPaneUserControl oBrowser)
        {
            try
            {
                if (oBrowser != null)
                {
                    var message = "Tracker service url is not configured on this computer. Please contact your system administrator";
                    // Replace substitutes every {0} in the template; the template contains only
                    // the one in the message div.
                    oBrowser.ShowHtml(s_sHTMLTemplate.Replace("{0}", message));
                }
            }
            catch (System.Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.Critical, ex, ex.ToString());
            }
        }

        /// <summary>
        /// Same as the fixed-message overload, but the caller supplies the text. A null sMessage
        /// makes Replace remove the placeholder, which leaves the message div empty.
        /// </summary>
        public static void ShowHTML(IWWorkPaneUserControl oBrowser, string sMessage)
        {
            try
            {
                if (oBrowser != null)
                {
                    oBrowser.ShowHtml(s_sHTMLTemplate.Replace("{0}", sMessage));
                }
            }
            catch (System.Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.Critical, ex, ex.ToString());
            }
        }
    }
}
