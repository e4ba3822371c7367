using System;
using System.Collections.Generic;
using System.IO;
using daldaTia.Utilities;
using Ram = daldaTia.AddinCommon;
using pelveVioEMMCommon;
using daldaTia.iwObjects;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using System.Collections;
using System.Windows.Forms;

using daldaTia.IWInterfaces;
using OL = Microsoft.Office.Interop.Outlook;
using ZV = pelveVioEMMRes;
using Ext = Com.daldaTia.iwAddinExtension;
using Commands = daldaTia.iwCommands;
using System.Threading;
using System.Runtime.InteropServices;

namespace teldeRa
{
    /// <summary>
    ///  Contains all the Outlook Folder Marked Folder Event Subscription
    /// </summary>
    public static class OutlookFolderSubscriptions
    {
        /// <summary>
        /// Auto-reset, so one Set releases exactly one WaitAny on it; the subscription thread is
        /// the only waiter shown.
        /// </summary>
        private static AutoResetEvent m_waitMarkedFoldersStopEvent = new AutoResetEvent(false);
        private static MarkedFoldersCollection m_MarkedFoldersCollection = new MarkedFoldersCollection();

        /// <summary>
        /// The static constructor runs on first use of this class, so the explorer-closed hook
        /// exists before any subscription is made.
        /// </summary>
        static OutlookFolderSubscriptions()
        {

            // The last pane closed event (EMML)
            ActiveExplorers.OnLastExplorerClosed += new ActiveExplorers.LastExplorerClosedHandler(OnLastExplorerClosed);
        }

