/*
 * Hosts a browser user control inside an Outlook custom task pane docked to the right of an
 * explorer window, and drives that browser either by loading a start URL with a token or by
 * calling named JavaScript functions in the loaded page. The protected constructor sizes the pane
 * from the explorer window, creates the pane, container and browser if needed, and builds the
 * script handler. PopBrowser and PushBrowser move the browser out of and back into the container,
 * dropping and rebuilding the script handler and the repair-event hook in step. Static helpers
 * build start URLs from the current server and forward token refreshes and server changes to every
 * active explorer wrapper. Disposal releases only the task pane, once.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools;
using iwForms;
using pelveVioEMMCommon;
using daldaTia.IWInterfaces;
using daldaTia.iwObjects;
using System.Windows.Forms;
using daldaTia.Utilities;
using Microsoft.Office.Core;
using Newtonsoft.Json;

namespace teldeRa
{
    /// <summary>
    /// Read-only size and visibility exposed with fixed dispatch ids 1 to 3, so late-bound COM
    /// callers can reach them by id.
    /// </summary>
    public interface IWorkPane
    {
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        Int32 Height { get; }
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        bool Visible { get; }
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        Int32 Width { get; }
    }
    public class WorkPane : IWorkPane, IDisposable, IWorkPaneAutomation
    {
        /// <summary>
        /// Left null if the constructor fails before assignment; Visible, Height and Width read it
        /// without a null check.
        /// </summary>
        protected Microsoft.Office.Tools.CustomTaskPane _taskPane = null;
        /// <summary>
        /// Holds a reference to the browser, so PopBrowser disposes it before handing the browser
        /// out, and PushBrowser builds a new one for the incoming browser.
        /// </summary>
        protected EMMScriptHandler m_oEMMScriptHandler = null;
        /// <summary>
        /// Null between PopBrowser and PushBrowser and after the public constructor, which is why
        /// most members below use null checks or ?. on it.
        /// </summary>
        private IWWorkPaneUserControl m_oBrowser;
        /// <summary>
        /// Readonly and assigned only by the protected constructor; the public constructor leaves
        /// it null, which GetArea checks for.
        /// </summary>
        protected readonly WWorkPaneContainerControl m_oContainerControl;
        private readonly ExplorerWrapper m_oExplorerWrapper;
        /// <summary>
        /// Guards Dispose(bool) so the task pane is disposed at most once.
        /// </summary>
        private bool bDisposed;

        /// <summary>
        /// Passes a null pane so the constructor creates and registers a new one for this explorer.
        /// </summary>
        public static WorkPane CreateInstance(ExplorerWrapper oExp, WorkPaneContext paneContext, IWWorkPaneUserControl oBrowser)
        {
            return new WorkPane(oExp, paneContext, oBrowser, null);
        }

        public WorkPaneContext PaneContext { get; private set; }

        /// <summary>
        /// Wraps an existing pane without a browser, container or explorer, so browser-dependent
        /// members such as GetURL, SetFocus and RefreshPage do nothing on such an instance.
        /// </summary>
        public WorkPane(Microsoft.Office.Tools.CustomTaskPane taskPane, WorkPaneContext paneContext)
        {
            _taskPane = taskPane;
            this.PaneContext = paneContext;
        }

        /// <summary>
        /// Steps run in order: measure the explorer window, create the container, register a pane
        /// for it, create the browser at the measured size, then dock and size the pane. Any
        /// exception is logged as FATAL and every field assigned after the failing step, including
        /// the readonly ones, keeps its default null.
        /// </summary>
        protected WorkPane(ExplorerWrapper oExp, WorkPaneContext paneContext, IWWorkPaneUserControl oBrowser, Microsoft.Office.Tools.CustomTaskPane oWorkPaneForm)
        {
            try
            {
                IntPtr hWindow = oExp.Handle;
                Area area = GetWorkPaneArea(hWindow);
                WWorkPaneContainerControl container = new WWorkPaneContainerControl();

                if (oWorkPaneForm == null)
                {
                    // The container, not the browser, is what the pane hosts; the browser is added
                    // into it below.
                    oWorkPaneForm = CustomTaskPanes.Instance.Add(container, daldaTia.Common.Properties.LocalizableResources.labelFilingTaskPane, oExp.Explorer);
                }
                if (oBrowser == null)
                {
                    oBrowser = WWorkPaneUserControl.CreateWorkPaneUserControl(ConnectionMgr.CurrentServer, area.Width, area.Height, hWindow);
                    // Only a browser created here is hooked; a supplied browser is added without
                    // this subscription.
                    oBrowser.OnRepairControl += OBrowser_OnRepairControl;
                }                

                container.AddControl(oBrowser);

                if (oWorkPaneForm != null)
                {
                    oWorkPaneForm.DockPosition = MsoCTPDockPosition.msoCTPDockPositionRight;
                    oWorkPaneForm.Width = area.Width;
                    oWorkPaneForm.DockPosition = MsoCTPDockPosition.msoCTPDockPositionRight;
                    // NoChange keeps the pane docked on the right, with the width taken from
                    // GetWorkPaneArea.
                    oWorkPaneForm.DockPositionRestrict = MsoCTPDockPositionRestrict.msoCTPDockPositionRestrictNoChange;
                    // The script handler exists only when a pane exists, so SendMessage is a no-op
                    // otherwise.
                    m_oEMMScriptHandler = new EMMScriptHandler(oBrowser, oExp);
                }
				
                _taskPane = oWorkPaneForm;
                m_oBrowser = oBrowser;
                m_oContainerControl = container;
                m_oExplorerWrapper = oExp;
                this.PaneContext = paneContext;
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(daldaTia.Utilities.ExceptionType.FATAL, ex, ex.Message);
            }
        }

        /// <summary>
        /// Repairs through whichever explorer is current at the time of the event, not through the
        /// explorer this pane was built for.
        /// </summary>
        private void OBrowser_OnRepairControl(object sender, EventArgs e)
        {
            ExplorerWrapper oExp = ActiveExplorers.CurrentExplorerWrapper;

            if (oExp != null)
            {
                oExp.WorkPaneMgr?.RepairControl();
            }
        }

        /// <summary>
        /// Detaches the browser so it can be hosted elsewhere: the script handler goes first
        /// because it references the browser, then the repair hook is removed so this pane stops
        /// reacting to it. If no browser is held, removing the hook throws, the exception is
        /// logged, and null is returned.
        /// </summary>
        public virtual IWWorkPaneUserControl PopBrowser()
        {
            IWWorkPaneUserControl oBrowser = null;

            try
            {
                m_oEMMScriptHandler?.Dispose();
                m_oEMMScriptHandler = null;
                
                oBrowser = m_oBrowser;
                oBrowser.OnRepairControl -= OBrowser_OnRepairControl;

                if (oBrowser is Control)
                {
                    m_oContainerControl.RemoveControl();
                }
                m_oBrowser = null;
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(daldaTia.Utilities.ExceptionType.FATAL, ex, ex.Message);
            }
            return oBrowser;
        }

        /// <summary>
        /// Counterpart of PopBrowser: a browser that is not a Control is ignored and not stored.
        /// The new script handler uses the explorer captured by the constructor.
        /// </summary>
        public virtual void PushBrowser(IWWorkPaneUserControl oBrowser)
        {
            try
            {
                Control oControl = oBrowser as Control;
                if (oControl != null)
                {
                    this.m_oBrowser = oBrowser;
                    m_oContainerControl.Controls.Add(oControl);
                    m_oEMMScriptHandler = new EMMScriptHandler(oBrowser, m_oExplorerWrapper);
                    oBrowser.OnRepairControl += OBrowser_OnRepairControl;
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(daldaTia.Utilities.ExceptionType.FATAL, ex, ex.Message);
            }
        }

        #region IWorkPane Members

        public virtual bool Visible
        {
            get { return _taskPane.Visible; }
        }

        public Int32 Height
        {
            get { return _taskPane.Height; }
        }

        public int Width
        {
            get { return _taskPane.Width; }
        }

        /// <summary>
        /// Returns null when no browser is hosted.
        /// </summary>
        public virtual string GetURL()
        {
            return m_oBrowser?.GetURL();
        }

        /// <summary>
        /// After showing the pane, the browser height is matched to the pane height.
        /// </summary>
        public virtual void SetVisible()
        {
            if (_taskPane != null)
            {
                _taskPane.Visible = true;
                if (m_oBrowser != null)
                {
                    m_oBrowser.Height = _taskPane.Height;
                }
            }
        }

        /// <summary>
        /// The Documents context builds the URL locally with undocked "false"; any other context
        /// asks TrackerUrls. When no URL results, only the Tracker context falls back to static
        /// HTML; other contexts leave the page unchanged. The token may be null and is passed on as
        /// is.
        /// </summary>
        public virtual void RefreshPage()
        {
            IWWorkPaneUserControl oBrowser = m_oBrowser;
            IWDaldaTiaServer server = ConnectionMgr.CurrentServer;

            if (server != null && oBrowser != null)
            {
                string token = server?.Token?.ToString();
                string sUrl;

                if (this.PaneContext == WorkPaneContext.Documents)
                {
                    sUrl = WorkPane.GetStartUrl(server, "false");
                }
                else
                {
                    string trackerPortalUrl;
                    sUrl= TrackerUrls.GetStartUrl(server, out trackerPortalUrl);
                }

                if (!string.IsNullOrEmpty(sUrl))
                {
                    // refresh browser
                    if (oBrowser != null)
                    {
                        oBrowser.ShowPage(sUrl, token);
                    }
                }
                else if (this.PaneContext == WorkPaneContext.Tracker)
                {
                    TrackerPaneHelper.ShowHTML(oBrowser);
                }

            }
        }

        /// <summary>
        /// Acts only in the Documents context and needs both a URL and a token. The URL carries
        /// restored=true, and the browser updates its token without navigating.
        /// </summary>
        public virtual void OnRefreshToken()
        {
            IWWorkPaneUserControl oBrowser = m_oBrowser;
            IWDaldaTiaServer server = ConnectionMgr.CurrentServer;

            if (server != null && oBrowser != null)
            {
                // only if in document workspace.
                if (this.PaneContext == WorkPaneContext.Documents)
                {
                    string token = server?.Token?.ToString();
                    string sUrl = WorkPane.GetStartUrl(server, "false", true /*restored*/);

                    if (!string.IsNullOrEmpty(sUrl) && !string.IsNullOrEmpty(token))
                    {
                        // refresh token directly. (no navigation)
                        oBrowser.OnRefreshToken(sUrl, token);
                    }
                }
            }
        }

        /// <summary>
        /// Fetches a token once and hands it to no one directly; each explorer wrapper reads it
        /// again through its own pane. An exception from any wrapper ends the loop and is logged as
        /// ERROR.
        /// </summary>
        public static void RefreshToken()
        {
            string token = ConnectionMgr.GetToken(true);

            // if no token, no need to do anything, just return
            if (string.IsNullOrEmpty(token)) return;

            try
            {
                ActiveExplorers oExps = ActiveExplorers.Instance;
                if (oExps != null)
                {
                    foreach (KeyValuePair<Int32, ExplorerWrapper> OTP in oExps)
                    {
                        OTP.Value.OnRefreshToken();
                    }
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(daldaTia.Utilities.ExceptionType.ERROR, ex, "RefreshToken:Exception");
            }
        }
        /// <summary>
        /// Screen rectangle of the container window; an all-zero RECT when the pane is hidden or
        /// there is no container.
        /// </summary>
        public virtual RECT GetArea()
        {
            RECT rctContainer = new RECT();
            if (Visible && m_oContainerControl != null)
            {
                UnManagedMethods.GetWindowRect(m_oContainerControl.Handle, ref rctContainer);
            }

            return rctContainer;
        }

        public virtual void SetFocus(bool bFocussed)
        {
            m_oBrowser?.SetFocus(bFocussed);
        }

        public void UninitializeBrowser()
        {
            m_oBrowser?.UnInitialize();
        }

        public virtual void Hide()
        {
            try
            {
                if (_taskPane != null)
                {
                    _taskPane.Visible = false;
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(daldaTia.Utilities.ExceptionType.FATAL, ex, ex.Message);
            }
        }
        #endregion

        // Class used to send input parameters.
        public class InputParameters
        {
            /// <summary>
            /// JsonConvert writes these public properties under their declared lowercase names, so
            /// the names form the JSON read by wsResetBrowseDialog.
            /// </summary>
            public string mode { get; private set; } = "emm";
            public string host { get; private set; } = "outlook";
            /// <summary>
            /// The inverse of the docked flag as a string: docked true gives "false".
            /// </summary>
            public string undocked { get; private set; }
            /// <summary>
            /// Taken straight from config and may be empty here, unlike GetStartUrl, which falls
            /// back to the OS UI language.
            /// </summary>
            public string locale { get; private set; } = ConfigFileReader.WebLocale;
            public string extensions { get; private set; } = "true";
            public string protocol { get; private set; } = "chromium";
            public string desktop_filing { get; private set; } = "true";
            /// <summary>
            /// Set true only by the docked-only constructor used by ResetDockMenu.
            /// </summary>
            public bool restored { get; private set; } = false;

            // any additional path to navigate to inside the above root path.
            public TaskPanelActionHandler.StartObject start_object { get; private set; } = null;

            /// <summary>
            /// Used for start-location navigation: carries the start object and leaves restored
            /// false.
            /// </summary>
            public InputParameters(TaskPanelActionHandler.StartObject startObj, bool docked)
            {
                undocked = docked? "false" : "true";
                start_object = startObj;
            }

            /// <summary>
            /// Leaves start_object null and marks the request as restored.
            /// </summary>
            public InputParameters(bool docked)
            {
                undocked = docked ? "false" : "true";
                restored = true;
            }

            /// <summary>
            /// With default settings a null start_object is written as null rather than omitted.
            /// </summary>
            public string ToJson()
            {
                return JsonConvert.SerializeObject(this);
            }
        }
        /// <summary>
        /// Same as the full overload with restored false.
        /// </summary>
        public static string GetStartUrl(IWDaldaTiaServer server, string sUndocked)
        {
            return GetStartUrl(server, sUndocked, false);
        }
        /// <summary>
        /// Locale comes from config or else the OS UI language. The prefix is RestHostUrl with all
        /// trailing slashes trimmed plus WebUrlPrefix; for example "h//" and "/w" give "h/w", and a
        /// null RestHostUrl leaves just WebUrlPrefix. With no server or an empty prefix the method
        /// returns null.
        /// </summary>
        public static string GetStartUrl(IWDaldaTiaServer server, string sUndocked, bool restored)
        {
            string sUrl = null;
            string sLocale = !string.IsNullOrEmpty(ConfigFileReader.WebLocale) ? ConfigFileReader.WebLocale : Locale.GetUserDefaultUILanguageName();

            string prefix = (server != null) ? server.RestHostUrl?.TrimEnd('/') + server.WebUrlPrefix : string.Empty;
            if (!string.IsNullOrEmpty(prefix))
            {
                // userId, customerId and restored are then appended in that order, each only when
                // it has a value.
                sUrl = prefix + string.Format(Constants.DIALOGS_WORK_PANE_URL, sLocale, sUndocked);

                if (!string.IsNullOrEmpty(server?.LoginUserID))
	            {
                    sUrl += "&userId=" + server.LoginUserID;
	            }
                if (!string.IsNullOrEmpty(server?.CustomerID))
                {
                    sUrl += "&customerId=" + server.CustomerID;
                }

                if (restored)
                {
                    sUrl += "&restored=true";
                }
            }
            return sUrl;
        }

        /// <summary>
        /// Adds the start folder only when both the base URL and the folder id are non-empty;
        /// restored is always false here.
        /// </summary>
        public static string GetStartUrl(IWDaldaTiaServer server, string sUndocked, string strFolderID)
        {
            // get Start Url for the server
            string baseUrl = GetStartUrl(server, sUndocked);

            // if valid folder id is specified, add start folder id parameter to the url.
            if(!string.IsNullOrEmpty(baseUrl) && !string.IsNullOrEmpty(strFolderID))
            {
                baseUrl += "&start=" + strFolderID;
            }

            return baseUrl;
        }

        #region Internal and protected methods

        /// <summary>
        /// Full navigation with a token fetched with false, loading the workspace URL with the
        /// folder as start parameter.
        /// </summary>
        public virtual void NavigateToFolder(string strFolderID)
        {
            string sUrl = WorkPane.GetStartUrl(ConnectionMgr.CurrentServer, "false", strFolderID);
            string token = ConnectionMgr.GetToken(false);
            m_oBrowser?.ShowPage(sUrl, token);
        }

        /// <summary>
        /// The pane is shown before navigating, and start_location becomes the start parameter of
        /// the URL.
        /// </summary>
        public virtual void NavigateToStartLocation(string start_location)
        {
            // make sure pane is visible
            _taskPane.Visible = true;

            // navigate to the workspace root.
            string sBaseUrl = WorkPane.GetStartUrl(ConnectionMgr.CurrentServer, "false", start_location);
            string token = ConnectionMgr.GetToken(false);
            m_oBrowser?.ShowPage(sBaseUrl, token);
        }

        /// <summary>
        /// Does not navigate: the loaded page is asked to reset its browse dialog to the start
        /// object. If the page has not finished loading, the request is dropped without retry.
        /// </summary>
        public virtual void NavigateToStartLocation(TaskPanelActionHandler.StartObject start_object)
        {
            if (start_object != null)
            {
                // InputParameters.
                InputParameters inputParams = new InputParameters(start_object, true);

                // call the wsResetBrowseDialog method.
                IWWorkPaneUserControl oBrowser = m_oBrowser;
                if (oBrowser != null && oBrowser.DocumentLoaded && oBrowser != null)
                {
                    oBrowser.CallJavascriptFunction("window", "wsResetBrowseDialog", inputParams.ToJson());
                }
            }
        }

        /// <summary>
        /// Same page function as start-location navigation, but with no start object and restored
        /// set, so the page only resets its docked state.
        /// </summary>
        public virtual void ResetDockMenu()
        {
            // InputParameters.
            InputParameters inputParams = new InputParameters(true);

            // call the wsResetBrowseDialog method.
            IWWorkPaneUserControl oBrowser = m_oBrowser;
            if (oBrowser != null && oBrowser.DocumentLoaded && oBrowser != null)
            {
                oBrowser.CallJavascriptFunction("window", "wsResetBrowseDialog", inputParams.ToJson());
            }
        }

        #region File picker methods

        /// <summary>
        /// The JSON is passed unchanged as the argument of wsFilePickerCallBack and logged at debug
        /// level first.
        /// </summary>
        public virtual void ReturnFilePickerResponse(string sOutputParamsAsJson)
        {
            IWWorkPaneUserControl oBrowser = m_oBrowser;

            if (oBrowser != null)
            {
                Log.Debug("ReturnFilePickerResponse: " + sOutputParamsAsJson, 0);
                oBrowser.CallJavascriptFunction("window", "wsFilePickerCallBack", sOutputParamsAsJson);
            }
        }

        #endregion

        /// <summary>
        /// Routes the request to the current explorer's pane manager; a null start object does
        /// nothing.
        /// </summary>
        public static void NavigatePaneToStartLocation(TaskPanelActionHandler.StartObject start_object)
        {
            ExplorerWrapper oExpWrap = ActiveExplorers.CurrentExplorerWrapper;

            if (oExpWrap != null && start_object != null)
            {
                oExpWrap.WorkPaneMgr?.NavigateToStartLocation(start_object);
            }
        }

        /// <summary>
        /// The 500 ms sleep blocks the calling thread. If the server is offline, AutoLogin is
        /// attempted and its code and message are ignored; other add-ins are notified only when
        /// that login actually brought the server online. Panes are refreshed only if the server
        /// ends up online.
        /// </summary>
        public static void RefreshAllWorkPaneAndWorkDialogForNewServer(bool bNetwork = true)
        {
            // This is needed since there is new user details etc. notification coming from all controls
            System.Threading.Thread.Sleep(500);
            IWDaldaTiaServer server = ConnectionMgr.CurrentServer;
            if (server != null)
            {
                int Code = 0;
                string Message = string.Empty;

                if (server.IsConnected != IWEnumConnectionMode.IW_CM_ONLINE)
                {
                    server.AutoLogin(out Code, out Message);

                    if (server.IsConnected == IWEnumConnectionMode.IW_CM_ONLINE)
                    {
                        // Notify other add-ins (Viewer, DMS Notifier) that server mode has changed to online
                        // so that these add-ins can start synchronizing documents
                        ConnectionMgr.NotifyConnectivityChanged(server);
                    }
                }

                if (server.IsConnected == IWEnumConnectionMode.IW_CM_ONLINE)
                {
                    try
                    {
                        ActiveExplorers oExps = ActiveExplorers.Instance;
                        if (oExps != null)
                        {
                            foreach (KeyValuePair<Int32, ExplorerWrapper> OTP in oExps)
                            {
                                OTP.Value.RefreshWorkPaneAndWorkDialog();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        WProdCloudLog.PublishException(daldaTia.Utilities.ExceptionType.ERROR, ex, "RefreshAllWorkPaneAndWorkDialogForNewServer:Exception");
                    }
                }
            }
        }

        /// <summary>
        /// Dropped silently when there is no script handler, for example after PopBrowser.
        /// </summary>
        public virtual void SendMessage(string strJson)
        {            
            m_oEMMScriptHandler?.imSendMessage(strJson);
        }

        /// <summary>
        /// Height is the full explorer window height. A non-zero stored width preference is used as
        /// is; otherwise the width is a fifth of the window width, or of the screen working area
        /// when the window width is not positive, raised to at least 100. A 1600-pixel window gives
        /// 320; a 400-pixel window gives 80, raised to 100.
        /// </summary>
        private Area GetWorkPaneArea(IntPtr hWindow)
        {
            RECT rect = new RECT();
            UnManagedMethods.GetWindowRect(hWindow, ref rect);
            int height = rect.Bottom - rect.Top;

            int width = Preferences.WorkPane.Width;
            if (width == 0)
            {
                width = rect.Right - rect.Left;
                if (width > 0)
                {
                    width /= 5;
                }
                else
                {
                    width = SystemInformation.WorkingArea.Width / 5;
                }
                if (width < 100)
                {
                    width = 100;
                }
            }
            return new Area(width, height);
        }

        #endregion

        #region Refresh Folder Content in the workpane.

        // Class used to send tracker ids to refresh.
        public class TrackerIdsToRefresh
        {
            /// <summary>
            /// Serializes as an object with a single tracker_ids array.
            /// </summary>
            public List<string> tracker_ids { get; set; }
        }
        /// <summary>
        /// Only ids that pass WFolder.IsWellFormedIdString reach the page, where the raw id is the
        /// argument of wsRefreshCurrentView.
        /// </summary>
        public virtual void RefreshFolderContent(string folderId)
        {
            if (WFolder.IsWellFormedIdString(folderId))
            {
                // call the wsRefreshCurrentView javascript function.
                var oBrowser = m_oBrowser;
                if (oBrowser != null)
                {
                    Log.Debug("RefreshFolderContent: " + folderId, 0);
                    oBrowser.CallJavascriptFunction("window", "wsRefreshCurrentView", folderId);
                }
            }
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Defaults describe no library and no folder, with status "cancel".
        /// </summary>
        public class TrackerDefaultFolder
        {
            public string library_id { get; set; } = String.Empty;
            public string folder_id { get; set; } = String.Empty;
            public string status { get; set; } = "cancel";
        }

        /// <summary>
        /// Only the task pane is disposed here, whatever the flag; the browser, container and
        /// script handler are not touched.
        /// </summary>
        protected virtual void Dispose(bool bDispose)
        {
            if (!bDisposed)
            {
                SafeDispose(_taskPane);
                bDisposed = true;
            }
        }

        /// <summary>
        /// Follows the standard dispose pattern and suppresses finalization afterwards.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Any exception from Dispose is swallowed, so disposal never throws to the caller.
        /// </summary>
        private void SafeDispose(IDisposable oObj)
        {
            try
            {
                if (oObj != null)
                {
                    oObj.Dispose();
                }
            }
            catch { }
        }
        #endregion

    }
}
