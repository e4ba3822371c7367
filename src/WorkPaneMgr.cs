/*
 * Manages a browser work pane that is shown either docked (WorkPaneForm, inside the explorer) or
 * undocked (WorkPaneDlg, a separate dialog), plus a filing details pane that shares the docked
 * area. The form and the dialog are created lazily when first shown, and docking toggles move the
 * one browser control between them with PopBrowser/PushBrowser. The docked state is inferred from
 * which of the two exists and is visible, and falls back to a preference when neither exists.
 * Navigation, messaging, picker responses and refreshes ask IsWorkPaneDocked and forward the call
 * to that one target. Dispose releases all three held objects and clears the references.
 */
using System;
using System.Runtime.Serialization.Json;

namespace teldeRa
{
    public class WorkPaneMgr : BaseDisposable, IWorkPaneMgr, IWorkPaneMgrAutomation
    {
        /// <summary>
        /// Docked pane; null until first shown docked or until a dialog's browser is moved back
        /// into it.
        /// </summary>
        public WorkPane WorkPaneForm { get; protected set; }
        /// <summary>
        /// Undocked pane; set back to null when the pane is redocked or disposed, which
        /// IsWorkPaneDocked relies on.
        /// </summary>
        public virtual daldaTia.IWInterfaces.IfiwWorkPaneDialog WorkPaneDlg { get; protected set; }
        public IFilingDetailsPane FilingDetailsPane { get; protected set; }
        /// <summary>
        /// Static, so it is shared by all instances; this class only ever sets it to true.
        /// </summary>
        public static bool IsWorkPaneCreated { get; private set; }
        public static IWorkPaneMgr CreateInstance( ExplorerWrapper oExpWrapper)
        {
            return new WorkPaneMgr(oExpWrapper);
        }
        public WorkPaneMgr( ExplorerWrapper oExpWrapper)
        {
            m_oExpWrapper = oExpWrapper;
        }

        private readonly ExplorerWrapper m_oExpWrapper;
        /// <summary>
        /// Re-entrancy guard for ShowWorkPane; a call made while it is true is dropped, not queued.
        /// </summary>
        private bool Progressing { get; set; }

        /// <summary>
        /// Uses the mode inferred by IsWorkPaneDocked, so the pane reopens the way it was last
        /// shown.
        /// </summary>
        public void ShowWorkPane(string start_location)
        {
            ShowWorkPane(start_location, IsWorkPaneDocked());
        }
        #region Implement IWorkPaneMgr

        /// <summary>
        /// Shows the pane in the requested mode and hides the other mode's window, so only one is
        /// visible. Exceptions are logged and swallowed, and the finally block always clears the
        /// guard.
        /// </summary>
        public void ShowWorkPane(string start_location, bool bDocked)
        {
            daldaTia.Utilities.Log.TraceEnter();
            if (Progressing)
            {
                daldaTia.Utilities.Log.TraceExit("request rejected - previous request is still in progress");
                return;
            }
            try
            {
                Progressing = true;
                // The docked pane and the filing details pane share space, so the details pane is
                // hidden before the docked pane is shown.
                if (FilingDetailsPane != null & bDocked)
                {
                    FilingDetailsPane.Visible = false;
                }
                if (bDocked)
                {
                    ShowDockedWorkPane(start_location);
                    if (null != WorkPaneDlg)
                        WorkPaneDlg.Visible = false;
                }
                else
                {                    
                    ShowUndockedWorkPane(start_location);
                    if (WorkPaneForm != null)
                        WorkPaneForm.Hide();
                }
            }
            catch (Exception oEx)
            {
                // Errors are published to the cloud log only; the caller gets no signal of
                // failure.
                daldaTia.iwObjects.WProdCloudLog.PublishException(daldaTia.Utilities.ExceptionType.unexpected, oEx, "ShowWorkPane");
            }
            finally
            {
                Progressing = false;
            }
            daldaTia.Utilities.Log.TraceExit();
        }

