/*
 * Runs Outlook's file and send-and-file actions from a filing dialog or from the task pane. A
 * caller builds a FilingHelper with a dialog, a mode and the Inspector, Explorer or MailItem that
 * started the action, then calls Execute. Execute hooks FilingDialogEventHandler to the dialog,
 * shows the dialog for the mode, unhooks the handler and returns the filing event stored in
 * m_eFilingEvent. The handler sends File events to HandleFileEvent, which groups the chosen
 * locations by database and hands them to CFilingRequest. It sends SendAndFile events to
 * HandleSendAndFileEvent, which tags the subject, adds folder recipients, writes custom MAPI
 * properties through AddXHeader and saves the message. In TaskPaneNoUI mode no dialog is shown:
 * SendAndFileNoUI builds the event arguments from the task pane and reuses the same send-and-file
 * handler, and the static dialog, window handle and SendAndFileMailItem are overwritten by every
 * new instance.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using OUTLOOK = Microsoft.Office.Interop.Outlook;
using daldaTia;
using daldaTia.Utilities;
using daldaTia.iwObjects;
using daldaTia.IWInterfaces;
using pelveVioEMMCommon;
using IMANFILINGLib;
using System.Linq;
using Interop.IMANMAPI;
using System.Runtime.InteropServices;
using IMANCONTAINERSLib;
using IMANDATASERVERLib;
using pelveVioFiling;

namespace teldeRa
{
    public class FilingHelper
    {
        /// <summary>
        /// Set by the constructor to the invoking object in SendAndFileDialog mode and to null in
        /// any other mode; because it is static, the most recently built helper decides its value
        /// for all readers.
        /// </summary>
        public static object SendAndFileMailItem { get; private set; }
        private object m_oInvokingObject { get; set; }
        /// <summary>
        /// Static, so each constructor call replaces it; BringFileDialogToFront reads it with no
        /// instance at hand.
        /// </summary>
        private static FilingLocationsDialog m_oFilingDialog { get; set; } = null;
        private FilingDialogModes m_eDialogMode { get; set; }
        public SelectedFilingOptions FilingOptions { get; set; }
        private EmmTaskPaneUserControl TaskPaneControl { get; set; }
        private bool UpdateTaskPaneOptions { get; set; }
        /// <summary>
        /// Offline folders taken from the task pane control in the constructor; stays null when no
        /// task pane is passed, and SendAndFileNoUI returns before touching it in that case.
        /// </summary>
        private List<TagItems> m_oSelectedOfflineFolders { get; set; }
        public ISelectedFilingOptions CustomActionFilingOptions { get; set; }
        public IWEnumerableProfile Profile { get; set; }
        public FilingLocations FilingLocationsObject { get; set; }

        /// <summary>
        /// Native parent handle for the dialog, resolved once in Execute; zero means it has not
        /// been found yet, and it is also copied into the event arguments built by SendAndFileNoUI.
        /// </summary>
        private IntPtr m_hParentWnd = IntPtr.Zero;
        /// <summary>
        /// Handle of Outlook's active window as seen by the latest constructor; Execute uses it as
        /// the parent when the invoking object is a bare MailItem, and BringFileDialogToFront
        /// clears it after trying to refocus it.
        /// </summary>
        private static IntPtr m_hLastActiveWnd = IntPtr.Zero;
        /// <summary>
        /// Value Execute returns; it stays Cancel unless the event handler, HandleSendAndFileEvent
        /// or SendAndFileNoUI assigns something else.
        /// </summary>
        private FilingEvents m_eFilingEvent = FilingEvents.Cancel;

        /// <summary>
        /// Semicolon-separated ObjIDs of offline folders. HandleSendAndFileEvent appends to it and
        /// never clears it, so a second send-and-file on the same instance extends the earlier
        /// list.
        /// </summary>
        public string OfflineLocations { get; set; } = "";

        /// <summary>
        /// Stores the dialog, mode and invoking object, copies the task pane's offline folders when
        /// a task pane is given, and records Outlook's current active window handle for later use
        /// as a parent or refocus target.
        /// </summary>
        public FilingHelper(FilingLocationsDialog filingDialog, FilingDialogModes dialogMode, object invokingObject, EmmTaskPaneUserControl taskPaneControl = null, bool updateTaskPaneOptions = false)
        {
            m_oFilingDialog = filingDialog;
            m_eDialogMode = dialogMode;
            m_oInvokingObject = invokingObject;

            // Example: built in SendAndFileDialog mode with a MailItem, SendAndFileMailItem
            // becomes that MailItem; built in FilingDialog mode, it is reset to null even if an
            // earlier helper had set it.
            SendAndFileMailItem = dialogMode == FilingDialogModes.SendAndFileDialog ? invokingObject : null;
            this.TaskPaneControl = taskPaneControl;
            if (taskPaneControl != null)
            {
                this.m_oSelectedOfflineFolders = taskPaneControl.m_oSelectedOfflineFolders;
            }
            this.UpdateTaskPaneOptions = updateTaskPaneOptions;

            // Get the currently active window
            object activeWindow = null;
            // If Outlook's application instance or its active window is null, m_hLastActiveWnd is
            // left as an earlier helper stored it rather than reset to zero.
            if (null != OutlookApplication.Instance)
            {
                activeWindow = OutlookApplication.Instance.ActiveWindow();
            }
            IOleWindow oleWindow = null;
            if (null != activeWindow)
            {
                // The active window object is cast to the COM IOleWindow interface, whose
                // GetWindow method yields the native window handle.
                oleWindow = (IOleWindow)activeWindow;
            }
            if (null != oleWindow)
            {
                oleWindow.GetWindow(out m_hLastActiveWnd);
            }
        }

        /// <summary>
        /// Validates the mode and dialog, wires the event handler, finds a parent window and shows
        /// the dialog matching the mode, or runs the task pane flow directly; the result is
        /// whatever m_eFilingEvent holds once that work returns.
        /// </summary>
        public FilingEvents Execute()
        {
            Log.TraceEnter();

            try
            {
                // A null dialog is accepted only in TaskPaneNoUI mode, where nothing is shown; in
                // the other modes a null dialog is just logged and Execute returns the default
                // Cancel.
                if(null == m_oFilingDialog && FilingDialogModes.TaskPaneNoUI != m_eDialogMode)
                {
                    Log.Debug("Invalid property - m_oFilingDialog");
                }
                else if(FilingDialogModes.DialogNone == m_eDialogMode)
                {
                    // DialogNone does no work, so the returned value is the initial Cancel.
                    Log.Debug("m_eDialogMode is DialogNone");
                }
                else
                {
                    //
                    // Event hookup
                    //
                    if (null != m_oFilingDialog)
                    {
                        // The handler is attached before showing the dialog so it can receive the
                        // dialog's events; the finally block detaches it, which keeps repeated
                        // Execute calls on one dialog from stacking duplicate handlers.
                        m_oFilingDialog.FilingDialogEventHandlers += FilingDialogEventHandler;
                    }

                    // Get the window handle of the inspector/explorer that invoked the filing dialog
                    if (IntPtr.Zero == m_hParentWnd && null != m_oInvokingObject)
                    {
                        // An Inspector or Explorer is cast to IOleWindow to read its own handle,
                        // while a MailItem has no window and borrows the handle captured in the
                        // constructor; any other invoking object leaves the parent handle at zero.
                        var oleWindow = default(IOleWindow);
                        var oInspector = m_oInvokingObject as Inspector;
                        if (null != oInspector)
                        {
                            oleWindow = (IOleWindow)oInspector;
                        }
                        else
                        {
                            var oExplorer = m_oInvokingObject as Explorer;
                            if(null != oExplorer)
                            {
                                oleWindow = (IOleWindow)oExplorer;
                            }
                            else if(m_oInvokingObject is Microsoft.Office.Interop.Outlook.MailItem)
                            {
                                m_hParentWnd = m_hLastActiveWnd;
                            }
                        }

                        if (null != oleWindow)
                        {
                            oleWindow.GetWindow(out m_hParentWnd);
                        }
                    }

                    if (null != TaskPaneControl && null != m_oFilingDialog)
                    {
                        // Seeds the dialog with the task pane's current options so it opens with
                        // the same selections the user sees in the pane.
                        m_oFilingDialog.PreSelectedFilingOptions = TaskPaneControl.GetFilingOptions();
                    }

                    if(null != CustomActionFilingOptions && null != m_oFilingDialog)
                    {
                        // Custom action options, when set by the caller, are passed through to the
                        // dialog unchanged.
                        m_oFilingDialog.CustomFilingOptions = CustomActionFilingOptions;
                    }
                    //
                    // Show the dialog
                    //
                    if (FilingDialogModes.FilingDialog == m_eDialogMode)
                    {
                        // The FilingDialog and SendAndFileDialog modes differ only in which show
                        // method receives the parent handle.
                        Log.Info("Calling ShowAsFileDialog");
                        m_oFilingDialog.ShowAsFileDialog(m_hParentWnd);
                    }
                    else if (FilingDialogModes.SendAndFileDialog == m_eDialogMode)
                    {
                        Log.Info("Calling ShowAsSendAndFileDialog");
                        m_oFilingDialog.ShowAsSendAndFileDialog(m_hParentWnd);
                    }
                    else if(FilingDialogModes.TaskPaneNoUI == m_eDialogMode)
                    {
                        Log.Debug("Calling SendAndFileNoUI");
                        // Because && short-circuits, the BCC warning appears only when server-side
                        // filing is enabled; a Cancel answer records Cancel and skips the
                        // send-and-file work entirely.
                        if(ServerSettings.IsServerSideFilingEnabled() && (DialogResult.Cancel == SendAndFileBCCWarning.ShowBCCWarning(FilingDialogModes.SendAndFileDialog, m_oInvokingObject)))
                        {
                            m_eFilingEvent = FilingEvents.Cancel;
                        }
                        else
                        {
                        // SendAndFileNoUI sets m_eFilingEvent to TaskPaneNoUI itself, so that is
                        // the result unless the send-and-file handler changes it to SendOnly or
                        // Cancel.
                        SendAndFileNoUI();
                    }
                }
                }
            }
            catch(System.Exception ex)
            {
                // Any exception is logged and swallowed; the finally block still unhooks the
                // handler and Execute returns the event recorded so far.
                WProdCloudLog.PublishException(ExceptionType.AppException, ex, "FilingHelper.Execute");
            }
            finally
            {
                //
                // Event unhooking
                //
                if(null != m_oFilingDialog)
                {
                    m_oFilingDialog.FilingDialogEventHandlers -= FilingDialogEventHandler;
                }
            }

            Log.TraceExit();
            // Return value examples: dialog reports File, so File is returned; the BCC warning is
            // cancelled, so Cancel is returned; nothing reported, so the initial Cancel is
            // returned.
            return m_eFilingEvent;
        }

        /// <summary>
        /// Receives the dialog's result, records it for Execute, then dispatches on the event type;
        /// exceptions from any branch are logged and not rethrown to the dialog.
        /// </summary>
        protected void FilingDialogEventHandler(ref FilingDialogEventArgs Args)
        {
            try
            {
                // The event is stored before any handling, so Execute reports the dialog's choice
                // even if the work below throws; HandleSendAndFileEvent may later overwrite it
                // with SendOnly or Cancel.
                m_eFilingEvent = Args.FilingEvent;
                Log.Debug("FilingEvent: " + m_eFilingEvent.ToString());
                if (FilingEvents.Cancel == Args.FilingEvent)
                {
                    Log.Debug("Filing dialog cancelled.");
                    if(FilingDialogModes.SendAndFileDialog == m_eDialogMode)
                    {
                        // On cancel the mode picks which notification to call; its return value is
                        // ignored here.
                        Fire_OnSend(ref Args);
                    }
                    else if(FilingDialogModes.FilingDialog == m_eDialogMode)
                    {
                        Fire_OnFile(ref Args);
                    }
                }
                else if (FilingEvents.File == Args.FilingEvent)
                {
                    // Options are kept on the helper before filing so that they can be copied back
                    // into the task pane afterwards.
                    FilingOptions = Args.FilingOptions;
                    HandleFileEvent(ref Args);
                    if(UpdateTaskPaneOptions && null != TaskPaneControl)
                    {
                        // Only when the caller asked for it are the dialog's chosen options pushed
                        // back into the task pane, and only after filing has run.
                        TaskPaneControl.SetFilingOptions(FilingOptions);
                    }
                }
                else if (FilingEvents.SendAndFile == Args.FilingEvent)
                {
                    FilingOptions = Args.FilingOptions;
                    HandleSendAndFileEvent(ref Args);
                    if (UpdateTaskPaneOptions && null != TaskPaneControl)
                    {
                        TaskPaneControl.SetFilingOptions(FilingOptions);
                    }
                }
                else if(FilingEvents.SendOnly == Args.FilingEvent)
                {
                    // Fire_OnSend returns SendAndFile, so this branch proceeds; for a MailItem it
                    // clears the inbox-filer flag and, when configured, strips duplicate luggage
                    // tags from the subject.
                    if (FilingEvents.Cancel != Fire_OnSend(ref Args))
                    {
                        if (m_oInvokingObject is MailItem)
                        {
                            ResetProcessInboxFiler((MailItem)m_oInvokingObject);
                            if (ConfigFileReader.RemoveLuggageTagForSendOnly)
                            {
                                RemoveLuggageTagForSendOnly((MailItem)m_oInvokingObject);
                            }
                        }
                    }
                }
            }
            catch(System.Exception EX)
            {
                daldaTia.iwObjects.WProdCloudLog.PublishException(daldaTia.Utilities.ExceptionType.AppException, EX, "FilingHelper.FilingDialogEventHandler");
            }            
        }

        /// <summary>
        /// Writes the string "FALSE" to the property named by Constants.sProcessInboxFiler and
        /// saves the item; a null item does nothing, and COM errors are logged rather than thrown.
        /// </summary>
        internal static void ResetProcessInboxFiler(MailItem oMailBeingSent)
        {
            try
            {
                var oPropAccessor = oMailBeingSent?.PropertyAccessor;
                if (null != oPropAccessor)
                {
                    oPropAccessor.SetProperty(Constants.sProcessInboxFiler, "FALSE");
                }
                if (null != oMailBeingSent)
                {
                    oMailBeingSent.Save();
                }
            }
            catch (System.Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.AppException, ex, "FilingHelper.ResetProcessInboxFiler");
            }
        }

        /// <summary>
        /// Counterpart that writes "TRUE" to the sent-filer property; HandleSendAndFileEvent calls
        /// it after the subject and recipients are final, so this Save also persists those edits.
        /// </summary>
        protected void SetProcessSentFiler(MailItem oMailBeingSent)
        {
            try
            {
                var oPropAccessor = oMailBeingSent?.PropertyAccessor;
                if (null != oPropAccessor)
                {
                    oPropAccessor.SetProperty(Constants.sProcessSentFiler, "TRUE");
                }
                if (null != oMailBeingSent)
                {
                    oMailBeingSent.Save();
                }
            }
            catch (System.Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.AppException, ex, "FilingHelper.sProcessSentFiler");
            }
        }

        ///<summary> Remove Luggage tag only if server has multiple daldaTia tags in the email subject line </summary>
        internal static bool RemoveLuggageTagForSendOnly(MailItem oItemBeingSent)
        {
            // Returns true only when the subject was replaced; a null item throws inside the try,
            // is logged, and yields false.
            bool bRemoved = false;
            try
            {
                var sSubject = oItemBeingSent.Subject;
                // Subjects that are empty or lack the FirmID text are left untouched without
                // calling the tag parser.
                if (!string.IsNullOrEmpty(sSubject) && sSubject.Contains(ConfigFileReader.FirmID))
                {
                    var oTag = LuggageTag.ExtractDuplicateLuggageTags(oItemBeingSent.Subject);
                    if (!string.IsNullOrEmpty(oTag))
                    {
                        // The extractor's non-empty result becomes the whole new subject; an empty
                        // result means there was nothing to remove and the subject stays as it is.
                        oItemBeingSent.Subject = oTag;
                        if (MAPISession.IsExchangeOnlineMode)
                        {
                            // Saved here only in Exchange online mode, the opposite of the
                            // condition used for the saves in HandleSendAndFileEvent.
                            oItemBeingSent.Save();
                        }
                        bRemoved = true;
                    }
                }
            }
            catch (System.Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.AppException, ex, "FilingHelper.RemoveLuggageTagForSendOnly");
            }
            return bRemoved;
        }

        /// <summary>
        /// Files the invoking Explorer's selection or Inspector's item into the chosen online
        /// locations, grouped by database, and then into offline folders, marking the event Cancel
        /// if the user cancels mid-way.
        /// </summary>
        private void HandleFileEvent(ref FilingDialogEventArgs EventArgs)
        {
            // serverConnection is reused as the connection for offline folders, so the value it
            // holds at the end of the database loop matters.
            IiClientV2 serverConnection = null;
            OutlookItem oWorkspace = null;

            try
            {
                if (null == m_oInvokingObject)
                {
                    Log.Error("Invalid property - m_oInvokingObject");
                    return;
                }

                // Fire_OnFile returns File, so this check passes and filing continues.
                if (FilingEvents.Cancel == Fire_OnFile(ref EventArgs))
                {
                    Log.Info("Process has been cancelled by custom handler");
                    return;
                }

                // Filing needs at least one online location or one offline folder; with zero of
                // both the method returns having filed nothing.
                if((1 > EventArgs.SelectedLocations.Count) && (EventArgs.m_oSelectedOfflineFolders.Count <= 0))
                {
                    Log.Warn("Selcted locations is empty");
                    return;
                }

                // An empty primary moniker stops filing even when locations were selected.
                if (string.IsNullOrEmpty(EventArgs.PrimaryLocationMoniker))
                {
                    Log.Warn("Primary location moniker is empty");
                    return;
                }

                // Connect to primary location server
                if (null != EventArgs.SelectedLocations.PrimaryLocation)
                {
                    // A missing primary folder aborts; an empty folder ID skips the connection
                    // attempt but filing continues; a failed connection aborts.
                    var oLocation = EventArgs.SelectedLocations.PrimaryLocation.Folder;
                    if (null == oLocation)
                    {
                        Log.Warn("Could not get primary location object");
                        return;
                    }
                    string sLocationID = oLocation.ID;
                    if(!string.IsNullOrEmpty(sLocationID))
                    {
                        serverConnection = ConnectionMgr.GetRestClientByObjectID(sLocationID);
                        if (null == serverConnection)
                        {
                            return;
                        }
                    }
                }

                // Get sever side filing flag from primary location object
                bool bSSF = false;
                // The server-side filing flag is read from the primary location's moniker; the ?.
                // chain passes null when the locations or primary location are missing.
                bSSF = ServerSettings.GetServerSideFilingFlagFromObjectID(EventArgs.SelectedLocations?.PrimaryLocation?.Moniker);

                //
                //
                // Iterate through each location.
                // Create a dictionary of FilingLocations object per database.
                // Key is database id, value is a FilingLocations object.
                // 
                var databaseFilingLocations = new Dictionary<string, FilingLocations>();

                // Maps a lowercased database name to a semicolon-joined list of offline folder
                // ObjIDs.
                var OfflineFilingLocations = new Dictionary<string, string>();

                // Offline folders are grouped only when no online location is selected, so a mix
                // of both files only to the online locations.
                if (0 < EventArgs.SelectedLocations.Count)
                {
                    foreach (var eachLocation in EventArgs.SelectedLocations.LocationObjects)
                    {
                        // Lowercasing the key makes "DB1" and "db1" share one FilingLocations
                        // group.
                        var sKey = eachLocation.Database.ToLowerInvariant();

                        if (!databaseFilingLocations.ContainsKey(sKey))
                        {
                            var oFilingLocationObject = new FilingLocations();
                            databaseFilingLocations[sKey] = oFilingLocationObject;

                            var bNotUsed = false;
                            // FilingLocations.Add reports through its ref flag, which is not read
                            // here.
                            oFilingLocationObject.Add(eachLocation, ref bNotUsed);
                        }
                        else
                        {
                            var oFilingLocationObject = databaseFilingLocations[sKey];

                            var bNotUsed = false;
                            oFilingLocationObject.Add(eachLocation, ref bNotUsed);
                        }
                    }
                }

                else if (0 < EventArgs.m_oSelectedOfflineFolders.Count)
                {
                    string strOffline = "";
                    // Example: offline folders (DB1, a), (db1, b), (DB2, c) give {"db1": "a;b",
                    // "db2": "c"}, one moniker string per database.
                    foreach (var eachLocation in EventArgs.m_oSelectedOfflineFolders)
                    {
                        var sKey = eachLocation.Database.ToLowerInvariant();

                        if (OfflineFilingLocations.ContainsKey(sKey))
                        {
                            strOffline = OfflineFilingLocations[sKey] + ";" + eachLocation.ObjID;
                            OfflineFilingLocations[sKey] = strOffline;
                        }
                        else
                        {
                            OfflineFilingLocations[sKey] = eachLocation.ObjID;
                        }
                    }
                }
                //
                //
                // Process one database's selected locations at a time.
                // Could be more than 1 database selected.
                // 
                // Create a new filing req for this bunch of selected locations.
                //
                var nFilingOptions = GlobalFunctions.GetFilingOptions(
                    EventArgs.FilingOptions.Delete,
                    EventArgs.FilingOptions.Private,
                    EventArgs.FilingOptions.Print,
                    EventArgs.FilingOptions.Approve,
                    EventArgs.FilingOptions.Docket,
                    EventArgs.FilingOptions.CreateTask,
                    EventArgs.FilingOptions.Rename);

                // Before this, the seven dialog options are combined by
                // GlobalFunctions.GetFilingOptions into the single value that SetFilingOptions
                // takes; an Explorer files its current selection, anything else is treated as an
                // Inspector.
                var oExplorer = m_oInvokingObject as Explorer;
                if (null != oExplorer)
                {
                    // A null selection returns without filing anything.
                    var oSelection = oExplorer.Selection;
                    if(null == oSelection)
                    {
                        return;
                    }
                    // Only this Explorer request receives the helper's Profile; the Inspector
                    // request below does not set one.
                    var oFilingReq = new CFilingRequest(oExplorer, TaskPaneControl, bSSF);
                    oFilingReq.SetFilingOptions(nFilingOptions);
                    oFilingReq.Profile = this.Profile;
                    
                    // MultiFiling is set when more than one database is involved, e.g. locations
                    // in "db1" and "db2".
                    if (databaseFilingLocations.Count > 1)
                    {
                        oFilingReq.MultiFiling = true;
                    }

                    foreach (var eachFilingLocationsObject in databaseFilingLocations)
                    {
                        var oFilingLocationsObject = eachFilingLocationsObject.Value;

                        // Get a server connection...
                        serverConnection = ConnectionMgr.GetRestClientByObjectID(oFilingLocationsObject.PrimaryLocation.Moniker);
                        // Each database gets its own connection from its primary location moniker
                        // and adds its items to the same request, one database at a time.
                        oFilingReq.AddItemsToFilingRequest(serverConnection, oFilingLocationsObject);
                        if (oFilingReq.UserCancelled)
                        {
                            break; // Well, if the user cancelled, so be it.
                        }
                    }
                    // After a cancel the offline folders are skipped and the event is marked
                    // Cancel for the caller.
                    if (oFilingReq.UserCancelled)
                    {
                        EventArgs.FilingEvent = FilingEvents.Cancel;
                        return;
                    }
                    foreach (var eachOfflineFilingLocation in OfflineFilingLocations)
                    {
                        var strMonikers = eachOfflineFilingLocation.Value;
                        // Offline folders are added with no FilingLocations and their moniker
                        // string; the connection is whichever one the database loop assigned last,
                        // else the primary-location connection, else null.
                        oFilingReq.AddItemsToFilingRequest(serverConnection, null, strMonikers);
                        if (oFilingReq.UserCancelled)
                        {
                            EventArgs.FilingEvent = FilingEvents.Cancel;
                            break; // Well, if the user cancelled, so be it.
                        }
                    }
                }
                else
                {
                    // The Inspector's current item is wrapped as an OutlookItem; that wrapper is
                    // later used to update the filing suggestions.
                    var oInspector = m_oInvokingObject as Inspector;
                    if (null != oInspector)
                    {
                        oWorkspace = new OutlookItem(oInspector.CurrentItem);
                        // The request is built around the single item, with the same options and
                        // multi-database rule as the Explorer path.
                        var oFilingReq = new CFilingRequest(oWorkspace, TaskPaneControl, bSSF);
                        oFilingReq.SetFilingOptions(nFilingOptions);
                        if (databaseFilingLocations.Count > 1)
                        {
                            oFilingReq.MultiFiling = true;
                        }

                        foreach (var eachFilingLocationsObject in databaseFilingLocations)
                        {
                            var oFilingLocationsObject = eachFilingLocationsObject.Value;
                            serverConnection = ConnectionMgr.GetRestClientByObjectID(oFilingLocationsObject.PrimaryLocation.Moniker);
                            // Here a cancel only breaks this loop and marks the event Cancel; the
                            // offline loop below still runs.
                            oFilingReq.AddItemsToFilingRequest(serverConnection, oFilingLocationsObject);
                            if (oFilingReq.UserCancelled)
                            {
                                EventArgs.FilingEvent = FilingEvents.Cancel;
                                break; // Well, if the user cancelled, so be it.
                            }
                        }
                        // Offline monikers are added with the last assigned connection, as in the
                        // Explorer path.
                        foreach (var eachOfflineFilingLocation in OfflineFilingLocations)
                        {
                            var strMonikers = eachOfflineFilingLocation.Value;
                            oFilingReq.AddItemsToFilingRequest(serverConnection, null, strMonikers);
                            if (oFilingReq.UserCancelled)
                            {
                                EventArgs.FilingEvent = FilingEvents.Cancel;
                                break; // Well, if the user cancelled, so be it.
                            }
                        }
                    }
                    else
                    {
                        // Anything other than an Explorer or Inspector, such as a MailItem, is
                        // logged and nothing is filed.
                        Log.Error("Could not get inspector object");
                        return;
                    }
                }
                //
                // Update the recent filing suggestions list
                // 
                if ((null != EventArgs.SelectedLocations) && (null != EventArgs.SelectedLocations.PrimaryLocation) && (null != oWorkspace))
                {
                    // oWorkspace is set only on the Inspector path, so recent suggestions are
                    // updated only when a single item was filed from an Inspector.
                    Globals.SuggestionDB.AddToFilingSuggestions(EventArgs.SelectedLocations.LocationObjects, oWorkspace.InternalItem, EventArgs.FilingOptions.Private);
                }
            }
            catch (System.Exception Ex)
            {
                // Exceptions are logged and swallowed; the event arguments keep whatever
                // FilingEvent was set before the failure.
                WProdCloudLog.PublishException(ExceptionType.AppException, Ex, "FilingHelper.HandleFileEvent");
            }
        }

        // Handle File and Send action
        private void HandleSendAndFileEvent(ref FilingDialogEventArgs EventArgs)
        {
            // Send-and-file: optionally renames the description, tags the subject, adds folder
            // email addresses as recipients, marks the item for the sent filer, writes custom MAPI
            // properties and saves them through a MAPIEx wrapper.
            Interop.IMANMAPI.MAPIExCustomProps moMAPIExCustomProps = null;
            Interop.IMANMAPI.MAPIExMessage mxMessage = null;

            try
            {
                Log.Info("HandleSendAndFileEvent - Begin");
                // Fire_OnSend returns SendAndFile, so this check passes.
                if (FilingEvents.Cancel == Fire_OnSend(ref EventArgs))
                {
                    Log.Info("Process has been cancelled by custom handler");
                    return;
                }

                // With no registered email domains and no offline folders, nothing is tagged or
                // stamped and the result becomes SendOnly.
                if (ServerSettings.AllEmailDomains.Count == 0 && 0 == EventArgs.m_oSelectedOfflineFolders.Count)
                {
                    Log.Info("RegisteredDomains.Count is 0 or No Offline Folder is selected");
                    this.m_eFilingEvent = FilingEvents.SendOnly;
                }
                else
                {
                    // A null invoking object casts to null and is caught by the check below; an
                    // object that is not a MailItem throws here and ends in the outer catch.
                    var oMailItem = (Microsoft.Office.Interop.Outlook.MailItem)m_oInvokingObject;
                    if (null == oMailItem)
                    {
                        Log.Error("EventArgs does contain a valid MailHandler object");
                        return;
                    }

                    // The item is saved before renaming and tagging except in Exchange online
                    // mode.
                    if (!MAPISession.IsExchangeOnlineMode)
                    {
                        oMailItem.Save();
                    }

                    // RenameEmailsSubject returns false both when renaming is off and when the
                    // user cancels; only the second case sets Cancel on the arguments, so only
                    // that one stops here.
                    if(!RenameEmailsSubject(oMailItem.Subject, ref EventArgs))
                    {
                        if (EventArgs.FilingEvent == FilingEvents.Cancel)
                        {
                            this.m_eFilingEvent = FilingEvents.Cancel;
                            Log.Info("HandleSendAndFileEvent - Rename - Cancel End");
                            return;
                        }
                    }

                    if (ConfigFileReader.IncludeLuggageTag)
                    {
                        //
                        // Append the luggage tag to the email subject.
                        //
                        string sTaggedEmailSubject = string.Empty;
                        // Example: one online location tags from the primary location; no online
                        // locations but offline folders tag from the first folder; two online
                        // locations and no offline folders leave the tag empty and the subject
                        // unchanged.
                        if ((null != EventArgs.SelectedLocations) && (1 == EventArgs.SelectedLocations.Count))
                        {
                            sTaggedEmailSubject = EMMUtilities.GetTaggedSubject.Invoke(oMailItem.Subject, EventArgs.SelectedLocations.PrimaryLocation, EventArgs.FilingOptions.Private);
                        }
                        else if(null != EventArgs.m_oSelectedOfflineFolders)
                        {
                            List<TagItems> folders = EventArgs.m_oSelectedOfflineFolders;
                            if (0 < folders.Count)
                            {
                                sTaggedEmailSubject = EMMUtilities.GetTaggedSubjectFromMoniker.Invoke(oMailItem.Subject, folders[0], EventArgs.FilingOptions.Private);
                            }
                        }

                        // The subject is only rewritten when tagging produced something different
                        // and non-empty.
                        if ((sTaggedEmailSubject != oMailItem.Subject) && !string.IsNullOrEmpty(sTaggedEmailSubject))
                        {
                            // Only update the email subject if it's different.
                            oMailItem.Subject = sTaggedEmailSubject;
                        }
                    }
                    //
                    // set sent email address as the filing locations folder email address
                    // so that we check Sent Items mails in Export foldeer incase of offline locations
                    if (null != EventArgs.m_oSelectedOfflineFolders && EventArgs.m_oSelectedOfflineFolders.Count > 0)
                    {
                        // Each offline folder's ObjID is appended to OfflineLocations, e.g. ""
                        // then "a" then "a;b".
                        List<TagItems> folders = EventArgs.m_oSelectedOfflineFolders;
                        for (int index = 0; index < folders.Count; index++)
                        {
                            string strObjId = folders[index].ObjID;
                            if (string.IsNullOrEmpty(OfflineLocations))
                            {
                                OfflineLocations = strObjId;
                            }
                            else
                            {
                                // Offline folders are converted to email addresses and added as
                                // recipients only when UseFolderAddresses is configured; a null or
                                // empty address is skipped inside AddEMailAddresstoEMail.
                                string Locations = new StringBuilder().Append(OfflineLocations).Append(";").Append(strObjId).ToString();
                                OfflineLocations = Locations;
                            }
                            if (ConfigFileReader.UseFolderAddresses)
                            {
                                // convert moniker into email address...
                                string strFolderEmail = EMMUtilities.GetFolderEmailAddressFromTag.Invoke(folders[index], EventArgs.FilingOptions.Private, false);
                                //
                                // if the address is null, it is the OOB
                                this.AddEMailAddresstoEMail(strFolderEmail, oMailItem);
                            }
                        }
                    }
                    else
                    {
                        // With no offline folders the online selection is used; the locations are
                        // also stored in FilingLocationsObject for callers to read.
                        var oSelectedFolders = EventArgs.SelectedLocations.GetSelectedFolders();
                        // set sent email address as the filing locations folder email address
                        // so that we check Sent Items mails in Export foldeer
                        FilingLocationsObject = EventArgs.SelectedLocations;
                        Log.Debug("Resolve Begin. Count = " + oSelectedFolders.Count.ToString());
                        // When folder addresses are enabled, each selected folder's email address
                        // is added as a recipient, with empty results skipped.
                        if (ConfigFileReader.UseFolderAddresses)
                        {
                            for (int index = 0; index < oSelectedFolders.Count; index++)
                            {
                                var oFolder = oSelectedFolders[index] as WFolder;
                                string strFolderEmail = EMMUtilities.GetFolderEmailAddress.Invoke(oFolder, EventArgs.FilingOptions.Private, false);
                                //
                                // if the address is null, it is the OOB
                                this.AddEMailAddresstoEMail(strFolderEmail, oMailItem);
                            }
                        }
                    }
                    Log.Debug("Resolve end. ");

                    // The sent-filer flag is written and saved only after the subject and
                    // recipients are settled.
                    SetProcessSentFiler(oMailItem);

                    // A second save runs only when SendAndFileEncryptedEmails is 0 and not in
                    // Exchange online mode.
                    if ((0 == ConfigFileReader.SendAndFileEncryptedEmails) && !MAPISession.IsExchangeOnlineMode)
                    {
                        oMailItem.Save();
                    }

                    // The MAPIEx wrapper is attached to the item's underlying MAPI object, so
                    // properties set on it apply to the same message.
                    mxMessage = GlobalFunctions.CreateMAPIExMessage.Invoke();
                    mxMessage.MAPIOBJECT = oMailItem.MAPIOBJECT;

                    // Delete either sets a boolean MAPI property on the message when
                    // DeletePermanently is 1, or points the sent copy at the Deleted Items folder.
                    if (EventArgs.FilingOptions.Delete)
                    {
                        if (ConfigFileReader.DeletePermanently == 1)
                        {
                            mxMessage.SetProperty(0x0E01000B, true);
                        }
                        else
                        {
                            oMailItem.SaveSentMessageFolder = OutlookApplication.Instance.Session.GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderDeletedItems);
                        }
                    }

                    // AddXHeader writes the guid, locations, description and option flags as
                    // custom properties on the wrapped message before it is saved.
                    AddXHeader(ref mxMessage, ref EventArgs);

                    // When PrintSentItems is 0 the message is flagged as printed here and printed
                    // directly below; otherwise only a "Print.Email" custom property is set.
                    if (EventArgs.FilingOptions.Print)
                    {
                        if (ConfigFileReader.PrintSentItems == 0)
                        {
                            mxMessage.SetMessagePrintedFlag();
                        }
                    }

                    //
                    // save the message
                    // Cannot save in draft mode
                    //
                    mxMessage.SaveChanges();

                    //
                    // Follow up items
                    //

                    if (EventArgs.FilingOptions.Print)
                    {
                        // After the wrapper's changes are saved, printing is tried; a print
                        // failure sets the result to Cancel and shows the error to the user over
                        // the parent window.
                        try
                        {
                            //
                            // Workaround
                            // Printing doesnt work when the message has attachments.
                            // Need to convert to html format and print.
                            //
                            if (ConfigFileReader.PrintSentItems == 0)
                            {
                                oMailItem.PrintOut();
                            }
                            else
                            {
                                mxMessage.SetCustomProp("Print.Email", PropertySetId.MAPIEXCustomPropPS_Public_Strings, "1");
                            }
                        }
                        catch (System.Exception Ex)
                        {
                            m_eFilingEvent = FilingEvents.Cancel;

                            daldaTia.iwObjects.WProdCloudLog.PublishException(ExceptionType.AppException, Ex, "");
                            daldaTia.iwObjects.iwMessageBox.Show(new WindowWrapper(m_hParentWnd), Ex.Message, daldaTia.Common.Properties.LocalizableResources.daldaTiaLabel, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                    }

                    //
                    // Update the recent filing suggestions list
                    // 
                    if ((null != EventArgs.SelectedLocations) && (null != EventArgs.SelectedLocations.PrimaryLocation))
                    {
                        // Recent suggestions record the online locations for this mail with the
                        // private flag.
                        Globals.SuggestionDB.AddToFilingSuggestions(EventArgs.SelectedLocations.LocationObjects, oMailItem, EventArgs.FilingOptions.Private);
                    }
                }
            }
            catch (System.Exception Ex)
            {
                // Other exceptions are logged and swallowed, so the caller sees whatever
                // m_eFilingEvent held before the failure.
                WProdCloudLog.PublishException(ExceptionType.AppException, Ex);
            }
            finally
            {
                if (null != moMAPIExCustomProps)
                {
                    Marshal.ReleaseComObject(moMAPIExCustomProps);
                }
                // The wrapper is detached from the MAPI object before its COM reference is
                // released.
                if (null != mxMessage)
                {
                    mxMessage.Detach();
                    Marshal.ReleaseComObject(mxMessage);
                }
            }
            Log.Info("HandleSendAndFileEvent - End");
        }

        //
        //  Now that the emails are filed, update the recipients list to consider the daldaTia email domains
        //
        internal void AddEMailAddresstoEMail(string sEmailAddress, MailItem oMailBeingSent)
        {
            // Check for a valid sEmailAddress
            if(!string.IsNullOrEmpty(sEmailAddress))
            {
                //
                // Check to see if we have any email items
                var oRecipients = oMailBeingSent.Recipients;
                // The address is added as a recipient with the configured type; if Resolve fails,
                // only a debug line is written and the unresolved recipient stays on the mail.
                if (null != oRecipients)
                {
                    var oRecipient = oRecipients.Add(sEmailAddress);
                    if (null != oRecipient)
                    {
                        oRecipient.Type = ConfigFileReader.EmailAddressType;
                        if (!oRecipient.Resolve())
                        {
                            Log.Debug("Recipient.Resolve() failed: FolderEmailAddress=" + sEmailAddress);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Encodes the string as UTF-16 little-endian bytes via UnicodeEncoding, then Base64; e.g.
        /// "A" gives bytes 41 00 and the result "QQA=".
        /// </summary>
        public static string GetBase64EncodedString(string strDecodedBase64String)
        {
            return System.Convert.ToBase64String(new UnicodeEncoding().GetBytes(strDecodedBase64String));
        }

        /// <summary>
        /// Joins the tag items' ObjIDs with ";"; e.g. [a, b] gives "a;b", and an empty list gives
        /// "".
        /// </summary>
        static string GetMonikersFromTagItems(List<TagItems> listTagItems)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var oTagItem in listTagItems)
            {
                if (sb.Length > 0)
                {
                    sb.Append(";");
                }
                sb.Append(oTagItem.ObjID);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns null when the locations or their moniker list are null; otherwise joins the
        /// monikers with ";", giving "" for an empty list.
        /// </summary>
        static string GetMonikersFromSelectedLocations(FilingLocations oFilingLocations)
        {
            string sMonikersList = null;
            string[] monikersArray = oFilingLocations?.MonikersList?.ToArray();
            if (monikersArray != null)
            {
                sMonikersList = string.Join(";", monikersArray);
            }
            return sMonikersList;
        }

        /// <summary>
        /// Prefers the online location monikers and falls back to the offline folders when that
        /// list is null or empty.
        /// </summary>
        static string GetFilingLocationsForXHeader(FilingDialogEventArgs EventArgs)
        {
            string sFilingLocationsList = GetMonikersFromSelectedLocations(EventArgs.SelectedLocations);
            if (string.IsNullOrEmpty(sFilingLocationsList))
            {
                sFilingLocationsList = GetMonikersFromTagItems(EventArgs.m_oSelectedOfflineFolders);
            }
            return sFilingLocationsList;
        }

        /// <summary>
        /// Non-ref overload that forwards to the ref version; changes made to the parameters stay
        /// local to this call.
        /// </summary>
        static void AddXHeader(MAPIExMessage mxMessage, FilingDialogEventArgs EventArgs)
        {
            AddXHeader(ref mxMessage, ref EventArgs);
        }
        /// <summary>
        /// Builds one MAPIExCustomProps set holding the guid header, filing location, optional
        /// base64 description, location list and option flags, and applies it to the message in a
        /// single call.
        /// </summary>
        static void AddXHeader(ref MAPIExMessage mxMessage, ref FilingDialogEventArgs EventArgs)
        {
            MAPIExCustomProps moMAPIExCustomProps = null;
            try
            {
                //
                // An "x-wsguid" (name is case sensitive) is sent in a custom property of type 12
                // You can send a random string. So we send the firmid + GUID 
                //
                string sFirmID = ConfigFileReader.FirmID;
                // Location example: a primary location gives its folder ID; otherwise the first
                // offline folder's ObjID; with neither, it stays "".
                string sFilingLocation = "";

                if (null != EventArgs.SelectedLocations.PrimaryLocation)
                {
                    sFilingLocation = EventArgs.SelectedLocations.PrimaryLocation.Folder.ID;
                }
                else if (EventArgs.m_oSelectedOfflineFolders.Count > 0)
                {
                    sFilingLocation = EventArgs.m_oSelectedOfflineFolders[0].ObjID;
                }

                //
                // Create a new GUID to identify the email.
                // Note: GUID cannot be more than 64 characters, so removing the hyphens that exist in the guid
                //  
                //
                // ID will be of the form:
                // FIRMID-GUID
                //
                string sID = Guid.NewGuid().ToString().Replace("-", "");
                // "N"-style hex of a new Guid (32 characters) joined to the firm ID, so the result
                // is the firm ID's length plus 33 characters.
                string sWizardComponentGUID = string.Format("{0}-{1}", sFirmID, sID);
                Log.Info("AddXHeader wsguid = " + sWizardComponentGUID);

                // The property set is created through MAPILoader and released in the finally
                // block.
                moMAPIExCustomProps = (MAPIExCustomProps)MAPILoader.New_MAPIExCustomProps();
                moMAPIExCustomProps.Add("x-wsguid", PropertySetId.MAPIEXCustomPropPS_INTERNET_HEADERS, MAPIExDataType.MAPIExDataType_String, sWizardComponentGUID);
                
                //
                // Use FilingLocation to store filing location.
                // AddInCommon will use this prop for CID so that the filed version jump to the very filing location.
                //
                moMAPIExCustomProps.Add("FilingLocation", PropertySetId.MAPIEXCustomPropPS_Public_Strings, MAPIExDataType.MAPIExDataType_String, sFilingLocation);

                // A description is written only when the rename step supplied one.
                if (!string.IsNullOrEmpty(EventArgs.EmailDescription))
                {
                    //
                    // Append "[daldaTia Work: xxx] " to the description to make sure the description is not to long.
                    // In case it is too long, prepared it with ellipsis sign
                    //
                    string EmailSubjectString = EventArgs.EmailDescription;
                    LuggageTag result;
                    // When configured and the subject parses as a luggage tag, the description is
                    // trimmed with that tag in mind before encoding.
                    if (ConfigFileReader.AddLuggageTagToCustomDescription && LuggageTag.TryParse(mxMessage.Subject, out result))
                    {
                        //
                        // trim if not more than signification characters
                        //
                        EmailSubjectString = EMMUtilities.GetSubjectMaxLength.Invoke(EmailSubjectString, result, false);

                    }

                    // The description is stored Base64-encoded over UTF-16 bytes, as
                    // GetBase64EncodedString does.
                    string base64Subject = GetBase64EncodedString(EmailSubjectString);
                    moMAPIExCustomProps.Add("EmailDescription", PropertySetId.MAPIEXCustomPropPS_Public_Strings, MAPIExDataType.MAPIExDataType_String, base64Subject);
                }

                // The full location list is written only when non-empty.
                string sAllFilingLocationsList = GetFilingLocationsForXHeader(EventArgs);
                if (!string.IsNullOrEmpty(sAllFilingLocationsList))
                {
                    moMAPIExCustomProps.Add("daldaTia.SendAndFile.FilingLocations", PropertySetId.MAPIEXCustomPropPS_INTERNET_HEADERS, MAPIExDataType.MAPIExDataType_String, sAllFilingLocationsList);
                }

                // Docket, Delete and Private each add one marker property only when selected;
                // unselected options add nothing.
                if (EventArgs.FilingOptions.Docket)
                {
                    moMAPIExCustomProps.Add("x-wsCustom25", PropertySetId.MAPIEXCustomPropPS_INTERNET_HEADERS, MAPIExDataType.MAPIExDataType_String, "Y");
                }

                if(EventArgs.FilingOptions.Delete)
                {
                    moMAPIExCustomProps.Add("Move", PropertySetId.MAPIEXCustomPropPS_Public_Strings, MAPIExDataType.MAPIExDataType_String, "TRUE");
                }

                if (EventArgs.FilingOptions.Private)
                {
                    moMAPIExCustomProps.Add("FileAsPrivate", PropertySetId.MAPIEXCustomPropPS_Public_Strings, MAPIExDataType.MAPIExDataType_String, "TRUE");
                }

                // Nothing reaches the message until this single call; if any step above throws, no
                // custom property is written and the exception is logged as fatal but not
                // rethrown.
                mxMessage.SetCustomProps(moMAPIExCustomProps);
            }
            catch (System.Exception Ex)
            {
                WProdCloudLog.PublishException(ExceptionType.FatalAppException, Ex, "FilingHelper.AddXHeader");
            }
            finally
            {
                if (null != moMAPIExCustomProps)
                {
                    try
                    {
                        // Release failures are swallowed so cleanup never throws from the finally
                        // block.
                        Marshal.ReleaseComObject(moMAPIExCustomProps);
                    }
                    catch { }
                }
            }
        }
        /// <summary>
        /// Shows a one-row rename form prefilled with the subject; returns true only on OK, storing
        /// the edited text as the email description, and sets Cancel on the arguments when the form
        /// is not accepted.
        /// </summary>
        protected static bool RenameEmailsSubject( string sSubject, ref FilingDialogEventArgs EventArgs)
        {
            bool bResult = false;

            try
            {
                // With Rename off, false is returned without changing FilingEvent, so the caller
                // continues.
                if(!EventArgs.FilingOptions.Rename)
                {
                    Log.Debug("RenameEmailsSubject: Rename option is not selected");
                    return bResult;
                }

                int nCurrentEmail = 1;
                var oEmailRenameForm = iwForms.WEmailRenameForm.CreateInstance();
                var oEmailRenameData = new daldaTia.iwObjects.WEmailRenameDataSource();
                // The single row is keyed "1" and holds the current subject.
                oEmailRenameData.Add(new WEmailRenameData(nCurrentEmail.ToString(), sSubject));

                // MaxCount comes from configuration.
                oEmailRenameForm.MaxCount = ConfigFileReader.RenameEmailsMaximum;
                oEmailRenameForm.DataSource = oEmailRenameData;

                bResult = oEmailRenameForm.ShowForm() == DialogResult.OK;
                // OK with at least one row stores row 0's current value as the email description;
                // any other outcome marks the event Cancel.
                if(bResult && oEmailRenameData.Count > 0)
                {
                    EventArgs.EmailDescription = oEmailRenameData[0].CurrentValue;
                }
                else
                {
                    EventArgs.FilingEvent = FilingEvents.Cancel;
                }
                // The form is disposed only on the normal path; an exception before this skips it,
                // is logged, and returns false.
                oEmailRenameForm.DisposeForm();
            }
            catch (System.Exception ex)
            {
                daldaTia.iwObjects.WProdCloudLog.PublishException(ExceptionType.AppException, ex, "FilingHelper:RenameEmailsSubject");
            }

            return bResult;
        }

        /// <summary>
        /// Ignores both arguments and always returns SendAndFile.
        /// </summary>
        internal static FilingEvents Fire_OnSend(ref FilingDialogEventArgs Args, bool bFileDialogDisplayed = true)
        {
            // regardless of the result, the send mail is always done
            return FilingEvents.SendAndFile;
        }

        /// <summary>
        /// Ignores both arguments and always returns File.
        /// </summary>
        internal static FilingEvents Fire_OnFile(ref FilingDialogEventArgs Args, bool bFileDialogDisplayed = true)
        {
            return FilingEvents.File;
        }

        /// <summary>
        /// Static helper that raises the filing dialog if it is visible, returning true; otherwise
        /// it tries once to refocus the last active window and returns false.
        /// </summary>
        internal static bool BringFileDialogToFront()
        {
            if (null != m_oFilingDialog && m_oFilingDialog.Visible)
            {
                m_oFilingDialog.BringToFront();
                return true;
            }
            else if (null != m_oFilingDialog && IntPtr.Zero != m_hLastActiveWnd)
            {
                // Errors from SetForegroundWindow are swallowed.
                try
                {
                    UnManagedMethods.SetForegroundWindow(m_hLastActiveWnd);
                }
                catch { }
                // The handle is cleared after one attempt, so a second call does nothing until a
                // new helper captures a window.
                m_hLastActiveWnd = IntPtr.Zero;
            }

            return false;
        }

        /// <summary>
        /// Task pane path: builds FilingDialogEventArgs from the task pane and the stored
        /// locations, without any dialog, and runs the send-and-file handler.
        /// </summary>
        public void SendAndFileNoUI()
        {
            Log.TraceEnter();
            try
            {
                // A task pane is required because the options are read from it below.
                if(null == TaskPaneControl)
                {
                    Log.Info("SendAndFileNoUI: Taskpane or FilingLocation object is NULL");
                    return;
                }
                else if (FilingLocationsObject != null && FilingLocationsObject.PrimaryLocation == null && this.m_oSelectedOfflineFolders.Count == 0)
                {
                    // Stops when locations exist but have no primary location and no offline
                    // folders are selected; when FilingLocationsObject is null this check is
                    // skipped.
                    Log.Info("SendAndFileNoUI: Primary Location is NULL");
                    return;
                }

                FilingDialogEventArgs EventArgs = new FilingDialogEventArgs();

                // The invoking object is wrapped and set as the mail item of the arguments.
                OutlookItem oOutlookItem = new OutlookItem(m_oInvokingObject);
                EventArgs.MailItemObject = oOutlookItem;
                if (null != FilingLocationsObject && null != FilingLocationsObject.PrimaryLocation)
                {
                    // The primary moniker comes from the online primary location, else from the
                    // first offline folder; only the offline branch attaches the offline folder
                    // list.
                    EventArgs.PrimaryLocationMoniker = FilingLocationsObject.PrimaryLocation.Moniker;
                }
                else if (this.m_oSelectedOfflineFolders.Count > 0)
                {
                    EventArgs.PrimaryLocationMoniker = m_oSelectedOfflineFolders[0].ObjID;
                    EventArgs.m_oSelectedOfflineFolders = m_oSelectedOfflineFolders;
                }
                EventArgs.SelectedLocations = FilingLocationsObject;
                // The event type marks the arguments as coming from the task pane rather than from
                // a dialog.
                EventArgs.FilingEvent = FilingEvents.TaskPaneNoUI;
                EventArgs.ActiveWindowHandle = m_hParentWnd;
                EventArgs.CurrentFilingAction = FilingLocationsDialog.enumFilingOptions.SendAndFile;

                // The filing options are fetched from the task pane control
                EventArgs.FilingOptions.Delete = TaskPaneControl.Delete;
                // Only Delete, Private, Print and Rename come from the task pane; Docket and the
                // other options keep their defaults.
                EventArgs.FilingOptions.Private = TaskPaneControl.Private;
                EventArgs.FilingOptions.Print = TaskPaneControl.Print;
                EventArgs.FilingOptions.Rename = TaskPaneControl.Rename;
                
                // Set before handling so Execute returns TaskPaneNoUI unless
                // HandleSendAndFileEvent changes it to SendOnly or Cancel.
                this.m_eFilingEvent = FilingEvents.TaskPaneNoUI;
                HandleSendAndFileEvent(ref EventArgs);
            }
            catch(System.Exception Ex)
            {
                WProdCloudLog.PublishException(ExceptionType.AppException, Ex, "FilingLocationDialog.SendAndFileNoUI");
            }

            Log.TraceExit();
        }
    }
}