        /// <summary>
        /// This function subscribes to the ItemAdd event for all the marked folders and attaches 
        /// event handlers to the same.
        /// This function is run in a background thread at the time of Outlook Startup to ensure 
        /// that it doesn't take any time to process this particular step during the startup 
        /// (thus making sure that Outlook Startup is faster).
        /// </summary>
        /// <param name="OutlookNamespace">
        /// Outlook Namespace (initialized at the startup or at the time of sync server)
        /// </param>
        public static void SubscribeAllAsync(object OutlookNamespace)
        {
            // A non-namespace argument yields null here, and the method then does nothing and
            // starts no thread.
            OL.NameSpace oNameSpace = OutlookNamespace as OL.NameSpace;
            if (oNameSpace != null)
            {
                // Reading the connection mode goes through COM, so it runs on the calling thread
                // before any background work starts.
                OL.OlExchangeConnectionMode mode = oNameSpace.ExchangeConnectionMode;
                Log.Info("ExchangeConnectionMode is: " + mode.ToString());
                
                // Don't execute the code if exchange mode is not online.
                if (Preferences.CallGetFolderFromIdInDisconnectMode || //call the dropZone even in disconnect mode, regardless of the exchange mode.
                                                                            //This is based on this Admin know-how [S1171219]
                    mode == OL.OlExchangeConnectionMode.olCachedConnectedFull ||
                    mode == OL.OlExchangeConnectionMode.olOnline ||
                    mode == OL.OlExchangeConnectionMode.olCachedConnectedDrizzle)
                {
                    // The preference short-circuits the mode test, so with it on, the thread
                    // starts even when offline or disconnected.
                    Log.Debug("StartMarkedFolders_SubscribeEvent - start thread to monitor marked folders", 0);

                    // execute this function inside a background thread
                    IWThread oThread = ThreadWrapper.Create(new ParameterizedThreadStart(SubscribeAllItems));
                    // Lowest priority keeps GetFolderFromID enumeration behind the UI threads
                    // while Outlook starts.
                    oThread.Priority = ThreadPriority.Lowest;
                    oThread.Start(new FilingRequestEventArgs(oNameSpace));
                }
            }
        }
        /// <summary>
        /// This function is called by the SubscribeAllAsync which in turn is called by the 
        /// thread creator method.
        /// This function runs in a background thread catching the parameters passed to the 
        /// thread during the thread object creation.
        /// </summary>
        /// <param name="oArgs">
        /// This is the EventArgs containing the outlook Namespace object.
        /// </param>
        static void SubscribeAllItems(object oArgs)
        {
            List<CLinkFolder> oLinkFolders = null;
            try
            {
                Log.TraceEnter(0);
                // get the Namespace out
                OL.NameSpace oNameSpace = (oArgs as FilingRequestEventArgs).Namespace;
                // Both the REST service and the namespace are required; a missing server means no
                // subscriptions are made at all.
                if ((ConnectionMgr.CurrentServer?.RestService == null || oNameSpace == null))
                {
                    Log.Error("MarkedFolders_SubscribeItemAdd - invalid argument");
                    return;
                }
                
                try
                {
                    // register to the event : ItemAdd for all marked folders
                    // Wait until the startup has completed

                    // AutoResetEvent m_waitMarkedFoldersStopEvent is initialized to 'false'.
                    // This event is set when the user closes all the active explorers (EMML)
                    WaitHandle[] waitHandles = new WaitHandle[] { m_waitMarkedFoldersStopEvent };
                    // Polls every 3 seconds until startup completes. If no explorer ever closes
                    // and startup never completes, this loop never ends.
                    while (true)
                    {
                        if (OutlookTreePaint.StartupCompleted)
                        {
                            break;
                        }
                        // Wait up to 3000 ms for the marked folders thread stop event, 
                        // then check the startup state again.
                       
                        if (WaitHandle.WaitAny(waitHandles, 3000) == 0)
                        {
                            Log.Debug("MarkedFolders_SubscribeItemAdd - Thread Stop event set", 0);
                            return;
                        }
                    }

                    // Get the list of all the marked folders
                    Log.Debug("MarkedFolders_SubscribeItemAdd - get list of marked folders", 0);
                    // "*" is passed as the filter to fetch every linked folder row.
                    oLinkFolders = Globals.SuggestionDB.GetLinkFolders("*");
                }
                catch (ThreadAbortException)
                {
                    // On a thread abort, the list is cleared so no subscription happens, and the
                    // abort still rethrows after the catch.
                    oLinkFolders = null;
                }
                catch
                { }

                // subscribe all of them
                if (oLinkFolders != null)
                {
                    // Runs outside the inner try, so failures here go to the outer handler and are
                    // published.
                    AddToMarkedFolderLists(oNameSpace, oLinkFolders);
                    Log.Debug("MarkedFolders_SubscribeItemAdd - done advising marked folders", 0);
                }
            }
            catch (Exception oEx)
            {
                WProdCloudLog.PublishException(ExceptionType.Type_General, oEx, "MarkedFolders_SubscribeItemAdd");
            }
            Log.TraceExit(0);
        }