        protected void ShowDockedWorkPane(string start_location)
        {
            // The docked form is only created when a non-empty token exists; with no token and no
            // form, the calls below do nothing because of the ?. operators.
            string sToken = pelveVioEMMCommon.ConnectionMgr.GetToken(false);            
            // Computed before the form is created, so a newly created form always navigates, even
            // to a null location; an existing form keeps its page unless a location is given.
            bool bNavigate = WorkPaneForm == null || !String.IsNullOrEmpty(start_location);
            if (WorkPaneForm == null && !string.IsNullOrEmpty(sToken))
            {
                CreateWorkPaneForm();
            }
            if (bNavigate)
                WorkPaneForm?.NavigateToStartLocation(start_location);
            WorkPaneForm?.SetVisible();
        }

        protected void ShowUndockedWorkPane(string start_location)
        {
            // A fresh dialog gets no browser passed in.
            if (WorkPaneDlg == null)
            {
                CreateWorkPaneDialog(null);
            }
            if (null != WorkPaneDlg)
            {
                if (WorkPaneForm != null && WorkPaneForm.Visible)
                {
                    // Gives the dialog the docked form's area, so it opens where the visible
                    // docked pane was.
                    WorkPaneDlg.RectTaskPane = (object)WorkPaneForm.GetArea();
                }
                // A closed dialog is displayed again; an open one is restored from minimized (9 is
                // SW_RESTORE) and brought to the front.
                if (WorkPaneDlg.IsClosed)
                {
                    WorkPaneDlg.Display(true, true);
                    WorkPaneDlg.Visible = true;
                }
                else
                {
                    NativeMethods.ShowWindow(WorkPaneDlg.Handle, 9); // SW_RESTORE
                    NativeMethods.SetForegroundWindow(WorkPaneDlg.Handle);
                }
                // Unlike the docked path, the dialog navigates only when a location is given.
                if (!String.IsNullOrEmpty(start_location))
                    WorkPaneDlg.NavigateToStartLocation(start_location);
            }
        }

        #region create controls
        /// <summary>
        /// Creates the dialog at most once, optionally adopting a browser popped from the docked
        /// form, and shows it right away.
        /// </summary>
        protected void CreateWorkPaneDialog(iwForms.IWWorkPaneUserControl oBrowser)
        {
            if (WorkPaneDlg == null)
            {
                daldaTia.Utilities.Log.Debug("create new undocked WorkPane instance");
                WorkPaneDlg = WorkPaneDialog.CreateInstance(m_oExpWrapper, oBrowser);
                IsWorkPaneCreated = true;
                WorkPaneDlg.HookRepairControl();// register for message WM_NETWORKCHECK
                WorkPaneDlg.Show();
            }
        }

        /// <summary>
        /// Creates the docked form at most once, in the EMM context, optionally adopting a browser
        /// popped from the dialog.
        /// </summary>
        protected void CreateWorkPaneForm(iwForms.IWWorkPaneUserControl oBrowser=null)
        {
            if (WorkPaneForm == null)
            {
                daldaTia.Utilities.Log.Debug("create new docked WorkPane instance");
                WorkPaneForm = WorkPane.CreateInstance(m_oExpWrapper, WorkPaneContext.EMM, oBrowser);
                IsWorkPaneCreated = true;
            }
        }

        #endregion

