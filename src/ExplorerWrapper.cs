/*
 * Wraps one Outlook explorer window and ties its events to the add-in's panes and filing features.
 * It builds the top task pane, then handles folder switches, selection changes, inline-response
 * "To" edits, attachment selection and activate/deactivate bursts. A selection is turned into an
 * entry ID and store ID that are passed through static fields to a background suggestion worker.
 * The folder-switch handling moves a shared FolderAdd handler from the previous folder to the new
 * one and sets m_bFolderSwitch, which the next selection change reads and GetSuggestionUsingTread
 * clears. Static helpers drain lists of entry IDs and ItemFiledInfo under one lock and rewrite
 * each message's filing properties, falling back to a separate MAPI path when the Outlook object
 * path fails. Other static helpers find, create and open a search folder of failed filings.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Linq;
using Microsoft.CSharp.RuntimeBinder;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading.Tasks;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Office.Tools;

using Microsoft.Win32;
using pelveVioEMMCommon;
using pelveVioFiling;
using daldaTia.Utilities;
using daldaTia.Work.Common;
using daldaTia.Work.Integration;
using daldaTia.Work.Integration.Objects;
using daldaTia.Utilities.Common;
using Outlook = Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;
using daldaTia.IWInterfaces;
using daldaTia.iwObjects;
using Interop.IMANMAPI;
using iwForms;
using Com.daldaTia.WorkOfficeAddIn;

namespace teldeRa
{
    //This is the heart of the AddIn which consists of all events handling stuff
    //Since both EMMobject and EMMExplorer requires these functions make this a class rather than isolated function spread across files.
    public partial class ExplorerWrapper : IDisposable
    {
        #region Member variable and Constructor
        /// <summary>
        /// Outlook explorer served by this wrapper. Most instance methods read its CurrentFolder or
        /// Selection directly, so it must be assigned before they run.
        /// </summary>
        protected Outlook.Explorer _explorer;
        /// <summary>
        /// Backing value of the ID property. Being readonly, it can only be assigned during
        /// construction.
        /// </summary>
        readonly int  m_nHashCode;
        /// <summary>
        /// Top task pane control that receives filing locations and suggestions. The Private,
        /// Delete, Print and Rename properties forward to it, and Dispose(true) sets it to null.
        /// </summary>
        protected EmmTaskPaneUserControl m_emmUserControl;
        /// <summary>
        /// Guards the three static lists below: RevertMessageIcons and ModifyMailItemsMessageClass
        /// each take this lock, iterate a list and then clear it, so code that adds to the lists
        /// must hold the same lock to avoid an entry being cleared unprocessed.
        /// </summary>
        public static readonly Object s_revertMsgIconLock = new Object();
        /// <summary>
        /// Entry ID strings whose icons RevertMessageIcons sets back to the not-filed status.
        /// </summary>
        public static readonly ArrayList s_arrRevertIconEntryIDs = new ArrayList();
        /// <summary>
        /// Holds ItemFiledInfo objects, because the foreach in ModifyMailItemsMessageClass casts
        /// every element to that type; any other element type throws during that loop.
        /// </summary>
        public static readonly ArrayList s_arrMailItemFiledList = new ArrayList();
        /// <summary>
        /// Entry ID strings whose icons RevertMessageIcons sets to the error filing status.
        /// </summary>
        public static readonly ArrayList s_arrMailItemErrorList = new ArrayList();
        /// <summary>
        /// Entry ID of the last single mail, meeting or appointment selection.
        /// explorer_SelectionChange returns early when the new selection has the same ID. Clearing
        /// it (folder switch, empty selection, ReSetEntryID) forces the next selection of the same
        /// item to be processed again.
        /// </summary>
        public string EntryID { get; set; } = String.Empty;
        private int m_nInlineResponse = -1;
        /// <summary>
        /// Set by UpdateNodeSelection when the current folder is the default Outbox; while true,
        /// explorer_SelectionChange stops after refreshing the filing details pane.
        /// </summary>
        private bool m_bOutboxSelected;
        private WOutlookUpdatesInfoMgr _updatesInfoMgr;
        /// <summary>
        /// Set true by Explorer_FolderSwitch. It makes each later selection change rerun
        /// UpdateNodeSelection until GetSuggestionUsingTread clears it, and at that point it also
        /// tells the background worker the store may have changed.
        /// </summary>
        private bool m_bFolderSwitch;
        readonly IntPtr m_hwndExplorer;

        /// <summary>
        /// Non-null only while a "To" debounce is pending; MailItem_PropertyChange ignores further
        /// changes until the tick disposes it and resets it to null.
        /// </summary>
        private System.Windows.Forms.Timer m_propChangeTimer;
        /// <summary>
        /// Inline-response mail whose "To" changes trigger suggestions; GetSuggestionThread reads
        /// it from a worker thread and checks it for null again before use.
        /// </summary>
        protected Outlook.MailItem m_inlineResponseMailItem;
        /// <summary>
        /// Conversation ID last handed to the suggestion worker by HandleConversation, so
        /// reselecting the same conversation does not request suggestions again.
        /// </summary>
        private string m_sPrevConversationID = "";
        /// <summary>
        /// DateTime ticks are 100 ns, so dividing by 10000 gives milliseconds; only differences are
        /// used, e.g. a gap of 1,500,000 ticks is 150 ms.
        /// </summary>
        private long m_lLastTickcount = ((DateTime.Now.Ticks) / 10000); // In milliseconds
        /// <summary>
        /// Folder whose Folders collection currently has FolderAddEventHandler attached. Null means
        /// there is nothing to detach on the next folder switch.
        /// </summary>
        private Outlook.MAPIFolder m_previousFolder = null;
        /// <summary>
        /// Millisecond time of the last folder switch, or of construction before any switch;
        /// explorer_SelectionChange measures its 500 ms window from here.
        /// </summary>
        private long s_lFirsTimeFolderSwitchTick = ((DateTime.Now.Ticks) / 10000); // In milliseconds
        

        public event ExplorerCloseEventHandler OnExplorerClosed; 
        /// <summary>
        /// Raised at the end of ExplorerWrapper_Activate, after the burst counting and the
        /// activation work, even if that work threw.
        /// </summary>
        public event ExplorerActivateEventHandler OnExplorerActivate;
        public delegate void ExplorerCloseEventHandler(Object source, EventArgs e);
        public delegate void ExplorerActivateEventHandler(Object source, EventArgs e);
        /// <summary>
        /// Number of activate events that arrived within 150 ms of the previous activate or
        /// deactivate; reaching 2 sets s_ActivateDeactivateFlag.
        /// </summary>
        int m_ActiveDeactivateCount = 0;
        /// <summary>
        /// Per-instance despite its prefix. It stays false until the first selection change gets
        /// past the 500 ms folder-switch window, and then remains true, so later selection changes
        /// are never delayed by that window.
        /// </summary>
        bool s_SelectionChangeShouldCalled = false;
        /// <summary>
        /// Maps a message entry ID to a "first,second" string written by StoreEntryIDAndSid;
        /// UpdateIcons splits it on commas, passing the first part as the store ID and the second
        /// to the forward/reply icon update.
        /// </summary>
        protected static Dictionary<string, string> s_EntryidandSid { get; set; }
        /// <summary>
        /// Folders collection the FolderAdd handler was attached to. Keeping a reference keeps its
        /// COM wrapper alive, since Outlook stops raising events once the wrapper of the event
        /// source is collected.
        /// </summary>
        Outlook.Folders m_cachedfoldersforEvents = null;
        /// <summary>
        /// One shared static delegate, so the instance attached in MonitorFolder is equal to the
        /// one removed in Explorer_FolderSwitch; removal only succeeds with an equal delegate.
        /// </summary>
        private static readonly Outlook.FoldersEvents_FolderAddEventHandler FolderAddEventHandler = new Outlook.FoldersEvents_FolderAddEventHandler(mapiFolder => Folders_FolderAdd(mapiFolder));
        protected ITrackerPane TrackerPaneForm;
        /// <summary>
        /// Pending tracker refresh: these IDs, together with the explorer handle below, are
        /// consumed and reset by RefreshTrackerPanel.
        /// </summary>
        private static List<string> s_trackerIdsToRefresh { get; set; } = null;
        private static IntPtr s_explorerHandleToRefresh { get; set; } = IntPtr.Zero;
        /// <summary>
        /// Set true when the explorer reports an attachment selection and reset to false by
        /// explorer_SelectionChange once an item selection is processed.
        /// </summary>
        public bool AttachmentSelection { get; set; } = false;
        /// <summary>
        /// Serialises ShowTrackerPane so two concurrent calls cannot both create a tracker pane.
        /// </summary>
        private readonly Object m_oTrackerPaneLock = new Object();
        /// <summary>
        /// Shared by all wrappers; set true when a third activate arrives in a quick burst, or when
        /// an activate follows a lone deactivate within 150 ms (see ExplorerWrapper_Activate).
        /// </summary>
        public static bool s_ActivateDeactivateFlag { get; set; } = false;
        /// <summary>
        /// Shared by all wrappers; true between an activate and the next deactivate of any
        /// explorer.
        /// </summary>
        public static bool s_bActivateFlag { get; set; } = false;
        public ExplorerWrapper()
        {
        }
        /// <summary>
        /// The finalizer path only reaches Dispose(false), which marks the object disposed without
        /// touching managed panes. The catch keeps an exception from escaping the finalizer thread,
        /// where it would end the process.
        /// </summary>
        ~ExplorerWrapper()
        {
            try
            {
                Dispose(false);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Overwrites any previous value for the same entry ID. The value is joined with a comma,
        /// so a subject containing commas is cut at its first comma when UpdateIcons splits it.
        /// s_EntryidandSid must have been assigned before this is called.
        /// </summary>
        public static void StoreEntryIDAndSid(string entryID, string sid, string subject)
        {
            //Set Dictionary Key and Value
            ExplorerWrapper.s_EntryidandSid[entryID] =  sid + "," + subject;
        }
        /// <summary>
        /// This getter and the setters below pass a tracker refresh request to RefreshTrackerPanel,
        /// which may run later and clears both values after use.
        /// </summary>
        public static List<string> GetTrackerIdsToRefresh()
        {
            return s_trackerIdsToRefresh;
        }
        public static void SetTrackerIdsToRefresh(List<string> trackerIdsToRefresh)
        {
            s_trackerIdsToRefresh = trackerIdsToRefresh;
        }
        public static IntPtr GetExplorerHandleToRefresh()
        {
            return s_explorerHandleToRefresh;
        }
        public static void SetExplorerHandleToRefresh(IntPtr explorerHandleToRefresh)
        {
            s_explorerHandleToRefresh = explorerHandleToRefresh;
        }
        public static string NextWorkPaneUrl { get; set; }

        /// <summary>
        /// Acts on whichever wrapper ActiveExplorers reports as current, not on a specific
        /// instance, and throws if there is none.
        /// </summary>
        public static void ToggleCurrentExplorerWorkPaneDockedState()
        {
            ActiveExplorers.CurrentExplorerWrapper.WorkPaneMgr.ToggleWorkPaneDockedState();
        }

        /// <summary>
        /// Only records that an attachment is selected; the flag stays true until the next item
        /// selection change clears it. Any COM error is logged rather than propagated.
        /// </summary>
        private void Explorer_AttachmentSelectionChange()
        {
            try
            {
                Log.Info("ExplorerWrapper::Explorer_AttachmentSelectionChange ");
                if (_explorer != null && _explorer.AttachmentSelection != null)
                {
                    AttachmentSelection = true;
                }
            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.EXCPT_PRODUCT_ID, exc, "Explorer_AttachmentSelectionChange");
            }
        }

        //In Outlook 2010 TaskPaneUserConrol instance is a must instead of existing ribbon
        protected void CreateTaskPane(ref Object oExplorer)
        {
            // Builds the top task pane for the given explorer, then sizes it: height from the
            // control's preferred height plus DPI-scaled padding, width from the explorer window's
            // screen rectangle. Visibility follows ConfigFileReader.EnableEMM, and the dock
            // position is locked after the pane is placed at the top.
            Log.TraceEnter();
            try
            {
                Outlook.Explorer explorer = oExplorer as Outlook.Explorer;
                // The workaround flag decides both how the user control is built and whether the
                // pane title gets leading spaces from PreviewPlaceWhiteSpace.
                bool bPreviewPlaceVisible = EnablePreviewPlaceWorkaround();
                m_emmUserControl = new EmmTaskPaneUserControl(this, bPreviewPlaceVisible);
                TaskPane = CustomTaskPanes.Instance.Add(m_emmUserControl, PreviewPlaceWhiteSpace(bPreviewPlaceVisible) + CONSTANTS.TaskPaneTitle, explorer);
                TaskPane.Visible = ConfigFileReader.EnableEMM;
                TaskPane.DockPosition = Microsoft.Office.Core.MsoCTPDockPosition.msoCTPDockPositionTop;

                var control = TaskPane.Control;
                if (control != null)
                {
                    // Falls back to 96 DPI when no Graphics can be created. The Graphics is
                    // disposed right away because only DpiX is needed.
                    double d96 = 96.0;
                    Graphics graphics = control.CreateGraphics();
                    if (graphics != null)
                    {
                        d96 = graphics.DpiX;
                        graphics.Dispose();
                    }
                    // Padding scales with DPI: at 144 DPI, 25 * (144 / 96) = 37.5, truncated to 37
                    // extra pixels.
                    TaskPane.Height = control.PreferredSize.Height + (int)(25 * (d96 / 96));
                    // Outlook 16 builds with revision 6828 or later, and major version 17 or
                    // later, get 11 more scaled pixels (16 at 144 DPI).
                    if ((OutlookSettings.Version.Major == 16 && OutlookSettings.Version.Revision >= 6828) || (OutlookSettings.Version.Major >= 17))
                        TaskPane.Height += (int)(11 * (double)(d96 / 96));
                }

                //Sync up the width of the task pane to the width of the explorer
                RECT rcOutlook = new RECT();
                // Uses the stored explorer window handle. A zero or negative width, such as from a
                // failed call, leaves the control width unchanged.
                UnManagedMethods.GetWindowRect(m_hwndExplorer, ref rcOutlook);
                int nWidth = (int)(rcOutlook.Right - rcOutlook.Left);
                if (nWidth > 0)
                {
                    m_emmUserControl.Width = nWidth;
                }

                // The restriction is applied last, after the top dock position is set, so the user
                // cannot move the pane elsewhere.
                TaskPane.DockPositionRestrict = Office.MsoCTPDockPositionRestrict.msoCTPDockPositionRestrictNoChange;
            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.EXCPT_PRODUCT_ID, exc, exc.ToString());
            }
            Log.TraceExit();
        }

        /// <summary>
        /// Get the IsTrackerPaneOpen value
        /// </summary>
        public virtual bool IsTrackerPaneOpen()
        {
            // Returns false when no tracker pane form has been created yet.
            return TrackerPaneForm?.Visible ?? false;
        }

        /// <summary>
        /// Was WorkPane open on last close ?
        /// </summary>
        public virtual bool WasWorkPaneOpenOnLastExit()
        {
            // Preferences are looked up by explorer caption; a null explorer passes a null
            // caption.
            return Preferences.WorkPane.GetPreviousWorkPaneOpenStatus(_explorer?.Caption);
        }

        /// <summary>
        /// Was WorkTracker open on last close ?
        /// </summary>
        public bool WasWorkTrackerOpenOnLastExit()
        {
            return Preferences.TrackerPane.GetPreviousTrackerPaneOpenStatus(_explorer?.Caption);
        }

        //check whether the current explorer is an explorer of inlineresponse
        public object ActiveInlineResponse()
        {
            // Returns the explorer's active inline response on Outlook 15 or later and null
            // otherwise. COM errors are logged and also return null.
            object oReturn = null;
            try
            {
                if ((OutlookSettings.Version.Major >= 15))
                {
                    if (Explorer != null)
                    {
                        oReturn = ((Outlook.Explorer)Explorer).ActiveInlineResponse;
                    }
                }
            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.EXCPT_PRODUCT_ID, exc, exc.ToString());
            }
            return oReturn;
        }

        /// <summary>
        /// set the default folder for tracker
        /// </summary>
        public virtual void SetDefaultFolderForTracker(string selectedLibraryId, string selectedFolderId)
        {
            // Does nothing when no tracker pane form exists.
            TrackerPaneForm?.SetDefaultFolderForTracker(selectedLibraryId, selectedFolderId);
        }

        /// <summary>
        /// show browse dialog to choose default folder for tracker
        /// </summary>
        /// <param name="explorerHandle">Handle Of Desktop Search Explorer</param>
        internal static void SetupDefaultFolderForTracker(IntPtr explorerHandle)
        {
            // Looks up the wrapper for the given window handle and shows a folder browse dialog
            // parented to that window. The chosen library and folder are sent to the tracker pane
            // in the finally block. A cancelled or failed browse sends empty strings, and nothing
            // is sent if the tracker pane is closed.
            Log.TraceEnter();
            NativeWindow w = null;
            ExplorerWrapper ew = null;
            string selectedLibraryId = string.Empty;
            string selectedFolderId = string.Empty;
            try
            {
                if (IntPtr.Zero == explorerHandle)
                {
                    Log.Debug("Invalid parameter explorerHandle");
                }
                else
                {
                    // ActiveExplorers is keyed by the window handle as an int.
                    ew = ActiveExplorers.Instance.GetExplorer((int)explorerHandle);
                    if (ew == null)
                    {
                        Log.Debug("Unable to find ExplorerWrapper object for given handle");
                    }
                    else
                    {
                        // Wraps the raw explorer handle as an IWin32Window so the dialog is modal
                        // to that window. The handle is released in the finally block, which
                        // undoes the subclassing AssignHandle sets up.
                        w = new NativeWindow();
                        w.AssignHandle(explorerHandle);
                        Log.Debug("Show browse dialog");
                        CBrowseFolder d = new CBrowseFolder(IntPtr.Zero);
                        // A null result means no folder was chosen, so both IDs stay empty.
                        var folder = d.BrowseLocationsEx(w, true, true);
                        if (folder != null)
                        {
                            selectedLibraryId = folder.Database;
                            selectedFolderId = folder.ID;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.EXCPT_PRODUCT_ID, exc, "ExplorerWrapper.SetupDefaultFolderForTracker");
            }
            finally
            {
                // Runs even after an exception above, so an open tracker pane always receives a
                // value, possibly empty, and the NativeWindow always releases its handle.
                try
                {
                    if (ew != null && ew.IsTrackerPaneOpen())
                    {
                        ew?.SetDefaultFolderForTracker(selectedLibraryId, selectedFolderId);
                    }
                    w?.ReleaseHandle();
                }
                catch (Exception exc)
                {
                    WProdCloudLog.PublishException(ExceptionType.EXCPT_PRODUCT_ID, exc, "ExplorerWrapper.SetupDefaultFolderForTracke");
                }
            }
            Log.TraceExit();
        }

        /// <summary>
        /// True only when the task pane control exists and its File To option is checked.
        /// </summary>
        public bool IsFileToChecked()
        {
            if (m_emmUserControl != null && m_emmUserControl.FileToChecked)
                return true;
            return false;
        }

        /// <summary>
        /// Starts suggestions after edits to the "To" field of the inline response. Edits within a
        /// 250 ms window collapse into one request: the first starts a Windows Forms timer, later
        /// ones return while it is pending, and its tick starts the worker.
        /// </summary>
        private void MailItem_PropertyChange(String Name)
        {
            Log.TraceEnter();
            // When File To is checked and auto-select is off, the user's chosen location is kept
            // and no suggestion is fetched.
            if (m_emmUserControl != null && IsFileToChecked() && (ConfigFileReader.AutoSelectFileTo == false))
                return;
            try
            {
                if (Name == "To")
                {
                    // A pending timer means a request is already scheduled, so this change is
                    // absorbed into it.
                    if (m_propChangeTimer != null)
                        return;
                    
                    m_propChangeTimer = new System.Windows.Forms.Timer();
                    // The Windows Forms timer ticks on the UI thread that created it, so the tick
                    // handler and its thread start run there.
                    m_propChangeTimer.Interval = 250; //0.25 second
                    m_propChangeTimer.Tick += new EventHandler(M_propChangeTimer_Tick);
                    m_propChangeTimer.Start();
                }
            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.EXCPT_PRODUCT_ID, exc, "MailItem_PropertyChange");
            }
            Log.TraceExit();
        }

        /// <summary>
        /// One-shot: the timer is disposed and nulled first, so the next "To" change can schedule a
        /// new request while this one runs.
        /// </summary>
        private void M_propChangeTimer_Tick(object sender, EventArgs e)
        {
            m_propChangeTimer.Dispose();
            m_propChangeTimer = null;

           GetSuggestion();
        }

        /// <summary>
        /// Runs the suggestion lookup on a dedicated highest-priority thread. Threads created this
        /// way are foreground threads, so an unfinished lookup keeps the process alive until it
        /// returns.
        /// </summary>
        void GetSuggestion()
        {
            Thread oThread = new Thread(GetSuggestionThread);
            oThread.Priority = ThreadPriority.Highest;
            oThread.Start();
        }

        /// <summary>
        /// Returns true when the suggestion lookup should be skipped: an empty or missing "To"
        /// (after the filing location is reset to blank), or a checked File To option. False means
        /// suggestions are needed.
        /// </summary>
        protected bool IsSugegstionsExists()
        {
            bool bFound = false;
            if (String.IsNullOrEmpty(m_inlineResponseMailItem?.To))
            {
                //Reset the UI
                m_emmUserControl?.SetFilingLocation("");
                bFound = true;
            }
            else
            {
                if (IsFileToChecked())
                    bFound = true;
            }
            return bFound;
        }

        /// <summary>
        /// Worker-thread body: checks for an inline response, skips when IsSugegstionsExists says
        /// so, and otherwise builds and initialises a wrapper for the default store owner.
        /// Suggestions are only requested for unsent mail. The resulting option table, keyword
        /// positions and location, possibly empty, are pushed to the task pane control.
        /// </summary>
        protected void GetSuggestionThread()
        {
            garravelEFSWrapper efsWrapper = null;
            string sFilingLocation = "";
            Hashtable[] arKeyWordPosition = null;
            Hashtable htbFillingOption = new Hashtable();
            try
            {
                if (m_inlineResponseMailItem == null)
                    return;

                if (!IsSugegstionsExists())
                {
                    Log.Info("ExplorerWrapper::GetSuggestionThread EFSWrapper Init");
                    efsWrapper = new garravelEFSWrapper();
                    efsWrapper.Initialize(MAPISession.DefaultStoreOwnerSmtpAddress, null);

                    sFilingLocation = "";
                    // The field is read again because it can become null while the wrapper
                    // initialises; in that case empty suggestions are still sent to the control.
                    if (m_inlineResponseMailItem == null)
                    {
                        Log.Debug("GetSuggestionThread - close event raised");
                    }
                    else if (m_inlineResponseMailItem?.Sent == false)
                    {
                        arKeyWordPosition = efsWrapper.GetFilingSuggestion(m_inlineResponseMailItem, ref htbFillingOption, ref sFilingLocation);
                    }

                    Log.Debug("ExplorerWrapper::GetSuggestion SetSuggestion................");
                    if (m_emmUserControl != null)
                    {
                        m_emmUserControl.SetSuggestions(htbFillingOption, arKeyWordPosition);
                        m_emmUserControl.SetFilingLocation(sFilingLocation, false);
                    }
                }
            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.EXCPT_PRODUCT_ID, exc, "GetSuggestionThread-1");
            }
        }

        /// <summary>
        /// Drains both icon lists under s_revertMsgIconLock. Each entry ID is resolved through the
        /// MAPI namespace; mail items are tried first with GlobalFunctions.RevertMessageIcon and,
        /// when that returns false, with the MAPI property write. Items that fail to resolve or are
        /// not mail are skipped. Without an Outlook application or namespace, nothing happens and
        /// the lists keep their entries.
        /// </summary>
        internal static void RevertMessageIcons()
        {
            Outlook.NameSpace nameSpace = null;
            Outlook.Application OutlookApp = OutlookApplication.Instance;
            if (OutlookApp != null)
                nameSpace = OutlookApp.GetNamespace("MAPI");
            if (nameSpace == null)
                return;
            lock (s_revertMsgIconLock)
            {
                foreach (string sEntryid in s_arrRevertIconEntryIDs)
                {
                    // Errors are swallowed per item so one stale entry ID does not stop the rest
                    // of the list.
                    try
                    {
                        object oItem = null;
                        oItem = nameSpace.GetItemFromID(sEntryid, Missing.Value);
                        if (oItem is Outlook.MailItem)
                        {
                            Outlook.MailItem mailItem = oItem as Outlook.MailItem;
                            //protected mode error when we try with the following method, so due to this error we are using MAPI to revert icons
                            if (!GlobalFunctions.RevertMessageIcon(mailItem, FilingStatus.NotFiled()))
                                RevertMessageIconsUsingMAPI(mailItem, FilingStatus.NotFiled());
                        }
                    }
                    catch
                    {
                    }
                }
                // Cleared even for entries that failed, so each ID gets one attempt per call.
                s_arrRevertIconEntryIDs.Clear();

                foreach (string sEntryid in s_arrMailItemErrorList)
                {
                    try
                    {
                        object oItem = null;
                        oItem = nameSpace.GetItemFromID(sEntryid, Missing.Value);
                        if (oItem is Outlook.MailItem)
                        {
                            Outlook.MailItem mailItem = oItem as Outlook.MailItem;
                            if (!GlobalFunctions.RevertMessageIcon(mailItem, FilingStatus.Error()))
                                RevertMessageIconsUsingMAPI(mailItem, FilingStatus.Error());
                        }
                    }
                    catch
                    {
                    }
                }
                s_arrMailItemErrorList.Clear();

            }
        }
        /// <summary>
        /// Writes the filing status directly as a MAPI property on the item's underlying MAPI
        /// object and saves it. A non-mail or null argument fails on the MAPIOBJECT access and is
        /// only logged.
        /// </summary>
        internal static void RevertMessageIconsUsingMAPI(Object oMailItem, string sStatus)
        {
            try
            {
                Outlook.MailItem mailItem = oMailItem as Outlook.MailItem;
                MAPIExMessage oMessage = GlobalFunctions.CreateMAPIExMessage();
                oMessage.MAPIOBJECT = mailItem.MAPIOBJECT;
                oMessage.FilingStatus = sStatus;
                oMessage.SaveChanges();
            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.EXCPT_PRODUCT_ID, exc, "RevertMessageIconsUsingMAPI");
            }
        }

        /// <summary>
        /// Clears the selection dedupe and restarts the 500 ms window, then detaches the FolderAdd
        /// handler from the previous folder before MonitorFolder attaches it to the new one.
        /// Without the detach, handlers would accumulate on every folder visited.
        /// </summary>
        private void Explorer_FolderSwitch()
        {
            // Reset EntryID when folder switches
            EntryID = string.Empty;
            Log.Debug("Explorer_FolderSwitch Event is fired.");
            // Restarting this timestamp lets explorer_SelectionChange ignore a selection event
            // that arrives within 500 ms of the switch, while s_SelectionChangeShouldCalled is
            // still false.
            s_lFirsTimeFolderSwitchTick = ((DateTime.Now.Ticks) / 10000);
            try
            {
                m_bFolderSwitch = true;
                if (m_previousFolder != null)
                {
                    Microsoft.Office.Interop.Outlook.Folders eventSourceFolders = (Microsoft.Office.Interop.Outlook.Folders)m_previousFolder.Folders;
                    var eventInfo = new System.Runtime.InteropServices.ComAwareEventInfo(typeof(Microsoft.Office.Interop.Outlook.FoldersEvents_Event), "FolderAdd");
                    eventInfo.RemoveEventHandler(eventSourceFolders, FolderAddEventHandler);
                }

                m_emmUserControl?.EnableControls();

                MonitorFolder();
            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.EXCPT_PRODUCT_ID, exc, exc.ToString());
            }
        }
        

        /// <summary>
        /// Attaches FolderAddEventHandler to the current folder's subfolder collection only when
        /// server-side filing or mapped folders are enabled and the folder is in a primary or other
        /// Exchange mailbox. For non-root folders, the store must also be allowed and the folder
        /// must use the default message class. Every early exit leaves m_previousFolder null, so
        /// the next folder switch has nothing to detach.
        /// </summary>
        void MonitorFolder()
        {
            // Reading Folders first acts as a probe: when it throws, the method exits before
            // m_previousFolder is changed.
            try
            { 
                //If you have invalid profile of exchange acc, and when we try to get folder.folders this folder object will throw exception saing -a record was deleted
                var folderFolders = _explorer.CurrentFolder.Folders;

            }
            catch (System.Exception) // Folder was deleted
            {
                return;
            }
            m_previousFolder = _explorer?.CurrentFolder;

            if (m_previousFolder == null)
                return;
            
            // With neither server-side filing nor mapped folders enabled, no FolderAdd monitoring
            // is needed.
            if (!ServerSettings.IsServerSideFilingEnabled() && !pelveVioEMMCommon.ConfigFileReader.EnableMappedFolder)
            { 
                  m_previousFolder = null;
                  return;
             }

            //Adding Folder add event only for EWS and Exchange Mapi.
            if (m_previousFolder.Store.ExchangeStoreType != Outlook.OlExchangeStoreType.olPrimaryExchangeMailbox &&
                    m_previousFolder.Store.ExchangeStoreType != Outlook.OlExchangeStoreType.olExchangeMailbox)
            {
                //Mark Folder variable as null, So that we don't trry to remove event in next event
                m_previousFolder = null;
                return;
            }

            // Only folders whose parent is a folder, not a store root, go through the store and
            // message-class checks. An exception in these checks is ignored and the handler is
            // still attached.
            try
            {
                if (m_previousFolder.Parent is Outlook.MAPIFolder)
                {
                    if (!RibbonExplorer.IsAllowedStoreID((Outlook.Folder)m_previousFolder))
                    {
                        m_previousFolder = null;
                        return;
                    }
                    if (!RibbonExplorer.IsDefaultMessageClass(m_previousFolder))
                    {
                        m_previousFolder = null;
                        return;
                    }
                }
            }
            catch
            {

            }
            // The collection is cached so the object the handler is attached to stays referenced
            // for as long as the folder is current.
            m_cachedfoldersforEvents = (Outlook.Folders) m_previousFolder.Folders;
            var eventInfo = new System.Runtime.InteropServices.ComAwareEventInfo(typeof(Microsoft.Office.Interop.Outlook.FoldersEvents_Event), "FolderAdd");
            eventInfo.AddEventHandler(m_cachedfoldersforEvents, FolderAddEventHandler);
              
        }

        /// <summary>
        /// Static because the shared delegate serves every wrapper; additions under any monitored
        /// folder of any explorer arrive here and go to GlobalFunctions.DoAfolderAddEvent.
        /// </summary>
        private static void Folders_FolderAdd(object oFolder)
        {
            Outlook.MAPIFolder mapiFolder = oFolder as Outlook.MAPIFolder;
            Log.Info("Folders_FolderAdd event called in Explorer.");
            GlobalFunctions.DoAfolderAddEvent(mapiFolder);
        }

        /// <summary>
        /// Runs only on a GUI thread. It walks the stored entries and, for the first one whose mail
        /// item resolves and whose forward/reply icon update succeeds, removes that entry and
        /// stops, so each call clears at most one entry. Unresolved items stay for a later call.
        /// </summary>
        protected void UpdateIcons()
        {
            Log.TraceEnter();
            try
            {
                if (!UnManagedMethods.IsGUIThread(false))
                    return;
                if (s_EntryidandSid.Count > 0)
                {
                   foreach (KeyValuePair<string, string> kvp in s_EntryidandSid)
                   {
                        char[] delimiter = { ',' };
                        // Example: value "S1,Re: budget" splits into ["S1", "Re: budget"]; "S1" is
                        // passed as the store ID and "Re: budget" to the icon update.
                        string[] arrMsqInfo = kvp.Value.Split(delimiter);
                        object oItem = null;
                        try
                        {
                            // Lookup errors leave oItem null, which the mail item check below
                            // treats as not found.
                            oItem = GetItemFromEntryId(OutlookApplication.Instance.Session, kvp.Key, arrMsqInfo[0]);
                        }
                        catch
                        {

                        }
                        // Values without a comma yield one field and are never updated or removed.
                        if (arrMsqInfo.Length > 1)
                        {
                            Outlook.MailItem  mailItem = oItem as Outlook.MailItem;
                            if (mailItem != null && WMailItem.CreateInstance(mailItem, Emailtype.eNone).UpdateForwardReplyIcon(arrMsqInfo[1]))
                            {
                                // The loop ends right after Remove because continuing a foreach
                                // over a Dictionary modified during enumeration throws.
                                s_EntryidandSid.Remove(kvp.Key);
                                break;
                            }

                        }
                    }
                }
            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.EXCPT_PRODUCT_ID, exc, exc.ToString());
            }

            Log.TraceExit();
        }

        /// <summary>
        /// Starts UpdateFilingDetailsPane on a thread-pool task. Callers here do not await the
        /// returned task, and the work catches its own exceptions.
        /// </summary>
        protected Task UpdateFilingDetailsPaneAsync()
        {
            Task task = new Task(() => this.UpdateFilingDetailsPane());
            task.Start();//Start the task
            return task;
        }

        /// <summary>
        /// Shows filing details only when the pane is open, the current server is reachable and
        /// exactly one mail item is selected. A selected item with no filing document ID leaves the
        /// pane unchanged.
        /// </summary>
        protected void UpdateFilingDetailsPane()
        {
            Log.TraceEnter();
            try
            {
                if (this.WorkPaneMgr.IsFilingDetailsPaneOpen() && ConnectionMgr.IsCurrentServerReachable())
                {
                    IWMailItem selectedMailItem = GetSelectedMailItem();
                    if (selectedMailItem != null)
                    {
                        string filingDocId = selectedMailItem.GetFilingDocIdFromMapi();
                        if (filingDocId != null)
                            this.WorkPaneMgr.FilingDetailsPane?.Show(filingDocId);
                    }
                }
            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.EXCPT_PRODUCT_ID, exc, exc.Message);
            }
            Log.TraceExit();
        }

        /// <summary>
        /// Wraps the selected mail item only when the selection count is exactly 1; multiple
        /// selections, non-mail items and errors all return null.
        /// </summary>
        protected IWMailItem GetSelectedMailItem()
        {
            Log.TraceEnter();
            IWMailItem mailItem = null;
            try
            {
                Outlook.Explorer outlookExplorer = Explorer as Outlook.Explorer;
                if (outlookExplorer != null)
                {
                    Outlook.Selection outlookSelection = outlookExplorer.Selection;
                    if (outlookSelection.Count == 1)
                    {
                        foreach (object oSelect in outlookSelection)
                        {
                            Outlook.MailItem outlookMailItem = oSelect as Outlook.MailItem;
                            if (outlookMailItem != null)
                            {
                                mailItem = WMailItem.CreateInstance(outlookMailItem, Emailtype.eNone);
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.EXCPT_PRODUCT_ID, exc, exc.Message);
            }
            Log.TraceExit();

            return mailItem;
        }
        /// <summary>
        /// Selection handler. It gates early events, refreshes the filing details pane and Outbox
        /// state, relogs panes on an expired token, updates pending icons, and then picks one entry
        /// ID for the suggestion worker. It reads the application's active explorer, not the
        /// wrapped one.
        /// </summary>
        public void explorer_SelectionChange()
        {

            Log.TraceEnter();
            if (s_SelectionChangeShouldCalled == false)
            {
                // Example: if a selection fires 200 ms after construction or a folder switch and
                // no earlier selection has passed the gate, it is ignored; at 600 ms it is
                // processed and the gate stays open for this wrapper from then on.
                if ((((DateTime.Now.Ticks) / 10000) - s_lFirsTimeFolderSwitchTick) < 500) //Added to manage the case when the Explorer_SelectionChange event is raised before Explorer_FolderSwitch event.
                    return;
            }
            s_SelectionChangeShouldCalled = true;

            try
            {
                // Browser focus is dropped and the filing details refresh is started before the
                // Outbox check, so those still happen for Outbox selections.
                this.WorkPaneMgr.SetBrowserFocus(false);

                UpdateFilingDetailsPaneAsync();

                // UpdateNodeSelection runs again after each folder switch until a suggestion
                // request clears m_bFolderSwitch. Its Outbox result can end the handler just
                // below, before attachment and icon work.
                if (m_bFolderSwitch)
                    UpdateNodeSelection();
                //We are doing task only when this folder is not outbox
                if (m_bOutboxSelected)
                    return;
                ActiveInspectorTracker.Clear();
                AttachmentSelection = false;

                object oItem = null;
                string sStoreID = null;

                Outlook.Explorer explorer = OutlookApplication.Instance.ActiveExplorer();

                // Token expiry is only checked while the session is not locked; open work and
                // tracker panes are refreshed so they pick up a new token.
                if (SessionInfo.GetSessionLockState(SessionInfo.WTS_CURRENT_SESSION) != SessionInfo.LockState.Locked)
                {
                    if (ConnectionMgr.CurrentServer?.RestService?.TokenExpired() == true)
                    {
                        Log.Debug("SelectionChange - Token Expired, so relogin...");
                        if (WorkPaneMgr.WorkPaneForm != null && WorkPaneMgr.WorkPaneForm.Visible)
                        {
                            Log.Info("SelectionChange - New Token: ");
                            WorkPaneMgr.WorkPaneForm.RefreshPage();
                        }
                        if (TrackerPaneForm != null && TrackerPaneForm.Visible)
                        {
                            TrackerPaneForm.RefreshPage();
                        }
                    }
                }


                UpdateIcons();
                //In inline response explorer selection is null, handle the conversation selection
                if (explorer == null || explorer.Selection == null || explorer.Selection.Count == 0)
                {
                    // An empty or missing selection, such as in inline-response mode, falls back
                    // to conversation headers.
                    HandleConversation();
                    Log.TraceExit();
                    return;
                }
                sStoreID = explorer.CurrentFolder.StoreID;
                Outlook.Selection selection = explorer.Selection;
                // Outlook collections are 1-based, so index 1 is the first selected item.
                oItem = selection[1];

                // The three type branches only apply to single selections. Reselecting the item
                // already recorded in EntryID returns here, which stops duplicate selection events
                // from requesting the same suggestion twice.
                if (selection.Count == 1 && oItem is Outlook.MailItem)
                {
                    //This check is to avoid multiple update of GetSuggestion...
                    string sEntryid = (oItem as Outlook.MailItem).EntryID;
                    if (EntryID == sEntryid)
                    {
                        Log.Debug(" Same Mail Item or duplicate event...");
                        Log.TraceExit();
                        return;
                    }
                    EntryID = sEntryid;
                }
                else if (selection.Count == 1 && oItem is Outlook.MeetingItem)
                {
                    string sEntryid = (oItem as Outlook.MeetingItem).EntryID;
                    if (EntryID == sEntryid)
                    {
                        Log.Debug(" Same Mail Item or duplicate event...");
                        Log.TraceExit();
                        return;
                    }
                    EntryID = sEntryid;
                }
                else if (selection.Count == 1 && oItem is Outlook.AppointmentItem)
                {
                    string sEntryid = (oItem as Outlook.AppointmentItem).EntryID;
                    if (EntryID == sEntryid)
                    {
                        Log.Debug(" Same Mail Item or duplicate event...");
                        Log.TraceExit();
                        return;
                    }
                    EntryID = sEntryid;
                }
                string sEntryID = "";
                bool bMailFound = true;
                // bMailFound is never changed, so this takes the first mail, meeting or
                // appointment item in selection order, even in multi-selections.
                for (int i = 1; i <= selection.Count; i++)
                {
                    if (selection[i] is Outlook.MailItem && bMailFound)
                    {
                        sEntryID = (selection[i] as Outlook.MailItem).EntryID;
                        break;
                    }
                    if (selection[i] is Outlook.MeetingItem && bMailFound)
                    {
                        sEntryID = (selection[i] as Outlook.MeetingItem).EntryID;
                        break;
                    }
                    if (selection[i] is Outlook.AppointmentItem && bMailFound)
                    {
                        sEntryID = (selection[i] as Outlook.AppointmentItem).EntryID;
                        break;
                    }
                }
                 
                // No eligible item clears the location, the dedupe ID and the filing details pane.
                if (string.IsNullOrEmpty(sEntryID))
                {
                    Log.Info("MailItem entryid is empty");
                    m_emmUserControl.SetFilingLocation("");
                    EntryID = "";
                    this.WorkPaneMgr.FilingDetailsPane?.ShowBlankPage();
                }
                else if (selection.Count == 1)
                {
                    // Suggestions are requested only for single selections; multi-selections are
                    // just logged.
                    GetSuggestionUsingTread(sEntryID, sStoreID);
                }
                else
                {
                    Log.Info("More than 1 email is selected");
                }
            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.EXCPT_PRODUCT_ID, exc, exc.ToString());
            }
            Log.TraceExit();
        }

        //Get workfilingfolder from outlook folder
        public static IWFilingFolder GetWorkFilingFolderFromOutlookFolder(Object folder, bool bShowMessage,out bool bMessageShown)
        {
            // Resolves an Outlook folder to its linked work filing folder. Folders outside the
            // primary and archive mailboxes need a work server user for the store, or a link made
            // by the current user; otherwise it returns null with bMessageShown true, whether or
            // not the message box was shown. Errors are logged and return null.
            IWFilingFolder w = null;
            bMessageShown = false;
            try
            {
                Outlook.Folder f = folder as Outlook.Folder;
                if (f != null)
                {
                    string sFolderEntryID = GlobalFunctions.GetFolderEntryId(f);
                    if (!GlobalFunctions.IsPrimaryMailbox(f.StoreID) && !GlobalFunctions.IsArchiveMailbox(f.StoreID))
                    {
                        //This check is to check whether for backoffice linked folder whether the user has relevant server or not 
                        //If we dont have the server or user dont have permission to use the server we show message saying goto another user
                        var server = WorkUser.GetWorkSiteUser(f.StoreID, null);
                        if (string.IsNullOrEmpty(server) && !GlobalFunctions.IsFolderLinkedByMe(f.StoreID, sFolderEntryID))
                        {
                            //Cant open or revert icon for archive or shared mailbox msg is changed....
                            if (bShowMessage)
                                iwMessageBox.Show(daldaTia.Common.Properties.LocalizableResources.GotodaldaTiaFolderLinkedByOtherUser, daldaTia.Common.Properties.LocalizableResources.daldaTiaLabel, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            bMessageShown = true;
                            return null;
                        }
                    }
                    FilingFlderWrapper filingFldr = new FilingFlderWrapper(f);
                    IiClientV2 server2 = GlobalFunctions.GetServerUsingFolderID(sFolderEntryID);
                    IWDaldaTiaServer folderServer = WServerMgr.Instance.GetServerByUrl(server2?.ServerUrl);
                    // When the folder belongs to a server other than the preferred one, that
                    // server becomes preferred before the linked folder is read; the URL
                    // comparison ignores case.
                    if (folderServer != null && string.Compare(folderServer.Url, WServerMgr.Instance.PreferredServer.Url, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        WServerMgr.Instance.PreferredServer = folderServer;
                        // Pumps pending window messages so work triggered by the server change
                        // runs before GetWorkLinkedFldr.
                        Application.DoEvents();

                    }
                    w = filingFldr.GetWorkLinkedFldr();
                }
            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.EXCPT_PRODUCT_ID, exc, exc.Message);
            }
            return w;
        }

        //Go to daldaTia folder when the Go to daldaTia folder icon is clicked.
        public virtual void OnGotodaldaTiaFolder(Object folder)
        {
            // Opens the work pane at the linked folder. When the folder is not linked, the work
            // pane is disabled or no server is current, it shows the mapping-unavailable message,
            // unless GetWorkFilingFolderFromOutlookFolder already showed one.
            try
            {
                Outlook.Folder f = folder as Outlook.Folder;
                if (f != null)
                {
                    IWFilingFolder w;
                    bool bMessageShown;
                    w = GetWorkFilingFolderFromOutlookFolder(f, true,out bMessageShown);
                    if (bMessageShown)
                        return;
                    if (w != null && !string.IsNullOrEmpty(w.folder_id) 
                        && !string.IsNullOrEmpty(w.Database) && ConfigFileReader.EnableWorkPane
                        && ConnectionMgr.CurrentServer != null)
                    {
                        // Start location format is database, "!", folder ID; e.g. database "LIB1"
                        // and folder "42" give "LIB1!42".
                        string start_location = w.Database + "!" + w.folder_id;
                        ShowWorkPane(start_location);
                        return;
                    }
                }
                iwMessageBox.Show(daldaTia.Common.Properties.LocalizableResources.LabelMappingServerNA, daldaTia.Common.Properties.LocalizableResources.labeldaldaTiaConfirmation, MessageBoxButtons.OK);

            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.EXCPT_PRODUCT_ID, exc, "OnGotodaldaTiaFolder");
            }
        }

        //To suggest for filing selected e- mail in daldaTia Work
        private void GetSuggestionUsingTread(string sEntryID, string storeid)
        {
            // Passes the item to the background suggestion worker through its static fields and
            // signals its wait handle; when no handle exists yet the values are only stored. The
            // task pane location is blanked first so a stale suggestion is not shown.
            try
            {
                Log.Info("before entering lock 1 m_entryids*******************************");
                lock (BackgroundSuggestionThread.m_sEntryid)
                {
                    Log.Info("after entering lock 1 m_entryids*******************************");
                    BackgroundSuggestionThread.m_sEntryid = sEntryID;
                }
                // The store ID is updated only on the first request or after a folder switch.
                // Clearing m_bFolderSwitch here also stops explorer_SelectionChange from rerunning
                // UpdateNodeSelection.
                if (m_bFolderSwitch || BackgroundSuggestionThread.m_storeid == null)
                {
                    m_bFolderSwitch = false;
                    BackgroundSuggestionThread.m_bFolderSwitch = true;
                    BackgroundSuggestionThread.m_storeid = storeid;
                }
                m_emmUserControl.SetFilingLocation(string.Empty);
                BackgroundSuggestionThread.m_taskpaneusercontrol = m_emmUserControl;
                if (BackgroundSuggestionThread.s_waitSuggestionBackground != null)
                {
                    BackgroundSuggestionThread.s_waitSuggestionBackground.Set();
                }
                Log.Info("exiting lock 1 m_entryids*******************************");

            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.EXCPT_PRODUCT_ID, exc, "GetSuggestionUsingTread");
            }

        }

        //To suggest for filing selected e- mail in daldaTia Work
        private void HandleConversation()
        {
            // Conversation-view fallback for table views with an empty item selection. If the
            // first selected header is the previous conversation, nothing changes. Otherwise
            // headers are tried in order, and the first mail item in a header's items is sent for
            // suggestions. When none is found, the filing location is reset to blank.
            Log.TraceEnter();
            Outlook.MAPIFolder selectedFolder = null;
            string sStoreid = "";
            bool isSuggestionsignored = false;
            try
            {
                if (_explorer != null)
                {
                    Outlook.Selection folderselection = _explorer.Selection;
                    if (folderselection != null)
                    {
                        selectedFolder = _explorer.CurrentFolder;
                        // Only table views are handled; any other view type skips straight to the
                        // reset below.
                        if (selectedFolder.CurrentView != null && selectedFolder.CurrentView.ViewType == Outlook.OlViewType.olTableView)
                        {
                            sStoreid = selectedFolder.StoreID;
                            Outlook.Selection oSelection = null;
                            oSelection = folderselection.GetSelection(Outlook.OlSelectionContents.olConversationHeaders);
                            if (oSelection != null && oSelection.Count != 0)
                            {
                                foreach (Outlook.ConversationHeader oConversation in oSelection)
                                {
                                    // Matching the previous conversation sets the flag and breaks,
                                    // so the currently shown location is left as it is.
                                    if (m_sPrevConversationID != oConversation.ConversationID)
                                    {
                                        Outlook.SimpleItems oSimpleItems = oConversation.GetItems();
                                        for (int i = 1; i <= oSimpleItems.Count; i++)
                                        {
                                            if (oSimpleItems[i] is Outlook.MailItem)
                                            {
                                                Outlook.MailItem mailItem = (oSimpleItems[i] as Outlook.MailItem);
                                                m_sPrevConversationID = oConversation.ConversationID;
                                                GetSuggestionUsingTread(mailItem.EntryID, sStoreid);
                                                isSuggestionsignored = true;
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        isSuggestionsignored = true;
                                        break;
                                    }
                                    if (isSuggestionsignored)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                if (!isSuggestionsignored)
                {
                    m_emmUserControl.SetFilingLocation("");
                }
            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.EXCPT_PRODUCT_ID, exc, exc.ToString());
            }
            Log.TraceExit();
        }
        /***
         * Description: ExplorerWrapper_Activate is the event handler for event Activate occcured on CustomEventExplorer Object.
        ***/
        private void ExplorerWrapper_Activate()
        {
            // Counts activation bursts. An activate more than 150 ms after the last activate or
            // deactivate resets the count and flag. A closer one increments the count, and the
            // flag is raised at 2. Example: deactivate at 0 ms after a long gap sets the count to
            // 1, and an activate at 50 ms makes it 2, raising the flag.
            Log.TraceEnter();
            s_bActivateFlag = true;
            //This code is to handle multiple activation/deactivation call in EWS Mode
            long currentTickCount = ((DateTime.Now.Ticks) / 10000);  // In milliseconds

            if ((currentTickCount - m_lLastTickcount) > 150) 
            {
                m_lLastTickcount = currentTickCount;
                m_ActiveDeactivateCount = 0;
                s_ActivateDeactivateFlag = false;
            }
            else
            {
                m_lLastTickcount = currentTickCount;
                m_ActiveDeactivateCount++;
                if(m_ActiveDeactivateCount == 2)
                {
                    s_ActivateDeactivateFlag = true;

                }

            }
            try
            {
                // Also brings an open filing dialog to the front. Errors are logged and do not
                // stop the activation event from being raised.
                ActiveInspectorTracker.Clear();
                FilingHelper.BringFileDialogToFront();
            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.EXCPT_PRODUCT_ID, exc, "ExplorerWrapper_Activate");
            }
            if (OnExplorerActivate != null)
            {
                OnExplorerActivate(this, new EventArgs());
            }
            GlobalFunctions.s_lastExplorerActivateTick = DateTime.Now.Ticks;
            Log.TraceExit();
        }

        private void ExplorerWrapper_Deactivate()
        {
            // Clears both shared flags and browser focus. A deactivate after a quiet period of
            // more than 150 ms sets the count to 1, so one quick following activate raises the
            // burst flag; a deactivate within 150 ms resets the count to 0.
            Log.TraceEnter();
            s_bActivateFlag = false;
            this.WorkPaneMgr?.SetBrowserFocus(false);

            long currentTickCount = ((DateTime.Now.Ticks) / 10000);  // In milliseconds
            s_ActivateDeactivateFlag = false;
            if ((currentTickCount - m_lLastTickcount) > 150)    
            {
                m_lLastTickcount = currentTickCount;
                m_ActiveDeactivateCount = 1;
            }
            else
            {
                m_lLastTickcount = currentTickCount;
                m_ActiveDeactivateCount = 0;
            }
            Log.TraceExit();
        }
       
        //Should call both on folderswitch and selectionchange, But we want to execute this function only once
        //while folerswitch and selectionchange firing is like 1-2, 1-2, 1-2....
        private void UpdateNodeSelection()
        {
            // Recomputes m_bOutboxSelected only when the current folder is not a FileSite node; in
            // that case the previous Outbox state is kept.
            Log.TraceEnter();
            try
            {
                Log.Debug("UpdateNodeSelection() - begin");
                //So, even fielsite is selected then we dont need to check outbox selected or not.
                if (!IsFileSiteNodeSelected())
                {
                    m_bOutboxSelected = IsOutlookSpecialFolderSelected((int)Outlook.OlDefaultFolders.olFolderOutbox);
                }
                Log.Debug("UpdateNodeSelection() - end ");
            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.EXCPT_PRODUCT_ID, exc, exc.ToString());
            }
            Log.TraceExit();
        }

        /// <summary>
        /// True when the folder path begins with the ten characters \\FILESITE in any case,
        /// provided the path is longer than that, or when the folder's entry ID equals its path and
        /// it has a store. COM errors are logged and return false.
        /// </summary>
        public bool IsFileSiteNodeSelected()
        {
            bool bFilesiteSelected = false;
            try
            {
                Outlook.MAPIFolder outlookMAPIFolder = _explorer.CurrentFolder;
                if (outlookMAPIFolder != null)
                {
                    if (outlookMAPIFolder.FolderPath != null)
                    {
                        if (outlookMAPIFolder.FolderPath.Length > 10 && outlookMAPIFolder.FolderPath.Substring(0, 10).ToUpperInvariant() == "\\\\FILESITE")
                        {
                            bFilesiteSelected = true;
                        }
                    }
                    if (!bFilesiteSelected && outlookMAPIFolder.EntryID == outlookMAPIFolder.FolderPath && outlookMAPIFolder.Store != null)
                    {
                        bFilesiteSelected = true;
                    }
                }

            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.EXCPT_PRODUCT_ID, exc, exc.ToString());
            }
            return (bFilesiteSelected);
        }

        /// <summary>
        /// Compares the entry ID of the given default folder type with the current folder's entry
        /// ID. The int argument is cast to OlDefaultFolders, e.g. olFolderOutbox. Errors, such as a
        /// store without that default folder, return false.
        /// </summary>
        public bool IsOutlookSpecialFolderSelected(int nFolderType)
        {

            Outlook.OlDefaultFolders outlookFolderType = (Outlook.OlDefaultFolders)nFolderType;
            bool bReturnValue = false;
            try
            {
                Outlook.MAPIFolder outlookCurrentMAPIFolder = _explorer.CurrentFolder;
                if (_explorer.Application.GetNamespace("MAPI").GetDefaultFolder(outlookFolderType).EntryID
                    == outlookCurrentMAPIFolder.EntryID)
                {
                    bReturnValue = true;
                }
            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.EXCPT_PRODUCT_ID, exc, exc.ToString());
            }
            return bReturnValue;
        }

        /// <summary>
        /// True only when the current folder is a linked folder and the first selected item is a
        /// mail item whose message class is exactly the error class.
        /// </summary>
        public static bool IsCurrentSelectionEligibleForReprocessing(object OutlookSelection)
        {
            Outlook.Selection outlookSelection = OutlookSelection as Outlook.Selection;
            if (outlookSelection != null)
            {
                if (outlookSelection.IsCurrentFolderLinkedFolder())
                {
                    Outlook.MailItem outlookMailItem = outlookSelection.GetFirstItem() as Outlook.MailItem;
                    if (outlookMailItem != null)
                    {
                        return outlookMailItem.MessageClass == "IPM.Note.WorkSite.Ems.Error";
                    }
                }
            }
            return false;

        }

        //Clear Error Icons...
        public static bool ClearErrorIconsOnSelection(object OutlookSelection)
        {
            // Clears error icons across the whole selection of the explorer that owns it. A
            // progress dialog parented to the explorer window is shown only for more than 6 items
            // (7 or more), and it is disposed in the finally block even if clearing throws.
            bool bIconReverted = false;
            try
            {
                Outlook.Selection outlookSelection = OutlookSelection as Outlook.Selection;
                if (outlookSelection != null)
                {
                    Outlook.Explorer outlookExplorer = outlookSelection.Parent as Outlook.Explorer;
                    if (outlookExplorer != null)
                    {
                        if (outlookSelection.Count > 0)
                        {
                            IntPtr hWindow = GetWindowHandleFromExplorer(outlookExplorer);
                            bool bShowProgressDlg = outlookSelection.Count > 6;
                            IProgressDialog dlg = (bShowProgressDlg ? ProgressDialog.GetInstance() : null);
                            try
                            {
                                if (bShowProgressDlg)
                                    dlg.Show(hWindow, daldaTia.Common.Properties.LocalizableResources.OL_UPDATING_MESSAGES, FilingProgress_Images.FILING_ICON);
                                bIconReverted = DoClearErrorIcons(outlookSelection, dlg, bShowProgressDlg);
                            }
                            finally
                            {
                                dlg?.Dispose();
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.EXCPT_PRODUCT_ID, exc, exc.Message);
            }
            return bIconReverted;
        }

        /// <summary>
        /// For each mail item with the error message class, restores the plain note class, removes
        /// the four filing properties and saves. Returns true if at least one save succeeded. Save
        /// failures are published only when debug logging is on.
        /// </summary>
        protected static bool DoClearErrorIcons(object OutlookSelection, IProgressDialog dlg, bool bShowProgressDlg)
        {
            bool bIconReverted = false;
            try
            {
                Outlook.Selection outlookSelection = OutlookSelection as Outlook.Selection;
                if (outlookSelection != null)
                {
                    int nItems = 0;
                    int nTotalItems = outlookSelection.Count;
                    foreach (object oItem in outlookSelection)
                    {
                        nItems++;
                        if (bShowProgressDlg && dlg != null)
                            dlg.UpdateProgressDialog(nItems, nTotalItems); 
                        Outlook.MailItem outlookMailItem = oItem as Outlook.MailItem;
                        // The class is compared exactly, so other casing or suffixes are left
                        // alone.
                        if (outlookMailItem != null && outlookMailItem.MessageClass == "IPM.Note.WorkSite.Ems.Error")
                        {
                            outlookMailItem.MessageClass = "IPM.Note";
                            DeleteCustomProperties(oItem);
                            try
                            {
                                outlookMailItem.Save();
                                bIconReverted = true;
                            }
                            catch (Exception saveExc)
                            {
                                if (Log.IsDebugEnabled)
                                    WProdCloudLog.PublishException(ExceptionType.EXCPT_PRODUCT_ID, saveExc, saveExc.Message);
                            }
                        }
                    }
                }

            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.EXCPT_PRODUCT_ID, exc, exc.Message);
            }
            return bIconReverted;
        }

        /// <summary>
        /// Deletes the filing location, folder ID, locations list and status properties. Any
        /// failure, such as a property that is not present, stops the remaining deletes silently.
        /// </summary>
        protected static void DeleteCustomProperties(Object oItem)
        {
            try
            {
                Outlook.PropertyAccessor pa = (oItem as Outlook.MailItem)?.PropertyAccessor;
                if (pa != null)
                {
                    pa.DeleteProperty(Constants.filingLocation);
                    pa.DeleteProperty(Constants.sFilingFolderID);
                    pa.DeleteProperty(Constants.sFilingLocations);
                    pa.DeleteProperty(Constants.sfilingStatus);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Gets the window handle through the COM IOleWindow interface; a null explorer yields a
        /// null cast and returns IntPtr.Zero, and any COM error is logged with the same result.
        /// </summary>
        public static System.IntPtr GetWindowHandleFromExplorer(object objExplorer)
        {
            Outlook.Explorer explorer = objExplorer as Outlook.Explorer;
            System.IntPtr hwndExplorer = System.IntPtr.Zero;
            try
            {
                var oOleWindow = (IOleWindow)explorer;

                if (oOleWindow != null)
                {
                    //Get the HWND associated with the object
                    oOleWindow.GetWindow(out hwndExplorer);
                }
                else
                {
                    Log.Debug("ERROR: OleWindow is NULL");
                }
            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.EXCPT_PRODUCT_ID, exc, exc.ToString());
            }
            return hwndExplorer;
        }

        /// <summary>
        /// Reads the filing record of exactly one selected mail, appointment or meeting item. If a
        /// filing document ID is set on the MAPI message, the fields are copied from it; otherwise
        /// GetFilingInfoEx reopens the message by entry ID and store ID through the shared MAPI
        /// session.
        /// </summary>
        public pelveVioEMMCommon.ItemFiledInfo GetFilingInfo()
        {
            MAPIExMessage oMessage = null;
            try
            {
                Outlook.Selection outlookSelection = _explorer.Selection;
                // Count != 0 together with Count <= 1 means exactly one selected item.
                if (outlookSelection != null 
                    && outlookSelection.Count != 0 
                    && outlookSelection.Count <= 1)
                {
                    if (outlookSelection[1] is Outlook.MailItem || outlookSelection[1] is Outlook.AppointmentItem || outlookSelection[1] is Outlook.MeetingItem)
                    {
                        oMessage = GlobalFunctions.CreateMAPIExMessage();
                        Outlook.MailItem mailItem = outlookSelection[1] as Outlook.MailItem;
                        if (mailItem != null)
                        {
                            oMessage.MAPIOBJECT = mailItem.MAPIOBJECT;
                        }
                        else 
                        {
                            Outlook.AppointmentItem appoint = outlookSelection[1] as Outlook.AppointmentItem;
                            if (appoint != null)
                            {
                                oMessage.MAPIOBJECT = appoint.MAPIOBJECT;
                            }
                            else
                            {
                              Outlook.MeetingItem mtngitem = outlookSelection[1] as Outlook.MeetingItem;
                               if (mtngitem != null)
                                  {
                                     oMessage.MAPIOBJECT = mtngitem.MAPIOBJECT;
                                  }
                            }
                        }
                    }
                }
                string sStoreid = _explorer?.CurrentFolder?.StoreID;
                pelveVioEMMCommon.ItemFiledInfo itemInfo = null;

                // The MAPI message is detached only on this path, after its fields have been
                // copied.
                if (oMessage != null && !string.IsNullOrEmpty(oMessage.FilingDocumentID))
                {
                    itemInfo = new pelveVioEMMCommon.ItemFiledInfo();
                    itemInfo.m_docid = oMessage.FilingDocumentID;
                    itemInfo.m_filingfolder = oMessage.FilingFolder;
                    itemInfo.m_filingStatusCode = oMessage.FilingStatusCode;
                    itemInfo.m_messageclass = oMessage.MessageClass;
                    itemInfo.m_storeid = sStoreid;
                    itemInfo.m_strEntryid = oMessage.EntryId;
                    itemInfo.m_filingDate = oMessage.FilingDate;
                    oMessage.Detach();
                }
                else 
                {
                    Log.Debug("GetFilingInfoEx = ");
                    // With no eligible item the entry ID is null, so GetFilingInfoEx returns null
                    // at once.
                    itemInfo = GetFilingInfoEx(oMessage?.EntryId, sStoreid);
                }
                return itemInfo;
            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.EXCPT_PRODUCT_ID, exc, "GetFilingInfo");
            }
            return null;
        }
        /// <summary>
        /// Opens the message through the shared MAPI session and copies its filing fields, even
        /// empty ones, into a new ItemFiledInfo. A missing entry ID or store ID, or a session,
        /// store or message that cannot be opened, returns null.
        /// </summary>
        public pelveVioEMMCommon.ItemFiledInfo GetFilingInfoEx(string sEntryId, string sStoreID)
        {
            pelveVioEMMCommon.ItemFiledInfo itemInfo = null;
            try 
            {
                 
                if (string.IsNullOrEmpty(sEntryId) || string.IsNullOrEmpty(sStoreID))
                    return itemInfo;
                MAPIExStore oStore = MAPISession.MXSession?.OpenStore(sStoreID);
                MAPIExMessage oMessage = oStore?.OpenMessage(sEntryId);
                if (oMessage != null)
                {
                    itemInfo = new pelveVioEMMCommon.ItemFiledInfo();
                    itemInfo.m_docid = oMessage.FilingDocumentID;
                    itemInfo.m_filingfolder = oMessage.FilingFolder;
                    itemInfo.m_filingStatusCode = oMessage.FilingStatusCode;
                    itemInfo.m_messageclass = oMessage.MessageClass;
                    itemInfo.m_storeid = sStoreID;
                    itemInfo.m_strEntryid = oMessage.EntryId;
                    itemInfo.m_filingDate = oMessage.FilingDate;
                    oMessage.Detach();
                }
            } 
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.EXCPT_PRODUCT_ID, exc, "GetFilingInfoEx");
            }
            return itemInfo;
        }

        //get Filing location from mailItem class.
        public string GetFirstFilingLocation()
        {
            // Returns the first entry of the selected item's semicolon-separated filing location,
            // e.g. "A;B" gives "A". The item must also have a filing document ID; otherwise, or
            // for zero or multiple selections, it returns an empty string.
            MAPIExMessage oMessage = null;
            string sFilingLocation = string.Empty;
            try
            {
                Outlook.Selection outlookSelection = _explorer.Selection;
                if (outlookSelection != null
                    && outlookSelection.Count != 0
                    && outlookSelection.Count <= 1)
                {
                    if (outlookSelection[1] is Outlook.MailItem || outlookSelection[1] is Outlook.AppointmentItem || outlookSelection[1] is Outlook.MeetingItem)
                    {
                        oMessage = GlobalFunctions.CreateMAPIExMessage();
                        Outlook.MailItem mailItem = outlookSelection[1] as Outlook.MailItem;
                        if (mailItem != null)
                        {
                            oMessage.MAPIOBJECT = mailItem.MAPIOBJECT;
                        }
                        else
                        {
                            Outlook.AppointmentItem appoint = outlookSelection[1] as Outlook.AppointmentItem;
                            if (appoint != null)
                            {
                                oMessage.MAPIOBJECT = appoint.MAPIOBJECT;
                            }
                            else
                            {
                                Outlook.MeetingItem mtngitem = outlookSelection[1] as Outlook.MeetingItem;
                                if (mtngitem != null)
                                {
                                    oMessage.MAPIOBJECT = mtngitem.MAPIOBJECT;
                                }
                            }
                        }
                    }
                }
                if (oMessage != null && !string.IsNullOrEmpty(oMessage.FilingLocation) && !string.IsNullOrEmpty(oMessage.FilingDocumentID))
                {
                    sFilingLocation = oMessage.FilingLocation.Split(';')[0];
                    oMessage.Detach();
                } 
            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.EXCPT_PRODUCT_ID, exc, "GetFilingLocation");
            }
            return sFilingLocation;
        }

        #endregion

        #region Public_Properties
        /// <summary>
        /// Identifier of this wrapper, taken from the readonly value assigned at construction.
        /// </summary>
        public int ID
        {
            get { return m_nHashCode; }
        }
        public Object Explorer
        {
            get
            {
                return _explorer; 
            }
        }

        public virtual IntPtr Handle
        {
            get
            {
                return m_hwndExplorer;
            }
        }
        public virtual EmmTaskPaneUserControl UserControl
        {
            get
            {
                return m_emmUserControl;
            }
        }

        public virtual EmmTaskPaneUserControl EMMToolbar
        {
            get
            {
                return m_emmUserControl;
            }
        }

        public virtual IWorkPaneMgr WorkPaneMgr { get; private set; }

        public Microsoft.Office.Tools.CustomTaskPane TaskPane { get; set; }
        /// <summary>
        /// Like Delete, Print and Rename below, this reads and writes the task pane control
        /// directly, so it throws NullReferenceException once Dispose(true) has cleared the
        /// control.
        /// </summary>
        public bool Private
        {
            get
            {
                return m_emmUserControl.Private;
            }
            set
            {
                m_emmUserControl.Private = value;   
            }
        }
        public bool Delete
        {
            get
            {
                return m_emmUserControl.Delete;
            }
            set
            {
                m_emmUserControl.Delete = value;   
            }
        }
        public bool Print
        {
            get
            {
                return m_emmUserControl.Print;
            }
            set
            {
                m_emmUserControl.Print = value;   
            }
        }

        public bool Rename
        {
            get
            {
                return m_emmUserControl.Rename;
            }
            set
            {
                m_emmUserControl.Rename = value;
            }
        }

		/// <summary>
		/// Standard dispose pattern: releases the panes once and suppresses finalization, since
		/// nothing is left for the finalizer to do.
		/// </summary>
		public void Dispose() 
		{
			Dispose(true); 
			GC.SuppressFinalize(this); 
		}
		bool bDisposed = false;
		/// <summary>
		/// Managed cleanup runs only on the first Dispose(true); repeated calls and the finalizer
		/// path only set the flag. Each dispose is isolated by SafeDispose, so one failure does not
		/// skip the rest.
		/// </summary>
		protected virtual void Dispose(bool disposing) 
		{
            if (disposing && !bDisposed)
            {
                SafeDispose(TaskPane);
                SafeDispose(TrackerPaneForm);
                SafeDispose(EMMToolbar);
                SafeDispose(WorkPaneMgr);
                SafeDispose(_updatesInfoMgr);
                // Unsubscribing from the static event matters because a static event keeps its
                // subscribers reachable, so otherwise this wrapper would never be collected and
                // would keep receiving filing notifications.
                BackgroundFilingThread.OnFilingCompleted -= OnFilingCompleted;
                TaskPane = null;
                TrackerPaneForm = null;
                m_emmUserControl = null;
                WorkPaneMgr = null;
            }
            bDisposed = true;
        }

        /// <summary>
        /// Swallows any exception from Dispose so the remaining cleanup in Dispose(bool) still
        /// runs; null is ignored.
        /// </summary>
        private void SafeDispose(IDisposable obj)
        {
            try
            {
                obj?.Dispose();
            }
            catch { }
        }

        //refresh trackers only if explorer has tracker is open
        public virtual void RefreshTrackers(List<string> listTrackerIds)
        {
            // Does nothing when this explorer has no tracker pane form.
            TrackerPaneForm?.RefreshTrackers(listTrackerIds);
        }

        /// <summary>
        /// Applies filing results queued in s_arrMailItemFiledList under the shared lock. S/MIME
        /// multipart-signed items go straight to the MAPI path; the others try the Outlook object
        /// path first and fall back to MAPI when it returns false. The list is then cleared, and
        /// every explorer's EntryID is reset so a reselected item is processed again.
        /// </summary>
        public static void ModifyMailItemsMessageClass()
        {
            try
            {

                Outlook.NameSpace nameSpace = null;
                Outlook.Application OutlookApp = OutlookApplication.Instance;
                if (OutlookApp != null)
                    nameSpace = OutlookApp.GetNamespace("MAPI");
                if (nameSpace == null)
                    return;
                lock (s_revertMsgIconLock)
                {
                    // Every element must be an ItemFiledInfo; the foreach casts each one.
                    foreach (ItemFiledInfo item in s_arrMailItemFiledList)
                    {
                        //In S/mime emails we have message class ipm.note.xxx
                        if (item.m_messageclass == "IPM.Note.SMIME.MultipartSigned" || !SetMessageClass(item, nameSpace))
                            SetMessageClassUsingMAPI(item);
                    }
                    s_arrMailItemFiledList.Clear();
                }
                ReSetEntryID();
            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.ERROR_LOG, exc, "ModifyMailItemsMessageClass:Exception2");
            }
        }

        /// <summary>
        /// False when no task pane has been created.
        /// </summary>
        public virtual bool IsToolbarVisible()
        {
            return TaskPane?.Visible ?? false;
        }

        /// <summary>
        /// Sets EntryID to null on every tracked explorer, so the selection dedupe in
        /// explorer_SelectionChange cannot match and the next selection change requests suggestions
        /// again.
        /// </summary>
        public static void ReSetEntryID()
        {
            try
            {
                try
                {
                    ActiveExplorers objectTable1 = ActiveExplorers.Instance;

                    if (objectTable1 != null)
                    {
                        foreach (var kvWrap in objectTable1)
                        {
                            ExplorerWrapper expWrap = kvWrap.Value;

                            if (expWrap != null)
                            {
                                expWrap.EntryID = null;
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.ERROR_LOG, exc, "ModifyMailItemsMessageClass:Exception2");
            }
        }

        /// <summary>
        /// Refreshes the stored tracker IDs in the stored explorer only when both were set and that
        /// explorer's tracker pane is open. The pending request is cleared afterwards in every
        /// non-throwing case, so it is applied at most once.
        /// </summary>
        public static void RefreshTrackerPanel()
        {
            try
            {
                if (s_trackerIdsToRefresh?.Count() > 0 && IntPtr.Zero != s_explorerHandleToRefresh)
                {
                    ExplorerWrapper w = ActiveExplorers.Instance.GetExplorer((int)s_explorerHandleToRefresh);
                    if (w != null && w.IsTrackerPaneOpen() && w != null)
                    {
                        w.RefreshTrackers(s_trackerIdsToRefresh);
                    }
                }
                s_trackerIdsToRefresh = null;
                s_explorerHandleToRefresh = IntPtr.Zero;
            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.ERROR_LOG, exc, "RefreshTrackerPanel");
            }
        }
        /// <summary>
        /// Outlook-object path for writing filing results. The item is resolved by entry ID and
        /// store ID, and mail, appointment and meeting items get their filing date (UTC), folder,
        /// status, document ID and code, plus message class when supported. Each is saved and
        /// deleted if requested. Returns false when the item is not found or any step throws.
        /// </summary>
        public static bool SetMessageClass(ItemFiledInfo itemObj, object oNamespace)
        {
            bool bSuccessFlag = false;
            try
            {
                //First try with GetItemsFromID
               object oItem = GetItemFromEntryId(oNamespace as Outlook.NameSpace, itemObj.m_strEntryid, itemObj.m_storeid);
               
                // The type checks also cover a null result from a failed lookup, which falls to
                // the not-found branch.
                if (oItem is Outlook.MailItem)
                {
                    // Returning false here for a permanently deleted mail sends the item to
                    // SetMessageClassUsingMAPI in ModifyMailItemsMessageClass, which writes the
                    // filing fields and performs the permanent delete.
                    if (itemObj.m_bDelete && ConfigFileReader.DeletePermanently == 1)
                        return bSuccessFlag;//Hard Delete no need to update anyting
                     
                    Outlook.MailItem mailItem = oItem as Outlook.MailItem;
                    MAPIExMessage oMessage = GlobalFunctions.CreateMAPIExMessage();
                    oMessage.MAPIOBJECT = mailItem.MAPIOBJECT;
                    // The new class is written only when the item's current class is one
                    // EMMUtilities accepts; other items keep their class but still get the filing
                    // fields.
                    if (EMMUtilities.IsMessageClassSupported(mailItem.MessageClass))
                    {
                        oMessage.MessageClass = itemObj.m_messageclass;//update only when linked mail override is off
                    }
                    // Filing date is stored in UTC at the time this runs, not the time the item
                    // was filed.
                    oMessage.FilingDate = DateTime.UtcNow;
                    if (itemObj.m_filingfolder != null)
                    oMessage.FilingFolder = itemObj.m_filingfolder;
                    oMessage.FilingStatus = FilingStatus.Filed();
                    oMessage.FilingDocumentID = itemObj.m_docid;
                    oMessage.FilingStatusCode = itemObj.m_filingStatusCode;
                    oMessage.SaveChanges();
                    
                    // Deletion happens after SaveChanges so the filing fields are written before
                    // the item is removed; DeletePermanently == 1 selects a hard delete.
                    if (itemObj.m_bDelete)
                    {
                        oMessage.Delete(ConfigFileReader.DeletePermanently == 1);
                    }
                    bSuccessFlag = true;
                }
                else if (oItem is Outlook.AppointmentItem)
                {
                    Outlook.AppointmentItem appItem = oItem as Outlook.AppointmentItem;
                    MAPIExMessage oMessage = GlobalFunctions.CreateMAPIExMessage();
                    oMessage.MAPIOBJECT = appItem.MAPIOBJECT;
                    if (EMMUtilities.IsMessageClassSupported(appItem.MessageClass))
                    {
                        oMessage.MessageClass = itemObj.m_messageclass;//update only when linked mail override is off
                    }
                    oMessage.FilingDate = DateTime.UtcNow;
                    if (itemObj.m_filingfolder != null)
                    {
                        oMessage.FilingFolder = itemObj.m_filingfolder;
                    }
                    oMessage.FilingStatus = FilingStatus.Filed();
                    oMessage.FilingDocumentID = itemObj.m_docid;
                    oMessage.FilingStatusCode = itemObj.m_filingStatusCode;
                    oMessage.SaveChanges();
                    if (itemObj.m_bDelete)
                    {
                        oMessage.Delete(ConfigFileReader.DeletePermanently == 1);
                    }
                    bSuccessFlag = true;
                }
                else if (oItem is Outlook.MeetingItem)
                {
                    Outlook.MeetingItem meetItem = oItem as Outlook.MeetingItem;
                    MAPIExMessage oMessage = GlobalFunctions.CreateMAPIExMessage();
                    oMessage.MAPIOBJECT = meetItem.MAPIOBJECT;
                    // Unlike the mail and appointment branches, a null target class is also
                    // skipped here.
                    if (itemObj.m_messageclass != null && EMMUtilities.IsMessageClassSupported(meetItem.MessageClass))
                    {
                        oMessage.MessageClass = itemObj.m_messageclass;//update only when linked mail override is off
                    }
                    oMessage.FilingDate = DateTime.UtcNow;
                    if (itemObj.m_filingfolder != null)
                    {
                        oMessage.FilingFolder = itemObj.m_filingfolder;
                    }
                    oMessage.FilingStatus = FilingStatus.Filed();
                    oMessage.FilingDocumentID = itemObj.m_docid;
                    oMessage.FilingStatusCode = itemObj.m_filingStatusCode;
                    oMessage.SaveChanges();
                    if (itemObj.m_bDelete)
                    {
                        oMessage.Delete(ConfigFileReader.DeletePermanently == 1);
                    }
                    bSuccessFlag = true;
                }
                else
                {
                    Log.Debug("Message item is not found");
                }

            }
            catch (Exception exc)
            {
                if (Log.IsDebugEnabled)
                    WProdCloudLog.PublishException(ExceptionType.DEBUG_LOG, exc, "SetMessageClass:Exception");
            }
            return bSuccessFlag;
        }

        /// <summary>
        /// MAPI fallback using its own session. It logs on, opens the store and message by ID,
        /// writes the filing fields, saves and optionally deletes, then detaches the message and
        /// store and logs off. A missing entry ID or store leaves the item unchanged, and errors
        /// are logged.
        /// </summary>
        private static void SetMessageClassUsingMAPI(ItemFiledInfo itemObj)
        {
            try
            {
                MAPIExMessage oMessage = null;
                IMAPIExSession oSession;
                IMAPIExStore oStore = null;
                oSession = ObjectsCreator.CreateMAPISession();
                oSession.Logon(null, null, true);
                oStore = oSession.OpenStore(itemObj.m_storeid);
                if (oStore != null)
                {
                    if ((!string.IsNullOrEmpty(itemObj.m_strEntryid)) )
                    {
                        oMessage = oStore.OpenMessage(itemObj.m_strEntryid);
                    }
                    if (oMessage != null)
                    {
                        // FilingFolder below is written even when null, unlike in SetMessageClass.
                        if(itemObj.m_messageclass != null && EMMUtilities.IsMessageClassSupported(oMessage.MessageClass))
                        {
                            oMessage.MessageClass = itemObj.m_messageclass;//update only when linked mail override is off
                        }
                        oMessage.FilingDate = DateTime.UtcNow;
                        oMessage.FilingFolder = itemObj.m_filingfolder;
                        oMessage.FilingStatus = FilingStatus.Filed();
                        oMessage.FilingDocumentID = itemObj.m_docid;
                        oMessage.FilingStatusCode = itemObj.m_filingStatusCode;
                        oMessage.SaveChanges();
                        if (itemObj.m_bDelete)
                        {
                            oMessage.Delete(ConfigFileReader.DeletePermanently == 1);
                        }
                        oMessage.Detach();
                    }
                }
                if (oStore != null)
                {
                    oStore.Detach();
                }
                oSession.Logoff();
            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.ERROR_LOG, exc, "ExplorerWrapper::SetMessageClassUsingMAPI");
            }
        }

        /// <summary>
        /// Returns false if the work pane manager is missing or throws; the tracker pane is
        /// refreshed only after the work pane refresh succeeds.
        /// </summary>
        public bool RefreshWorkPaneAndWorkDialog()
        {
            try
            {
                WorkPaneMgr.RefreshWorkPaneAndWorkDialog();
                if (TrackerPaneForm != null)
                    TrackerPaneForm?.RefreshPage();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Same pattern as RefreshWorkPaneAndWorkDialog, but lets the work pane manager take a new
        /// token before the tracker page reloads.
        /// </summary>
        public bool OnRefreshToken()
        {
            try
            {
                WorkPaneMgr.OnRefreshToken();
                if (TrackerPaneForm != null)
                    TrackerPaneForm?.RefreshPage();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        //When we change attachment display to html in outlook mailitem are not dspalying the related mailitem....
        //To handle this if first attempt fails try with brute force method to find the mapi entryid....
        
        static readonly Object LockGetItemFromEntryId = new Object();
        /// <summary>
        /// Resolves an item by entry ID within a store. The static lock makes calls from any thread
        /// or wrapper run one at a time. A non-NameSpace session throws NullReferenceException,
        /// which callers here catch.
        /// </summary>
        private static object GetItemFromEntryId(object oSess, string sObjectEntryId, string sStoreEntryId)
        {
            Outlook.NameSpace nameSpace = oSess as Outlook.NameSpace;
            object oItem = null;

            lock (LockGetItemFromEntryId)
            {
                oItem = nameSpace.GetItemFromID(sObjectEntryId, sStoreEntryId);
            }

            return oItem;
        }

        #endregion

        #region WorkPane

        /// <summary>
        /// preload work pane browser to make work pane load faster
        /// </summary>
        public static void PreloadWorkPaneBrowser()
        {
            // Warms up the work pane browser for the current server only while no work pane exists
            // yet; errors are logged.
            try
            {
                //If already created no need to preload...
                if (!teldeRa.WorkPaneMgr.IsWorkPaneCreated)
                {
                    Log.Debug("preload workpane browser");
                    WBrowserPreloaders.Instance?.Load(ConnectionMgr.CurrentServer, EBrowserPreloaderTypes.WorkPane);
                    
                }
            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.ERROR_LOG, exc, "PreloadWorkPaneBrowser");
            }
        }

        /// <summary>
        /// show work pane on app startup
        /// this will preload the browser at the same time
        /// </summary>
        public static void ShowWorkPaneOnStartup()
        {
            // Opens the work pane with no start location in the current explorer, but only if no
            // work pane has been created yet.
            try
            {
                //If already created no need to preload...
                if (!teldeRa.WorkPaneMgr.IsWorkPaneCreated)
                {
                    Log.Debug("show task pane on startup");
                    ActiveExplorers.CurrentExplorerWrapper?.ShowWorkPane(null);
                }
            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.ERROR_LOG, exc, "ShowWorkPaneOnStartup");
            }
        }

        /// <summary>
        /// A null start location is passed through as is, as ShowWorkPaneOnStartup does.
        /// </summary>
        public virtual void ShowWorkPane(string start_location)
        {
            WorkPaneMgr.ShowWorkPane(start_location);
        }

        /// <summary>
        /// Uses the selected item's filing document ID, or "" when none is found, and returns
        /// whatever the work pane manager returns for that ID.
        /// </summary>
        public virtual string ShowFilingDetailsPane()
        {
            string filingDocId = GetFilingInfo()?.m_docid ?? "";
            Log.Info("Show Properties page for - " + filingDocId.ToString());
            return this.WorkPaneMgr.ShowFilingDetailsPane(filingDocId);
        }

        /// <summary>
        /// The form is created once, under the lock, and reused; later calls only show it again.
        /// </summary>
        public virtual void ShowTrackerPane()
        {
            Log.TraceEnter();
            try
            {
                lock (m_oTrackerPaneLock)
                {
                    if (TrackerPaneForm == null)
                    {
                        TrackerPaneForm = TrackerPane.CreateInstance(this);
                    }

                    TrackerPaneForm?.Show();
                }
            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.EXCPT_PRODUCT_ID, exc, exc.ToString());
            }
            Log.TraceExit();
        }

        /// <summary>
        /// Starts both refreshes without awaiting them, so the filing completion event returns at
        /// once.
        /// </summary>
        private void OnFilingCompleted(object sender, IWFolder e)
        {
            Log.TraceEnter();
            UpdateFilingDetailsPaneAsync();
            UpdateWorkPaneAfterFilingAsync(e);
            Log.TraceExit();
        }

        /// <summary>
        /// Runs the refresh on the thread pool; a null folder passes a null ID, and exceptions are
        /// logged inside the task.
        /// </summary>
        protected async Task UpdateWorkPaneAfterFilingAsync(IWFolder filingFolder)
        {
            await Task.Run(() =>
            {
                try
                {
                    WorkPaneMgr.RefreshWorkPaneFolderContent(filingFolder?.ID);
                }
                catch (Exception exc)
                {
                    WProdCloudLog.PublishException(ExceptionType.EXCPT_PRODUCT_ID, exc, "UpdateWorkPaneAfterFilingAsync");
                }
            });
        }
        #endregion

        /// <summary>
        /// When the workaround is on, the task pane title is prefixed with spaces so the pane's
        /// close, dock and menu options show by default.
        /// </summary>
        private static string PreviewPlaceWhiteSpace(bool bPreviewPlaceVisible)
        {
            //This is a workaround to show the task pane close, dock and menu options by default
            //check MRC - 589
            return (bPreviewPlaceVisible == false) ? "" : "              ";
        }

        /// <summary>
        /// Decides whether that workaround is on. The add-in's own PreviewPlace registry value wins
        /// when it is 0 or 1. Otherwise, on Microsoft 365 builds, Outlook's EnableAppsInOutlook
        /// value decides, where 1 or a missing value (-1) means on. Every other case is off.
        /// </summary>
        private static bool EnablePreviewPlaceWorkaround()
        {

            //Explorer Audit error: we have to move away from using reserved character in Outlook Registry.
            //Since this is Dword value and user can change it, we need to first take our value and than take from Microsoft. 
            //Checking this deep first check, if we don't find our value like before Microsoft value find and use that....
            int nPreviewPlaceValue = RegistryHandler.ReadDWORDValue(Microsoft.Win32.Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\Preferences", "PreviewPlace", -1);
            // Example: PreviewPlace 2 is out of range, so the Outlook value is consulted as if
            // PreviewPlace were absent.
            if (nPreviewPlaceValue >= 0 && nPreviewPlaceValue <= 1)
            {
                Log.Debug($"use daldaTia PreviewPlace value: {nPreviewPlaceValue}");
                return (nPreviewPlaceValue == 1);
            }

            // The Outlook registry path is built from the running version, e.g. major 16 and minor
            // 0 give Office\16.0\Outlook\Preferences.
            if (WOfficeSettings.Vendor.IsMicrosoft365)
            {
                int nEnableAppsInOutlook = RegistryHandler.ReadDWORDValue(Microsoft.Win32.Registry.CurrentUser, $"SOFTWARE\\Microsoft\\Office\\{OutlookSettings.Version.Major}.{OutlookSettings.Version.Minor}\\Outlook\\Preferences", "EnableAppsInOutlook", -1);
                Log.Debug($"use Outlook EnableAppsInOutlook value: {nEnableAppsInOutlook}");
                return (nEnableAppsInOutlook == 1 || nEnableAppsInOutlook == -1);
            }

            return false;
        }

        //Always returns mail item/meeting item/appointment item
        public static OutlookItem GetCurrentSelectedItem(Object oObject)
        {
            //so that we will get only for the current selected item in IRMO
            Outlook.Explorer explorer = oObject as Outlook.Explorer;
            // Accepts an Explorer or a Selection and wraps the first selected item. With no
            // selection, it uses the first mail item of the conversation thread, and an
            // OutlookItem is returned even when that lookup finds nothing.
            if (explorer != null)
            {
                Outlook.Selection selection = null;
                selection = explorer.Selection;
                if (selection != null && selection.Count > 0)
                {
                    return new OutlookItem((dynamic)selection[1]);
                }
            }
            else
            {
                Outlook.Selection selection = oObject as Outlook.Selection;
                if (selection != null && selection.Count > 0)
                {
                    return new OutlookItem((dynamic)selection[1]);
                }
            }

            // Conversation fallback for empty selections; an item that is not mail becomes null
            // through the as cast.
            Outlook.MailItem mailItem = null;
            if (explorer != null)
            {
                mailItem = GlobalFunctions.GetFirstItemFromConversationThreadFromExplorer(explorer) as Outlook.MailItem;
            }
            else
            {
                mailItem = GlobalFunctions.GetFirstItemFromConversationThreadFromSelection(oObject as Outlook.Selection) as Outlook.MailItem;
            }

            return new OutlookItem(mailItem);
        }

        protected void CreateSearchFolder()
        {
            //Make use of the tag and dasl session method
            //http://msdn.microsoft.com/en-us/library/microsoft.office.interop.outlook._search_methods(v=office.12).aspx
            Outlook.Store store = GetCurrentStore() as Outlook.Store;
            // Builds a saved search folder for the current store listing items that carry the
            // filing error class, and records its entry ID per store so NavigateToSearchFolder can
            // find it. Stores without a display name are skipped.
            if (store != null && !String.IsNullOrEmpty(store.DisplayName))
            {
                // Phrase-matches the same error class string that DoClearErrorIcons and
                // IsCurrentSelectionEligibleForReprocessing test for.
                string sFilter = "((\"http://schemas.microsoft.com/mapi/proptag/0x001A001E\" CI_PHRASEMATCH 'IPM.Note.WorkSite.Ems.Error'))";

                // The scope is the store's display name after a backslash in single quotes, e.g.
                // store "Mailbox" gives '\Mailbox'; the search includes subfolders and is saved
                // under a localized folder name.
                Outlook.MAPIFolder mapiFolder = _explorer?.Application?.AdvancedSearch("'\\" + store.DisplayName + "'",
                                                                    sFilter, true, "SearchFolder")?.Save(daldaTia.Common.Properties.LocalizableResources.OL_EMAIL_FILING_FAILURES_FOLDER);

                if (mapiFolder != null)
                {
                    // The saved ID is keyed by the store ID, so each store keeps its own failures
                    // folder.
                    StoreRegistryOptions.SetEMailFilingFailuresID(store.StoreID, mapiFolder.EntryID);
                }
                else
                {
                    Log.Error("CreateSearchFolder failed to return Folder object");
                }
            }
        }

        /// <summary>
        /// Switches the explorer to the saved failures folder. Returns false when no ID is saved
        /// for the current store, or when no search folder in that store has that entry ID any
        /// longer.
        /// </summary>
        protected bool NavigateToSearchFolder()
        {
            bool bRet = false;
            Outlook.Store store = GetCurrentStore() as Outlook.Store;
            if (store != null)
            {
                string sEntryID = StoreRegistryOptions.GetEMailFilingFailuresID(store.StoreID);
                if (string.IsNullOrEmpty(sEntryID))
                    return bRet;

                // Only the store's search folders are scanned, and the first with a matching entry
                // ID is opened.
                Outlook.Folders searchFolders = store.GetSearchFolders();
                foreach (Outlook.Folder folder in searchFolders)
                {
                    if (folder.EntryID == sEntryID)
                    {
                        _explorer.CurrentFolder = folder;
                        bRet = true;
                        break;
                    }
                }
            }
            return bRet;
        }

        protected object GetCurrentStore()
        {
            Outlook.Folder folder = _explorer?.CurrentFolder as Outlook.Folder;
            return folder?.Store;
        }

        /// <summary>
        /// Opens the failures folder of the explorer's current store, creating it first when it
        /// cannot be found. Any exception shows an error box and is logged.
        /// </summary>
        public static void ShowFilingErrors(Object OutlookExplorer)
        {
            try
            {
                ExplorerWrapper ew = GetCurrentExplorerWrapper(OutlookExplorer);

                if (ew != null)
                {
                    if (!ew.NavigateToSearchFolder())
                    {
                        ew.CreateSearchFolder();
                        ew.NavigateToSearchFolder();
                    }
                }
            }
            catch (Exception ex)
            { 
                iwMessageBox.Show(daldaTia.Common.Properties.LocalizableResources.OL_SHOW_FILING_FAILURES_ERROR, daldaTia.Common.Properties.LocalizableResources.MSGBOX_CAPTION_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error); 
                WProdCloudLog.PublishException(ExceptionType.EXCPT_PRODUCT_ID, ex, ex.Message);
            }
        }

        /// <summary>
        /// Uses the wrapper registered for the given explorer; any argument that is not an
        /// Explorer, including null, gets the current wrapper instead.
        /// </summary>
        protected static ExplorerWrapper GetCurrentExplorerWrapper(Object OutlookExplorer)
        {
            if (!(OutlookExplorer is Outlook.Explorer outlookExplorer))
            {
                return ActiveExplorers.CurrentExplorerWrapper;
            }
            return ActiveExplorers.GetExplorerWrapper(outlookExplorer);
        }
    }
}