        /// <summary>
        /// Adds the marked folders to the 'Marked Folders' collection and subscribe to the 
        /// Store's Folder event (FolderXXXX).
        /// </summary>
        /// <param name="OutlookNamespace">
        /// Outlook Namspace object
        /// </param>
        /// <param name="oFolders">
        /// The list of linked folders obtained at Outlook Startup from the local database 
        /// [LIST obtained from the CLinkFolder SQLite Database]
        /// </param>
        static void AddToMarkedFolderLists(object OutlookNamespace, List<CLinkFolder> oFolders)
        {
            OL.NameSpace oNameSpace = OutlookNamespace as OL.NameSpace;
            // Exit if either not in Outlook environment or an invalid folders list is passed
            if (oNameSpace == null || oFolders == null || oFolders.Count == 0)
                return;

            // Exit if the regitry to monitor the marked folders is not in effect
            if (!ConfigFileReader.NotifyDirtyFolder)
            {
                Log.Info("AddToMarkedFolderLists: NotifyDirtyFolder is false, so do not monitor Marked Folders");
                return;
            }

            // This counts only folders actually subscribed; skipped, missing or failing entries do
            // not count toward the cap.
            int nIndex = 0;
            for (int i = 0; i < oFolders.Count; i++)
            {
                CLinkFolder oFolder = oFolders[i];
                // The ID is captured before the try so the warning below can name the folder that
                // failed.
                string sFolderEntryID = oFolder.m_strFolderEntryID;
                try
                {
                    /// Exception : This exception is caused by the addition of already registered folder to the container.
                    /// Optimum fix is not assured hence a Try/Catch block is used
                    if (!m_MarkedFoldersCollection.Contains(oFolder.m_strFolderEntryID))
                    {
                        ///
                        /// This is the part of the code that causes delay to the Outlook native wait-spinner
                        /// The GetFolderFromID causes waiting of the outlook.
                        /// All outlook behavior including processing of the windows messages is halted while this 
                        /// function executes.
                        /// Hence delay results in the processing of outlook options which are to be run after 
                        /// MAPI initialization
                        /// Note the the timer is also based on the Windows Message and the number of timer ticks 
                        /// count-down is delayed to the addition of the marked event handlers and UID initialization.
                        /// 
                        OL.MAPIFolder oMAPIFolder = 
                            (OL.MAPIFolder)((OL._NameSpace)oNameSpace).GetFolderFromID(sFolderEntryID, Type.Missing);
                        // Resolving the folder also costs time: it blocks Outlook's message loop,
                        // as described above.
                        if (oMAPIFolder != null)
                        {
                            
                            // Subscribe to the events of a Folder in the Outlook store so that notification can be sent to the Server as soon
                            // as the ADD request is processed, to facilitate, the Dropzone behavior
                            // This event is added for a particular linked folder.
                            Log.Debug("Subscribe to ItemAdd event: " + oMAPIFolder.Name, 0);
                            // this class subscribe to the ItemAdd event.
                            MarkedFolders oFolders2Watch = new MarkedFolders(oMAPIFolder, oFolder);

                            // add this class object to hash table
                            m_MarkedFoldersCollection.Add(oFolders2Watch);

                            // The cap is tested with ==, so a limit of 0 or below never stops the
                            // loop and every folder gets subscribed.
                            nIndex++;
                            // Number of dirty folders is based on the Registry settings done using Admin Tool.
                            if (nIndex == ConfigFileReader.DirtyFoldersCountForNotification)
                            {
                                Log.Info("AddToMarkedFolderLists: reached the DirtyFoldersCountForNotification to monitor Marked Folders");
                                // Stops once the configured number of folders is being watched,
                                // e.g. a limit of 50 leaves later links unwatched.
                                break;
                            }
                        }
                    }
                }
                catch (Exception oEx)
                {
                    Log.Warn("Enum through marked folders: folder entryID: " + sFolderEntryID +
                        ",\nException2: " + oEx.ToString());
                }
            }
        }