        /// <summary>
        /// Docked to undocked: moves the browser from the form into the dialog and hides the form.
        /// Undocked to docked: moves it back, shows the form, then closes, disposes and nulls the
        /// dialog. Any other state just shows the pane in the opposite mode.
        /// </summary>
        public void ToggleWorkPaneDockedState()
        {
            daldaTia.Utilities.Log.TraceEnter();
            if (IsWorkPaneDocked() && WorkPaneForm != null)
            {
                iwForms.IWWorkPaneUserControl oBrowser = WorkPaneForm.PopBrowser();
                if (WorkPaneDlg == null)
                    CreateWorkPaneDialog(oBrowser);
                else
                {
                    WorkPaneDlg.PushBrowser((object)oBrowser);
                    WorkPaneDlg.SetVisible();
                }
                WorkPaneDlg.ResetDockMenu(); 
                WorkPaneForm.Hide();

            }
            else
            {
                if (!IsWorkPaneDocked() && WorkPaneDlg != null)
                {
                    // PopBrowser here returns an object; if it is not a work pane control, no
                    // browser is moved into the form.
                    iwForms.IWWorkPaneUserControl oBrowser = WorkPaneDlg.PopBrowser() as iwForms.IWWorkPaneUserControl;
                    if (oBrowser != null)
                    {
                        if (WorkPaneForm == null)
                            CreateWorkPaneForm(oBrowser);
                        else
                            WorkPaneForm.PushBrowser(oBrowser);
                    }
                    if (FilingDetailsPane != null && FilingDetailsPane.Visible)
                    {
                        FilingDetailsPane.Visible = false;
                    }
                    WorkPaneForm.SetVisible();
                    WorkPaneForm.ResetDockMenu();
                    WorkPaneDlg.CloseForm();
                    WorkPaneDlg.DisposeForm();
                    // Clearing the reference makes IsWorkPaneDocked report docked again from then
                    // on.
                    WorkPaneDlg = null;
                }
                else
                {
                    // Example: nothing created yet and the preference is docked, so
                    // IsWorkPaneDocked is true but the form is null; this opens the undocked
                    // dialog.
                    ShowWorkPane(null, !IsWorkPaneDocked());
                }
            }
            daldaTia.Utilities.Log.TraceExit();
        }
        
        /// <summary>
        /// Docked if the form exists and is visible or no dialog exists; otherwise undocked if a
        /// dialog exists; with neither, the stored preference decides. Example: form hidden and
        /// dialog present gives false.
        /// </summary>
        public virtual bool IsWorkPaneDocked()
        {
            // pay attention that dock session will overwrite daldaTia portal undock settings
            if (WorkPaneForm != null)
            {
                if (WorkPaneForm.Visible || null == WorkPaneDlg)
                    return true;
            }
            if (WorkPaneDlg != null)
            {
                return false;
            }
            // return default docked mode          
            return Preferences.WorkPane.Docked;
        }

        /// <summary>
        /// control whether the workpane shall have the focus
        /// used to restore focus after external services interrupt workpane when it has the focus, like autofile
        /// </summary>
        /// <param name="bFocus"></param>
        public void SetBrowserFocus(bool bFocus)
        {
            // Acts only on a visible docked form; the undocked dialog's focus is not touched.
            try
            {
                if (WorkPaneForm != null && WorkPaneForm.Visible)
                    WorkPaneForm.SetFocus(bFocus);
            }
            catch (Exception oEx)
            {
                daldaTia.iwObjects.WProdCloudLog.PublishException(daldaTia.Utilities.ExceptionType.unexpected, oEx, "SetBrowserFocus");
            }
        }

        /// <summary>
        /// Open means a visible docked form or a dialog that is visible or was closed by shutdown;
        /// a hidden form counts as closed.
        /// </summary>
        public bool IsWorkPaneOpen()
        {
            if (WorkPaneForm != null && WorkPaneForm.Visible)
                return true;

            if (WorkPaneDlg != null)
                if (WorkPaneDlg.Visible || WorkPaneDlg.ClosedOnWindowsShutdown) // 8.4.11 SPO-10059 BUG_6 treat ClosedOnWindowsShutdown as true to allow daldaTia Portal to redock the next time
                    return true;
            return false;
        }

