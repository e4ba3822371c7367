/*
 * Hosts a browser control in a resizable floating window placed beside an explorer window, and
 * relays page loads, tokens and script calls to that browser. The constructor wires a one-shot
 * close timer and the size and closing handlers, then Initialize either creates a new browser and
 * loads the start page with a fresh token, or adopts a passed-in browser without reloading it.
 * PushBrowser and PopBrowser move the browser in and out of the form, and each rebuilds or drops
 * the EMMScriptHandler tied to it. A user close is cancelled and turned into hiding, except at
 * Windows shutdown, and Dispose unhooks handlers and releases owned objects once.
 */
namespace teldeRa
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Reflection;
    using System.Windows.Forms;

    using daldaTia.iwObjects;
    using daldaTia.Common.Properties;

    using pelveVioEMMRes;

    using iwForms;
    using daldaTia.iwto;
    using daldaTia;
    using daldaTia.AddInCommon;
    using daldaTia.IWInterfaces;
    using daldaTia.Utilities;
    using MessageBox = System.Windows.MessageBox;
    using static daldaTia.iwObjects.WProdCloudLog;
    using pelveVioEMMCommon;

    public class WorkPaneDialog : daldaTia.iwObjects.BaseResizableForm, IfiwWorkPaneDialog, IWorkPaneDlgAutomation
    {
        /// <summary>
        /// When set, Display skips the direct Show call and SetDefaultFormSize ignores the
        /// explorer's work pane form size.
        /// </summary>
        public bool m_bUnitTest { get; set; }
        protected IWWorkPaneUserControl m_oBrowser = null;
        protected EMMScriptHandler m_oEMMScriptHandler = null;
        /// <summary>
        /// Boxed out through RectExplorer; SetLocation(IntPtr) stores the explorer window rectangle
        /// here.
        /// </summary>
        private RECT m_oRectExplorer;
        private RECT m_oRectTaskPane;
        private IntPtr m_hExpHandle = IntPtr.Zero;
        private int m_nWidth;
        private int m_nHeight;
        private ExplorerWrapper m_oExpWrapper;
        /// <summary>
        /// Started from FormClosing with a 10 ms interval, so the form is hidden after the closing
        /// event has returned rather than inside it.
        /// </summary>
        private Timer m_oCloseTimer;
        private string m_sLocale;
        /// <summary>
        /// Guards Dispose so the managed cleanup runs only once.
        /// </summary>
        private bool bDisposed;
        /// <summary>
        /// Set only when the close reason is Windows shutdown, the one case where the close is not
        /// cancelled.
        /// </summary>
        public bool ClosedOnWindowsShutdown { get; private set; }

        private System.ComponentModel.IContainer components = null;

        public WorkPaneDialog(ExplorerWrapper oExpWrapper, IWWorkPaneUserControl oBrowser)
        {
            FormName = "WorkPane";
            HiddenDialog = false;

            // A failure here is swallowed, so construction goes on with the form's default
            // properties.
            try
            {
                InitializeComponent();
            }
            catch { }

            m_oCloseTimer = new Timer { Interval = 10 };
            m_oCloseTimer.Tick += CloseTimer_Tick;
            SizeChanged += WorkPaneDialog_SizeChanged;
            FormClosing += WorkPaneDialog_FormClosing;

            Initialize(oExpWrapper, oBrowser);
        }

        /// <summary>
        /// Dispose(false) skips this class's managed cleanup and only reaches the base form.
        /// </summary>
        ~WorkPaneDialog()
        {
            Dispose(false);
        }

        /// <summary>
        /// Detaches the three handlers and uninitializes the browser but disposes nothing; any
        /// failure is logged as fatal and not rethrown.
        /// </summary>
        public void UnInitialize()
        {
            try
            {
                this.m_oCloseTimer.Tick -= this.CloseTimer_Tick;
                this.SizeChanged -= this.WorkPaneDialog_SizeChanged;
                this.FormClosing -= this.WorkPaneDialog_FormClosing;

                this.m_oBrowser?.UnInitialize();
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.Fatal, ex, "UnInitialize");
            }
        }

        /// <summary>
        /// Stopping first makes the timer fire once per close; focus then goes back to the explorer
        /// window the pane belongs to.
        /// </summary>
        private void CloseTimer_Tick(object sender, EventArgs e)
        {
            m_oCloseTimer.Stop();
            Visible = false;

            NativeMethods.SetForegroundWindow(m_oExpWrapper.Handle);
        }

        /// <summary>
        /// Rewrites the current URL's undocked flag and asks the page to redock, e.g.
        /// "...?undocked=true&amp;x=1" is sent as "...?undocked=false&amp;x=1". Nothing is sent
        /// when the URL is empty or no script handler exists, as after PopBrowser.
        /// </summary>
        public void DockPane()
        {
            string strJson;
            string sUrl = GetURL();

            if (!string.IsNullOrEmpty(sUrl) && (null != m_oEMMScriptHandler))
            {
                sUrl = sUrl.Replace("undocked=true", "undocked=false");

                strJson = "{\"type\":\"toggle_dock_state\", \"data\":{\"undocked\":\"false\", \"location\":\"" + sUrl + "\"}}";
                m_oEMMScriptHandler.imSendMessage(strJson);
            }
        }

        public void HideForm()
        {
            Visible = false;
        }

        /// <summary>
        /// Only a browser that is a Control is made visible and stretched to fill the form.
        /// </summary>
        public void SetVisible()
        {
            this.Visible = true;
            Control oControlctrl = m_oBrowser as Control;
            if (null != oControlctrl)
            {
                oControlctrl.Visible = true;
                oControlctrl.Dock = DockStyle.Fill;
            }
        }


        /// <summary>
        /// Interface member with an empty body; the protected overload does the real work.
        /// </summary>
        public void Initialize(IntPtr hWindow, object oExpWrapper) { }

        protected void Initialize(ExplorerWrapper oExpWrapper, IWWorkPaneUserControl oBrowser)
        {
            // A browser passed in is taken to have its page already loaded, so ShowPage is skipped
            // for it.
            bool bTryOnTheFly = oBrowser != null; // Used to avoid reloading url unnecessarily.

            m_hExpHandle = oExpWrapper.Handle;
            m_oExpWrapper = oExpWrapper;
            string strToken = ConnectionMgr.GetToken(false);

            m_sLocale = Locale.GetUserDefaultUILanguageName();

            if (oBrowser == null)
            {
                // Only a browser created here gets the repair handler; a passed-in one is hooked
                // later through HookRepairControl or PushBrowser.
                oBrowser = WWorkPaneUserControl.CreateWorkPaneUserControl(ConnectionMgr.CurrentServer, Width, Height, m_hExpHandle);
                oBrowser.OnRepairControl += OBrowser_OnRepairControl;
            }

            m_oBrowser = oBrowser;
            m_oBrowser.AddToControls(this.Controls);

            // Bound to this browser and explorer; PushBrowser replaces it and PopBrowser disposes
            // it whenever the browser changes.
            m_oEMMScriptHandler = new EMMScriptHandler(m_oBrowser, m_oExpWrapper);

            string strUrl = WorkPane.GetStartUrl(ConnectionMgr.CurrentServer, "true");
            if (!bTryOnTheFly)
                m_oBrowser.ShowPage(strUrl, strToken);

            // Forces the window handle to exist before the form is ever shown.
            if (!IsHandleCreated)
                CreateHandle();

            SetLocation(m_hExpHandle);
        }

        /// <summary>
        /// Arguments that are not IWWorkPaneUserControl are ignored; a valid one is added to the
        /// form, gets a new script handler and the repair handler.
        /// </summary>
        public void PushBrowser(object oBrowser)
        {
            var browser = oBrowser as IWWorkPaneUserControl;
            if (browser != null)
            {
                m_oBrowser = browser;
                m_oBrowser.AddToControls(this.Controls);
                m_oEMMScriptHandler = new EMMScriptHandler(m_oBrowser, m_oExpWrapper);

                m_oBrowser.OnRepairControl += OBrowser_OnRepairControl;
            }
        }

        /// <summary>
        /// Repair goes through the currently active explorer's work pane manager, which need not be
        /// the explorer this dialog was built for.
        /// </summary>
        private void OBrowser_OnRepairControl(object sender, EventArgs e)
        {
            ExplorerWrapper oExpw = ActiveExplorers.CurrentExplorerWrapper;
            oExpw?.WorkPaneMgr?.RepairControl();
        }


        /// <summary>
        /// Releases the browser for use elsewhere: disposes the script handler, detaches the repair
        /// handler, removes the control and returns it. It needs a browser to be present, since
        /// m_oEMMScriptHandler and m_oBrowser are used without null checks.
        /// </summary>
        public Control PopBrowser()
        {
            m_oEMMScriptHandler.Dispose();
            m_oEMMScriptHandler = null;

            var control = m_oBrowser as Control;
            m_oBrowser.OnRepairControl -= OBrowser_OnRepairControl;
            m_oBrowser.RemoveFromControls(this.Controls);
            m_oBrowser = null;
            return control;
        }

        /// <summary>
        /// Pane width is one fifth of the explorer window width, or of the screen working area when
        /// that width is zero or less, with a floor of 100. The form's left edge goes that far in
        /// from the explorer's right edge: Left 0, Right 1500 gives width 300 and X 1200; a
        /// 400-wide explorer gives 80, raised to 100. Only Location changes, not Width.
        /// </summary>
        private void SetLocation(IntPtr m_hwndExplorer)
        {
            RECT rectOfExpPane = new RECT();
            UnManagedMethods.GetWindowRect(m_hwndExplorer, ref rectOfExpPane);

            int winWidth = (rectOfExpPane.Right - rectOfExpPane.Left);
            if (winWidth > 0)
            {
                winWidth /= 5;
            }
            else
            {
                var workingArea = SystemInformation.WorkingArea;
                winWidth = workingArea.Width / 5;
            }
            if (winWidth < 100)
            {
                winWidth = 100;
            }

            NativeMethods.POINT point = new NativeMethods.POINT
            {
                X = rectOfExpPane.Right - winWidth,
                Y = rectOfExpPane.Top
            };

            Log.Info("ExplorerWrapper X = " + point.X + "  Y = " + point.Y);

            RectExplorer = rectOfExpPane;
            Location = point;
        }

        /// <summary>
        /// IsClosed is set for every reason; other than at shutdown, the close is cancelled and the
        /// timer hides the form, so it survives and can be shown again.
        /// </summary>
        private void WorkPaneDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                IsClosed = true;
                if (e.CloseReason != CloseReason.WindowsShutDown)
                {
                    e.Cancel = true;
                    m_oCloseTimer.Start();
                }
                else
                {
                    ClosedOnWindowsShutdown = true;
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.Fatal, ex, "WorkPaneDialog_FormClosing");
            }
        }

        /// <summary>
        /// A null or empty URL falls back to the start URL; a fresh token is fetched on each call.
        /// The browser must be present here, as there is no null check.
        /// </summary>
        public void RefreshPage(string strURL)
        {
            string strUrl = "";
            if (string.IsNullOrEmpty(strURL))
            { strUrl = WorkPane.GetStartUrl(ConnectionMgr.CurrentServer, "true"); }
            else
            { strUrl = strURL; }
            m_oBrowser.ShowPage(strUrl, ConnectionMgr.GetToken(false));
        }

        /// <summary>
        /// Uses the restored start URL, and hands it to the browser only when it is non-empty.
        /// </summary>
        public void OnRefreshToken()
        {
            string strUrl = WorkPane.GetStartUrl(ConnectionMgr.CurrentServer, "true", restored: true);
            if (!string.IsNullOrEmpty(strUrl))
                m_oBrowser.OnRefreshToken(strUrl, ConnectionMgr.GetToken(false));
        }

        public void Navigate(string sUrl)
        {
            m_oBrowser?.ShowPage(sUrl, ConnectionMgr.GetToken(false));
        }

        /// <summary>
        /// The folder URL is never empty, so RefreshPage loads it as given.
        /// </summary>
        public void NavigateToFolder(string strFolderId)
        {
            string strUrl = WorkPane.GetStartUrl(ConnectionMgr.CurrentServer, strFolderId, "true");
            RefreshPage(strUrl);
        }

        /// <summary>
        /// Showing clears IsClosed and optionally reloads first; hiding and showing both record
        /// OpenStatus as 1 or 0 in preferences. Exceptions are logged and not rethrown.
        /// </summary>
        public void Display(bool bVisible, bool bOpenStatus, string strURL)
        {
            try
            {
                if (bVisible)
                {
                    IsClosed = false;
                    if (!string.IsNullOrEmpty(strURL))
                        RefreshPage(strURL);
                    // Invoke needs a window handle, so without one the form is shown directly.
                    if (bOpenStatus || !IsHandleCreated)
                    {
                        // In unit tests only this direct Show is skipped; the Invoke path still
                        // shows.
                        if(!m_bUnitTest)
                            Show();
                    }
                    else
                    {
                        Invoke((MethodInvoker)delegate { Show(); });
                    }
                }
                else
                {
                    if (bOpenStatus)
                    {
                        Visible = false;
                    }
                    else
                    {
                        Invoke((MethodInvoker)delegate { Visible = false; });
                    }
                }
                RememberSettings(bVisible);
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.Fatal, ex, "WorkPaneDialogForm::Display");
            }
        }


        /// <summary>
        /// A saved size of zero means none, so the size falls back to the explorer's work pane
        /// form, else to 450 by 700. A nonzero saved value is only stored in m_nWidth or m_nHeight
        /// here.
        /// </summary>
        protected override void SetDefaultFormSize()
        {
            m_nWidth = Preferences.WorkPaneDialog.Width;
            if (m_nWidth == 0)
            {
                if (!m_bUnitTest && m_oExpWrapper != null && m_oExpWrapper.WorkPaneMgr.WorkPaneForm != null)
                {
                    this.Width = m_oExpWrapper.WorkPaneMgr.WorkPaneForm.Width;
                }
                else
                {
                    this.Width = 450;
                }
            }
            m_nHeight = Preferences.WorkPaneDialog.Height;
            if (m_nHeight == 0)
            {
                if (!m_bUnitTest && m_oExpWrapper != null && m_oExpWrapper.WorkPaneMgr.WorkPaneForm != null)
                {
                    this.Height = m_oExpWrapper.WorkPaneMgr.WorkPaneForm.Height;
                }
                else
                {
                    this.Height = 700;
                }
            }
        }

        private void RememberSettings(bool bVisible = true)
        {
            Preferences.WorkPaneDialog.OpenStatus = bVisible ? 1 : 0;

        }

        /// <summary>
        /// Height leaves room for the title bar: a 700-high form with a 31-pixel title gives the
        /// browser 669.
        /// </summary>
        private void SetBrowserWidth()
        {
            if (null != m_oBrowser)
            {
                m_oBrowser.Width = this.Width;
                int nTitleHeight = GetWindowTitleHeight();
                m_oBrowser.Height = this.Height - nTitleHeight;
            }
        }

        /// <summary>
        /// Measures from the form's top to the client area's screen top, plus one: Top 100 and
        /// client top 130 give 31; any failure falls back to 30.
        /// </summary>
        protected int GetWindowTitleHeight()
        {
            int ntitleHeight;
            try
            {
                ntitleHeight = RectangleToScreen(ClientRectangle).Top - Top + 1;
            }
            catch
            {
                ntitleHeight = 30;
            }
            return ntitleHeight;
        }

        /// <summary>
        /// Keeps the browser sized to the form; failures are logged with the exception's full text.
        /// </summary>
        public void WorkPaneDialog_SizeChanged(object sender, System.EventArgs e)
        {
            try
            {
                SetBrowserWidth();
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.Fatal, ex, ex.ToString());
            }
        }

        /// <summary>
        /// Sets the location directly on the UI thread; if that throws, the attempt is treated as
        /// cross-thread and retried through Invoke.
        /// </summary>
        public void SetLocation(Point oPt)
        {
            try
            {
                bool bCrossThread = false;
                if (!this.InvokeRequired)
                {
                    try
                    {
                        this.Location = oPt;
                    }
                    catch (Exception)
                    {
                        bCrossThread = true;
                    }
                }

                if (this.InvokeRequired || bCrossThread)
                    this.Invoke((MethodInvoker)delegate { this.Location = oPt; });
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.Fatal, ex, "PositionFormOverTaskPane");
            }
        }

        /// <summary>
        /// A plugin-loaded implementation wins and does not receive these arguments; this class is
        /// built only when the loader returns null.
        /// </summary>
        public static IfiwWorkPaneDialog CreateInstance(ExplorerWrapper oExpWrapper, IWWorkPaneUserControl oBrowser)
        {
            IfiwWorkPaneDialog pWPDlg = WUIPluginLoader.Load<IfiwWorkPaneDialog>();
            if (null == pWPDlg)
            {
                pWPDlg = new WorkPaneDialog(oExpWrapper, oBrowser);
            }

            return pWPDlg;
        }

        public virtual void SendMessage(string strJson)
        {
            m_oEMMScriptHandler?.imSendMessage(strJson);
        }

        /// <summary>
        /// These explicit interface members forward straight to the base Form.
        /// </summary>
        Point IfiwWorkPaneDialog.Location
        {
            get
            {
                return base.Location;
            }
            set
            {
                base.Location = value;
            }
        }

        int IfiwWorkPaneDialog.Width
        {
            get
            {
                return base.Width;
            }
            set
            {
                base.Width = value;
            }
        }

        int IfiwWorkPaneDialog.Height
        {
            get
            {
                return base.Height;
            }
            set
            {
                base.Height = value;
            }
        }

        bool IfiwWorkPaneDialog.Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                base.Visible = value;
            }
        }

        void IfiwWorkPaneDialog.Show()
        {
            base.Show();
        }


        /// <summary>
        /// Both overloads show the form modally.
        /// </summary>
        public System.Windows.Forms.DialogResult ShowForm()
        {
            return base.ShowDialog();
        }

        public DialogResult ShowForm(System.Windows.Forms.IWin32Window owner)
        {
            return base.ShowDialog(owner);
        }

        public void CloseForm()
        {
            base.Close();
        }

        /// <summary>
        /// Runs the full managed cleanup in Dispose.
        /// </summary>
        public void DisposeForm()
        {
            Dispose(true);
        }
        

        /// <summary>
        /// Boxed for the interface; the setter casts, so a value that is not a RECT throws
        /// InvalidCastException.
        /// </summary>
        public object RectExplorer
        {
            get { return m_oRectExplorer; }
            set { m_oRectExplorer = (RECT)value; }
        }

        public bool HiddenDialog { get; set; }
        /// <summary>
        /// Set true by FormClosing even though the form is only hidden, and cleared by
        /// Display(true).
        /// </summary>
        public bool IsClosed { get; set; }


        /// <summary>
        /// Rectangle of DE task pane associated with this dialog.
        /// </summary>
        public object RectTaskPane
        {
            get { return m_oRectTaskPane; }
            set { m_oRectTaskPane = (RECT)value; }
        }

        // Navigate to the location of the start indicated in the passed in object
        public void NavigateToStartLocation(object start_object)
        {
            // For a start object with a loaded page, the browse dialog is reset in place through
            // script; if the page is not loaded yet, nothing happens.
            var start = start_object as TaskPanelActionHandler.StartObject;
            if (start != null)
            {
                WorkPane.InputParameters oInputData = new WorkPane.InputParameters(start, false);

                if (m_oBrowser != null && m_oBrowser.DocumentLoaded) // Fire JS function on the fly.
                {
                    m_oBrowser.CallJavascriptFunction("window", "wsResetBrowseDialog", oInputData.ToJson());
                    return;
                }
            }
            else
            {
                // General case
                string startUrl = start_object as string;
                // A string is treated as a start location: the form is shown and the start URL
                // built from it is loaded. Any other type is ignored.
                if (startUrl != null)
                {
                    SetVisible();
                    string url = WorkPane.GetStartUrl(ConnectionMgr.CurrentServer, "true", startUrl);
                    m_oBrowser?.ShowPage(url, ConnectionMgr.GetToken(false));
                    return;
                }
            }
        }

        /// <summary>
        /// Sends undocked input parameters to the page, but only once its document has loaded.
        /// </summary>
        public void ResetDockMenu()
        {
            WorkPane.InputParameters oInputData = new WorkPane.InputParameters(docked: false);

            // Fire JS function on the fly.
            if (m_oBrowser != null && m_oBrowser.DocumentLoaded)
            {
                m_oBrowser.CallJavascriptFunction("window", "wsResetBrowseDialog", oInputData.ToJson());
            }
        }

        public string GetURL()
        {
            return m_oBrowser?.GetURL();
        }

        /// <summary>
        /// The JSON is passed through unchanged to the page's callback.
        /// </summary>
        public void ReturnFilePickerResponse(string sOutputParamsAsJson)
        {
            Log.Debug("ReturnFilePickerResponse: " + sOutputParamsAsJson);
            m_oBrowser?.CallJavascriptFunction("window", "wsFilePickerCallBack", sOutputParamsAsJson);
        }

        /// <summary>
        /// Ids that are not well formed are dropped without notice.
        /// </summary>
        public void RefreshFolderContent(string folderId)
        {
            if (WFolder.IsWellFormedIdString(folderId))
            {
                Log.Debug("RefreshFolderContent: " + folderId);
                m_oBrowser?.CallJavascriptFunction("window", "wsRefreshCurrentView", folderId);
            }
        }

        /// <summary>
        /// Needed for a browser passed to the constructor, which Initialize does not hook; each
        /// call adds the handler again.
        /// </summary>
        public void HookRepairControl()
        {
            if (m_oBrowser != null)
                m_oBrowser.OnRepairControl += OBrowser_OnRepairControl;
        }

        /// <summary>
        /// Handlers are detached before the objects they use are disposed, and references are
        /// cleared so later null-checked calls such as Navigate do nothing. The base form is
        /// disposed on every call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && !bDisposed)
            {
                m_oCloseTimer.Tick -= CloseTimer_Tick;
                SizeChanged -= WorkPaneDialog_SizeChanged;
                FormClosing -= WorkPaneDialog_FormClosing;

                SafeDispose(components);
                SafeDispose(m_oCloseTimer);
                SafeDispose(Icon);

                if (m_oBrowser != null)
                    m_oBrowser.OnRepairControl -= OBrowser_OnRepairControl;

                SafeDispose(m_oBrowser);
                SafeDispose(m_oEMMScriptHandler);

                m_oBrowser = null;
                m_oExpWrapper = null;
                m_oEMMScriptHandler = null;
            
                bDisposed = true;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Swallows any exception so that one failing object does not stop the rest of the cleanup.
        /// </summary>
        private void SafeDispose(IDisposable obj)
        {
            if(null != obj)
            {
                try
                {
                    obj.Dispose();
                }
                catch { }
            }
        }
		#region Windows Form Designer generated code

        /// <summary>
        /// Sets a 450 by 700 client area and a 400 by 600 minimum; the centered start position is
        /// replaced when Initialize calls SetLocation. The localized title is also used as the
        /// accessible name.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WorkPaneDialog));
            this.SuspendLayout();
            // 
            // WorkPaneDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(450, 700);
            this.Name = "WorkPaneDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = LocalizableResources.labelFilingTaskPane;
            this.AccessibleName = this.Text;
            this.Icon = teldeRa.Properties.Resources.daldaTia_square;
            this.MinimumSize = new System.Drawing.Size(400, 600);
            this.ResumeLayout(false);

        }
        #endregion ;
    }
}