        /// <summary>
        /// Attaches the event handlers for the ItemAdd 
        /// </summary>
        /// <param name="oMapiFolder"></param>
        /// <param name="objFilingFolder"></param>
        public static void Subscribe(object oMapiFolder, IWFilingFolder objFilingFolder)
        {
            Log.TraceEnter(0);
            try
            {
                // The cap is checked against the collection size, so it also counts folders added
                // at startup. Once the collection is full, new links are not watched.
                if (m_MarkedFoldersCollection.Count < ConfigFileReader.DirtyFoldersCountForNotification)
                {
                    OL.MAPIFolder oFolder = oMapiFolder as OL.MAPIFolder;
                    if (oFolder != null)
                    {
                        // A folder is only watched when server-side filing or mapped folders are
                        // enabled.
                        if (ServerSettings.IsServerSideFilingEnabled() || ConfigFileReader.EnableMappedFolder)
                        {
                            if (objFilingFolder != null && !m_MarkedFoldersCollection.Contains(objFilingFolder.folder_entryid))
                            {
                                MarkedFolders oFolders2Watch = new MarkedFolders(oFolder, objFilingFolder);
                                // add this class object to hash table
                                m_MarkedFoldersCollection.Add(oFolders2Watch);

                                // we also want to get dirty folder notification. 
                                if (ConfigFileReader.EnableMappedFolder)
                                    oFolders2Watch._items_ItemAdd(null);
                                
                                Log.Debug("Subscribe - added to marked folders list", 0);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                WProdCloudLog.PublishException(ExceptionType.Type_General, e, "MarkedFolders_SubscribeItemAdd");
            }
            Log.TraceExit(0);
        }

        /// <summary>
        /// Watches a folder again after its link changed.
        /// </summary>
        public static void UpdateMarkedFolder(object oMapiFolder, IWFilingFolder objFilingFolder)
        {
            UnSubscribe(oMapiFolder, objFilingFolder);
            Subscribe(oMapiFolder, objFilingFolder);
        }

        /// <summary>
        /// This function is called when a folder is deleted or when a folder is 
        /// unlinked (in the AdminTool).
        /// </summary>
        /// <param name="oMapiFolder"></param>
        /// <param name="objFilingFolder"></param>
        public static void UnSubscribe(object oMapiFolder, IWFilingFolder objFilingFolder)
        {
            try
            {

                // try to find in the folders collection and remove it
                OL.MAPIFolder oFolder = oMapiFolder as OL.MAPIFolder;
                if (oFolder != null)
                {
                    // TraceEnter runs only for a valid folder, but TraceExit always runs, so enter
                    // and exit traces can be unbalanced.
                    Log.TraceEnter(0);
                    Log.Debug("UnSubscribe - find marked folders", 0);
                    if (objFilingFolder != null)
                    {
                        // The entry is found by the filing folder's entry ID; the MAPI folder
                        // argument only gates whether removal happens.
                        m_MarkedFoldersCollection.Remove(objFilingFolder.folder_entryid);
                        Log.Debug("UnSubscribe - removed from marked folders list", 0);
                    }
                }
            }
            catch (Exception e)
            {
                WProdCloudLog.PublishException(ExceptionType.Type_General, e, "MarkedFolders_SubscribeItemAdd");
            }
            Log.TraceExit(0);
        }
        
        /// <summary>
        /// Since not more active explorers are left, all the 'Event handlers' are 
        /// removed from the marked folders.
        /// NOTE: For each of the marked folders, first the event handlers are removed
        /// and then the handlers are removed from garbage collector's reference is 
        /// removed.
        /// </summary>
        static void ClearAllSubscriptions()
        {
            try
            {
                Log.TraceEnter(0);
                // Failures during clearing are swallowed because this runs while Outlook is
                // closing its last explorer.
                m_MarkedFoldersCollection?.Clear();
            }
            catch
            { }
            Log.TraceExit(0);
        }
        /// <summary>
        /// LastExplorerClosedHandler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        static void OnLastExplorerClosed(object sender, EventArgs args)
        {
            // The count is checked again in case an explorer opened between the event being raised
            // and this handler running.
            if (ActiveExplorers.Count == 0)
            {
                // stop the marked folders thread event
                Log.Info("Set m_waitMarkedFoldersStopEvent");
                // The stop event is set before clearing, so a thread still waiting for startup
                // exits instead of re-adding folders.
                m_waitMarkedFoldersStopEvent.Set();
                ClearAllSubscriptions();
            }
        }

        public static void SendDirtyFolderNotification(object OutlookFolder)
        {
            try
            {
                OL.Folder folder = OutlookFolder as OL.Folder;
                if (folder != null && ConfigFileReader.EnableMappedFolder)
                {
                    // A watched folder is used first; otherwise a temporary wrapper is built from
                    // the link table, so unwatched linked folders still notify.
                    MarkedFolders mFolder = m_MarkedFoldersCollection.Item(folder.EntryID);
                    // if TW link is present use it directly to notify the server.
                    if (mFolder != null)
                    {
                        mFolder.NotifyMarkedFolderIsDirtyFilingRequest();
                    }
                    else // send the notification by using the link from Cl_link table
                    {
                        MarkedFolders CLFolder = GetMarkedFolder(folder);
                        if (CLFolder != null)
                        {
                            CLFolder.NotifyMarkedFolderIsDirtyFilingRequest();
                            CLFolder.CleanUp();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                WProdCloudLog.PublishException(ExceptionType.Type_General, e, e.Message);
            }
        }

        private static MarkedFolders GetMarkedFolder(object OutlookFolder)
        {
            MarkedFolders oFolders2Watch = null;
            OL.Folder outlookFolder = OutlookFolder as OL.Folder;
            if (outlookFolder != null)
            {
                // Only the first link row is used when a folder has several; no ordering is
                // applied.
                List<CLinkFolder> linkFolders = Globals.SuggestionDB.GetLinkedFolder(outlookFolder.EntryID);
                if (linkFolders.Count > 0)
                {
                    // we get it directly without any sorting
                    CLinkFolder oFolder = linkFolders[0];
                    oFolders2Watch = new MarkedFolders(outlookFolder, oFolder);
                }
            }
            return oFolders2Watch;
        }

        /// <summary>
        /// Wraps the namespace so it can pass through the single object parameter of
        /// ParameterizedThreadStart.
        /// </summary>
        internal sealed class FilingRequestEventArgs : EventArgs
        {
            internal OL.NameSpace Namespace;
            public FilingRequestEventArgs(OL.NameSpace nms)
            {
                Namespace = nms;
            }
        }
    }

    /// <summary>
    /// Starts the processing of the queued offline filing requests, periodically
    /// and shortly after the server connection is restored.
    /// </summary>
    public static class OfflineFilingHandler
    {
        // static 
        private static bool m_bFirstTime = true;
        private static IWThread s_bgOfflineThread = null;
        private static TimerPlus m_oEMailFilingTimer = new TimerPlus();

        /// <summary>
        /// Subscribes to both reachability and connection events, because either can be the last
        /// one to flip when the server returns.
        /// </summary>
        static OfflineFilingHandler()
        {
            // Add handler for server connectivity event
            ConnectionMgr.OnServerReachableChanged += OnConnectivityStateChanged;
            ConnectionMgr.OnServerConnected += OnConnectivityStateChanged;

            // Handle DLL unload
            ShutdownHandler.BeforeUnload += new ShutdownHandler.UnloadEvent(OnShutdown);
        }
        
        /// <summary>
        /// A last request ID of 0 with no force does nothing. Without force, requests only start
        /// the first time the server is reachable.
        /// </summary>
        public static void StartOfflineRequests(int nLastRequestID, bool bForce = false, bool bSentItem = false)
        {
            Log.TraceEnter(0);
            COfflineFiling oOfflineFiling = null;
            try
            {
                // thread also support only one time action, so we need to always recreate the thread...
                // but lets keep it this way so we know the behavior of the code on this way :D
                if (s_bgOfflineThread == null ||   // create if not present
                    (    // create if thread present and
                        !s_bgOfflineThread.IsAlive &&   //thread dead immediately after start does not 
                        s_bgOfflineThread.ThreadState != System.Threading.ThreadState.Unstarted)) //support ThreadState_stopped
                {
                    if (bForce || nLastRequestID > 0)
                    {
                        if (ConnectionMgr.IsCurrentServerReachable() && (m_bFirstTime || bForce))
                        {
                            Log.Info("StartOfflineRequests: Start processing previous Requests");

                            // Cleared only once a run is actually queued, so an unreachable server
                            // leaves the first-time path open.
                            m_bFirstTime = false;
                            oOfflineFiling = new COfflineFiling { m_nLastRequestID = nLastRequestID, SentItem = bSentItem };
                            // The thread is queued in the serializer, not started here, so it runs
                            // after other filing threads.
                            s_bgOfflineThread = ThreadWrapper.Create(new ThreadStart(oOfflineFiling.DoWork));
                            s_bgOfflineThread.ObjectToCache = oOfflineFiling;
                            FilingThreadSerializer.Add(s_bgOfflineThread);

                        }
                        else
                        {
                            Log.Info("StartOfflineRequests: try next time");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                WProdCloudLog.PublishException(ExceptionType.Type_General, e, "StartOfflineRequests");
            }
            Log.TraceExit(0);
        }

        public static void StartTimer()
        {
            // The configuration is in seconds and the timer takes milliseconds, e.g. 300 becomes
            // 300000.
            m_oEMailFilingTimer.Interval = ConfigFileReader.OfflineFilingInterval * 1000;
            // Each call adds another handler, so calling StartTimer twice makes every tick run the
            // filing logic twice.
            m_oEMailFilingTimer.Elapsed += new TimerPlus.ElapsedEventHandler(EMailFilingTimer_Tick);
            m_oEMailFilingTimer.Start();
        }

        /// Timer Code
        /// 
        /// <summary>
        /// Called by our timer periodically check for any received Email
        /// </summary>
        static void EMailFilingTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // While the session is locked, the tick is skipped and the timer stays enabled at
                // its current interval.
                if (SessionInfo.GetSessionLockState((uint)SessionInfo.WTS_CURRENT_SESSION) == SessionInfo.LockState.Locked)
                {
                    Log.Info("Offline Filing - System is locked: ");
                }
                else
                {
                    // The timer is off during the work so a long run cannot overlap the next tick.
                    m_oEMailFilingTimer.Enabled = false;
                    if (!pelveVioFiling.BackgroundFilingThread.m_bIsThreadRunning)
                    {
                        StartOfflineRequests(0, true);
                        m_oEMailFilingTimer.Interval = ConfigFileReader.OfflineFilingInterval * 1000;
                    }
                    else
                    {
                        // A background filing run is already active, so the next try is in 2
                        // minutes, not the full interval.
                        m_oEMailFilingTimer.Interval = 120000;
                    }

                    m_oEMailFilingTimer.Enabled = true;
                }
            }
            catch (Exception oEx)
            {
                WProdCloudLog.PublishException(ExceptionType.Type_General, oEx, "EMailFilingTimer_Tick");
            }

        }

        // Private to this class
        #region Pirate Details

        /// <summary>
        /// Called when Server connectivity changed
        /// </summary>
        /// <param name="source">
        /// Added to mimic c# convention for event handler
        /// Not used inside
        /// </param> 
        /// <param name="args">
        /// Added to mimic c# convention for event handler
        /// Not used inside
        /// </param> 
        static void OnConnectivityStateChanged(object source, EventArgs args)
        {
            // Locks the timer object so concurrent connectivity events do not both reschedule it.
            lock (m_oEMailFilingTimer)
            {
                // Acts only when the server is both reachable and connected and the timer is
                // running, so a stopped or locked-out timer is never started here.
                if (ConnectionMgr.IsCurrentServerReachable() && ConnectionMgr.IsCurrentServerConnected() && m_oEMailFilingTimer.Enabled)
                {
                    // The timer is only shortened, never lengthened, e.g. 250 s left with a 30 s
                    // delay becomes 30 s.
                    if (m_oEMailFilingTimer.RemainingTime.TotalMilliseconds > ConfigFileReader.OfflineFilingDelayAfterConnect * 1000)
                    {
                        m_oEMailFilingTimer.Enabled = false;
                        m_oEMailFilingTimer.Interval = ConfigFileReader.OfflineFilingDelayAfterConnect * 1000;
                        // After this early tick, the tick handler restores the normal interval.
                        m_oEMailFilingTimer.Start();
                    }
                }
            }
        }

        static void OnShutdown()
        {
            if (m_oEMailFilingTimer != null)
                m_oEMailFilingTimer.Dispose();
        }
        #endregion
    }


    /// <summary>
    /// Files the items of an Outlook folder into its linked work folder
    /// </summary>
    public class CClientSideFoldersCopy
    {
        /// <summary>
        /// This provides all base operations and mimic a GenericRequest class
        /// </summary>
        protected iwovEFSWrapper EFSObject { get; set; }
        private readonly CFolderInfo m_oFolderInfo;
        /// <summary>
        /// Not used by the code shown here.
        /// </summary>
        private System.Collections.ArrayList m_arrEMails { get; set; } = new System.Collections.ArrayList();

        public CClientSideFoldersCopy(CFolderInfo oFolderInfo)
        {
            m_oFolderInfo = oFolderInfo;
        }

        #region EFS DB Request Queue methods

        /// <summary>
        /// SubFolder only filing is accomplish in background
        /// </summary>
        /// <returns></returns>
        public bool Execute()
        {
            Log.TraceEnter(0);
            bool bINCPlaced = false;
            try
            {
                if (m_oFolderInfo != null)
                {
                    Microsoft.Office.Interop.Outlook.MAPIFolder oMAPIFolder =
                        GetOutlookFolder(m_oFolderInfo.m_sOutlookFolderEntryID) as Microsoft.Office.Interop.Outlook.MAPIFolder;
                    if (oMAPIFolder != null)
                    {
                        IiClientV2 oClient = ConnectionMgr.GetRestClientByObjectID(m_oFolderInfo.m_sWorkFolderID);
                        if (oClient != null)
                        {
                            WFolder oWFolder = GetWorkFolder(oClient, m_oFolderInfo.m_sWorkFolderID);
                            if (oWFolder != null)
                            {
                                FilingLocations arrs = new FilingLocations();
                                arrs.Add((IWFilingFolder)oWFolder);

                                // No task pane control is passed and server-side filing is false,
                                // so filing happens on the client.
                                CFilingRequest oMAPIFilingRequest = CreateFilingRequest(oMAPIFolder, null, false);
                                // The first flag is the inverse of copy, so a non-copy request is
                                // filed as a move.
                                oMAPIFilingRequest.SetFilingOptions(!m_oFolderInfo.m_bCopy,
                                    false,//In case of WP, we can't apply checkout option as parent class ask for CO-In for each document per folder. Workaround is to apply the check out option later, from the filing dialog.
                                    false, false, false, false, false);
                                oMAPIFilingRequest.m_bHideProgressDialog = true;
                                // Waits for the filing thread, so the result below reflects a
                                // finished run.
                                oMAPIFilingRequest.m_bWaitForThreadToComplete = true;
                                oMAPIFilingRequest.m_nFolderInfo_SID = m_oFolderInfo.m_nRequestID;
                                bINCPlaced = oMAPIFilingRequest.AddItemsToFilingRequest(oClient, arrs, "");
                                if (bINCPlaced)
                                    UpdateFolderInfo(m_oFolderInfo.m_nRequestID, 1);
                                Log.TraceExit(0);
                                return bINCPlaced;
                            }
                        }
                    }
                }
                // Reached when any lookup (folder, client or work folder) returned null; the
                // request ID status is left untouched.
                Log.Error("CClientSideFoldersCopy.Execute - failed to get Folder for " + m_oFolderInfo?.m_sWorkFolderID);
            }
            catch (Exception e)
            {
                WProdCloudLog.PublishException(ExceptionType.Type_General, e, "MAPIFolder:Execute");
            }

            Log.TraceExit(0);
            return bINCPlaced;
        }

        /// <summary>
        ///Create a new filing request unless it is filing server proceed
        /// </summary>
        /// <param name="oMapiFolder"></param>
        /// <param name="control"></param>
        /// <returns></returns>
        private CFilingRequest CreateFilingRequest(object oMapiFolder, EmmTaskPaneUserControl control, bool bServerSideFilingRegistry)
        {
            return new CFilingRequest(oMapiFolder as Microsoft.Office.Interop.Outlook.MAPIFolder, control, bServerSideFilingRegistry);
        }
        /// <summary>
        /// used to update it to different status
        /// </summary>
        /// <param name="nRequestID"></param>
        /// <param name="nTaskStatus"></param>
        /// <returns></returns>
        protected bool UpdateFolderInfo(int nRequestID, int nTaskStatus = 1)
        {
            bool bRetVal = false;
            try
            {
                // Lazily bound to the suggestion database on first use.
                if (EFSObject == null) EFSObject = Globals.SuggestionDB;
                if (EFSObject != null)
                {
                    System.Collections.Hashtable TransactTable = new System.Collections.Hashtable
                        {
                            {"FolderInfo_SID",      nRequestID},
                            {"TaskStatus",          nTaskStatus}
                        };
                    bRetVal = EFSObject.UpdateFolderInfo(TransactTable);
                }
            }
            catch (Exception e)
            {
                WProdCloudLog.PublishException(ExceptionType.Type_General, e, "UpdateFolderInfo2");
            }
            return bRetVal;
        }

        #endregion

        #region Outlook Related
        // Get the Outlook folder from the entry ID
        // Uses the MAPI API "GetFolderFromID"
        protected object GetOutlookFolder(string sFolderID)
        {
            Microsoft.Office.Interop.Outlook.MAPIFolder oFolder = null;
            try
            {
                Microsoft.Office.Interop.Outlook.Application oOutlookApp = OutlookApplication.Instance;
                Microsoft.Office.Interop.Outlook._NameSpace oOutlookNamespace =
                    (Microsoft.Office.Interop.Outlook._NameSpace)oOutlookApp?.GetNamespace("MAPI");
                // A missing or invalid entry ID throws from COM; it is caught and null is
                // returned.
                oFolder = oOutlookNamespace?.GetFolderFromID(sFolderID, Type.Missing);
            }
            catch (Exception e)
            {
                WProdCloudLog.PublishException(ExceptionType.Type_General, e, "MAPIFolder::GetOutlookFolder");
            }
            return oFolder;
        }
        #endregion

        #region Work Site Related
        protected WFolder GetWorkFolder(IiClientV2 oClient,
            string sMoniker)
        {
            WFolder oWFolder = null;
            try
            {
                string bstrXMLOut = "";
                // The connection for the moniker's server must succeed before the folder can be
                // fetched; on failure, null is returned.
                if (ConnectionMgr.SnapConnect(sMoniker, true) && oClient != null) 
                {
                    oClient.GetFolder(
                        new WObject(null, sMoniker), out IWFolder f, ref bstrXMLOut);
                    // Only a folder that passes validation is returned; anything else yields null.
                    if (GlobalFunctions.IsValidFolder(ref f, true))
                        oWFolder = (WFolder)f;
                }
            }
            catch (Exception e)
            {
                WProdCloudLog.PublishException(ExceptionType.Type_General, e, "MAPIFolder::GetWorkFolder");
            }
            return oWFolder;
        }
        #endregion
    }

    public class FilingFlderWrapper
    {
        private readonly OL.Folder m_folder;
        public FilingFlderWrapper(object folder)
        {
            // A non-Folder argument leaves the field null, and that null is passed on to the
            // lookup.
            m_folder = folder as OL.Folder;
        }

        public IWFilingFolder GetWorkLinkedFldr()
        {
            return GlobalFunctions.GetWorkLinkedFldr(m_folder);
        }
    }

}