        /// <summary>
        /// Lazily creates the details pane, hides a visible docked work pane to free the shared
        /// area, and returns the pane's Show result for the document ID.
        /// </summary>
        public string ShowFilingDetailsPane(string sDocID)
        {
            if (FilingDetailsPane == null)
            {
                FilingDetailsPane = teldeRa.FilingDetailsPane.CreateInstance(m_oExpWrapper);
                if (FilingDetailsPane != null)
                { 
                    // When the pane asks to be disposed, it is disposed here and the reference is
                    // cleared, so the next call creates a new pane; disposal errors are swallowed.
                    FilingDetailsPane.DisposeRequested += (sender, e) =>
                    {
                        if (FilingDetailsPane != null)
                        {
                            try
                            {
                                (FilingDetailsPane as IDisposable)?.Dispose();   // Normally an external code can not access a VSTO form object.  The Explicit implementation of IDisposable on VstoForm allow us to dispose it.   
                                FilingDetailsPane = null;
                            }
                            catch { }
                        }
                    };
                }
            }
            if (WorkPaneForm != null && WorkPaneForm.Visible)
            {
                WorkPaneForm.Hide();
            }
            return FilingDetailsPane.Show(sDocID);
        }
        public void NavigateToFolder(daldaTia.IWInterfaces.IWFilingFolder oFolder)
        {
            // Read before opening, so the pane that is opened and the one navigated are in the
            // same mode.
            bool bDocked = IsWorkPaneDocked();
            if (!IsWorkPaneOpen())
            {
                // Opens the pane on the folder ID as the start location, then the folder is
                // selected below by full path.
                ShowWorkPane(oFolder.folder_id, bDocked);
            }
            // Select the folder
            string sFolderPath = ((daldaTia.IWInterfaces.IWObject)oFolder).Database + "!" + oFolder.folder_id;
            if (bDocked)
                WorkPaneForm?.NavigateToFolder(sFolderPath);
            else
                WorkPaneDlg?.NavigateToFolder(sFolderPath);
        }

        /// <summary>
        /// Returns the URL of whichever pane is visible, docked first; an empty string when neither
        /// is visible.
        /// </summary>
        public virtual string GetWorkPaneUrl()
        {
            string sUrl = "";
            if (WorkPaneForm?.Visible ?? false)
               sUrl = WorkPaneForm?.GetURL();
            else if (WorkPaneDlg?.Visible ?? false)
               sUrl = WorkPaneDlg.GetURL();
            return sUrl;
        }


        /// <summary>
        /// Refreshes both panes that exist; returns false if either throws, and if the form throws
        /// the dialog is not refreshed.
        /// </summary>
        public bool RefreshWorkPaneAndWorkDialog()
        {
            bool bRet = false;
            try
            {
                WorkPaneForm?.RefreshPage();
                WorkPaneDlg?.RefreshPage("");
                bRet = true;
            }
            catch (Exception) { }
            return bRet;
        }

        /// <summary>
        /// Passes the token refresh to both panes; an exception from the form skips the dialog and
        /// is swallowed.
        /// </summary>
        public void OnRefreshToken()
        {
            try
            {
                WorkPaneForm?.OnRefreshToken();
                WorkPaneDlg?.OnRefreshToken();
            }
            catch (Exception) { }
        }

        public IntPtr GetWorkPaneHandle()
        {
            // The docked form lives in the explorer window, so its handle is used unless an
            // undocked dialog exists.
            if (IsWorkPaneDocked() || WorkPaneDlg == null)
                return m_oExpWrapper.Handle;
            return WorkPaneDlg.Handle;
        }


        /// <summary>
        /// return picker and service response back to the current workpane browser
        /// </summary>
        /// <param name="sOutputParamsAsJson"></param>
        public virtual void ReturnFilePickerResponse(string sOutputParamsAsJson)
        {
            // Sends the picker result to the pane for the current mode; it is dropped if that pane
            // does not exist.
            if (IsWorkPaneDocked())
                WorkPaneForm?.ReturnFilePickerResponse(sOutputParamsAsJson);
            else
                WorkPaneDlg?.ReturnFilePickerResponse(sOutputParamsAsJson);
        }

        public void NavigateToStartLocation(TaskPanelActionHandler.StartObject start_object)
        {
            // Same routing as ReturnFilePickerResponse: docked form or undocked dialog, dropped if
            // absent.
            if (IsWorkPaneDocked())
                WorkPaneForm?.NavigateToStartLocation(start_object);
            else
                WorkPaneDlg?.NavigateToStartLocation(start_object);
        }

        public void SendMessage(string strJson)
        {
            // The message is delivered only if the current mode's pane implements its automation
            // interface; otherwise it is dropped.
            if (IsWorkPaneDocked() && WorkPaneForm is IWorkPaneAutomation)
                WorkPaneForm?.SendMessage(strJson);
            else if (!IsWorkPaneDocked() && WorkPaneDlg is IWorkPaneDlgAutomation)
                (WorkPaneDlg as IWorkPaneDlgAutomation)?.SendMessage(strJson);
        }
        #endregion

        #region Implement IWorkPaneMgr    IWorkspaceLocacationOnly interface helpers
        public bool IsFilingDetailsPaneOpen()
        {
            return FilingDetailsPane!=null && FilingDetailsPane.Visible;
        }

        public void RefreshWorkPaneFolderContent(string folderId)
        {
            // No-op when the pane is not open, so a hidden pane is not refreshed.
            if (!IsWorkPaneOpen())
                return;

            if (IsWorkPaneDocked())
            {
                WorkPaneForm.RefreshFolderContent(folderId);
            }
            else
            {
                WorkPaneDlg.RefreshFolderContent(folderId);
            }
        }
        #endregion Implement IWorkPaneMgr

        /// <summary>
        /// Replaces the current browser with a new control of the same size for the current server.
        /// The old control is disposed and its cache cleared only after the new one is pushed and
        /// refreshed, and the action is logged with the server URL.
        /// </summary>
        public void RepairControl()
        {
            daldaTia.Utilities.Log.TraceEnter();
            if (IsWorkPaneDocked() && WorkPaneForm != null)
            {
                iwForms.IWWorkPaneUserControl oBrowser = WorkPaneForm.PopBrowser();
                iwForms.IWWorkPaneUserControl oNewBrowser= iwForms.WWorkPaneUserControl.CreateWorkPaneUserControl(pelveVioEMMCommon.ConnectionMgr.CurrentServer, oBrowser.Width, oBrowser.Height, IntPtr.Zero, false);
                WorkPaneForm.PushBrowser(oNewBrowser);
                RefreshWorkPaneAndWorkDialog();
                oBrowser.DisposeAndClearBrowserCache();
                daldaTia.iwObjects.WProdCloudLog.Info(((daldaTia.IWInterfaces.IWConnector)pelveVioEMMCommon.ConnectionMgr.CurrentServer).Url, "user refreshed work pane");
            }
            else
            {
                if (!IsWorkPaneDocked() && WorkPaneDlg != null)
                {
                    // The dialog hands back a plain Control; it is disposed below only if it is a
                    // work pane control.
                    System.Windows.Forms.Control oBrowser = WorkPaneDlg.PopBrowser();
                    iwForms.IWWorkPaneUserControl oNewBrowser = iwForms.WWorkPaneUserControl.CreateWorkPaneUserControl(pelveVioEMMCommon.ConnectionMgr.CurrentServer, oBrowser.Width, oBrowser.Height, IntPtr.Zero, false );
                    WorkPaneDlg.PushBrowser((object)oNewBrowser);
                    RefreshWorkPaneAndWorkDialog();
                    (oBrowser as iwForms.IWWorkPaneUserControl)?.DisposeAndClearBrowserCache();
                    daldaTia.iwObjects.WProdCloudLog.Info(((daldaTia.IWInterfaces.IWConnector)pelveVioEMMCommon.ConnectionMgr.CurrentServer).Url, "user refreshed work pane");
                }
            }
            daldaTia.Utilities.Log.TraceExit();
        }

        /// <summary>
        /// Runs once, guarded by bDisposed; a dialog disposal error is swallowed so the references
        /// are still cleared.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && !bDisposed)
            {
                SafeDispose(WorkPaneForm);
                SafeDispose(FilingDetailsPane as IDisposable);
                try
                {
                    WorkPaneDlg?.DisposeForm();
                }
                catch { }

                WorkPaneForm = null;
                FilingDetailsPane = null;
                WorkPaneDlg = null;

                bDisposed = true;
            }
        }

    }
}
