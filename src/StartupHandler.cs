/*
 * Starts the Outlook add-in. DoStartupWork initializes the add-in's subsystems in a fixed order
 * and begins an asynchronous login when the settings call for one. It migrates the suggestion
 * database before initializing it and then arms a Windows Forms timer. When the timer fires and
 * the explorer has been activated, the handler shows the work pane and tracker pane according to
 * the startup settings and what was open at the last exit; when the work pane is preloaded, the
 * preloader's completion event shows it instead. The namespace captured at startup and the timer
 * are shared static state, and the timer is disposed from the BeforeUnload hook.
 */
using System;
using System.Windows.Forms;

using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Core;

using daldaTia.Utilities;
using daldaTia.Work;
using pelveVioEMMCommon;
using Com.daldaTia.WorkOfficeAddIn;

namespace teldeRa
{
    public static class StartupHandler
    {
        static Timer m_oStartTimer = new Timer();

        static Microsoft.Office.Interop.Outlook.NameSpace s_oNamespace;

        static Microsoft.Office.Interop.Outlook.Explorer m_oExplorer;

        /// <summary>
        /// True when login on startup is configured or the work pane will be shown. The == true
        /// comparison makes a null explorer wrapper count as "not open".
        /// </summary>
        private static bool NeedToLoginOnStartup()
        {
            return (ConfigFileReader.LoginOnStartup == 1) ||
                   (ConfigFileReader.ShowWorkPaneOnStartup == ConfigFileReader.SHOW_WORKPANE_WHEN.ALWAYS) ||
                   ((ConfigFileReader.ShowWorkPaneOnStartup == ConfigFileReader.SHOW_WORKPANE_WHEN.SAME_AS_ON_EXIT) && ((ActiveExplorers.CurrentExplorerWrapper?.WasWorkPaneOpenOnLastExit()) == true));

        }
        /// <summary>
        /// Only traces when the argument is not an Outlook Application. All steps share one try
        /// block, so an exception skips every later step and is only published to the cloud log.
        /// </summary>
        public static void DoStartupWork(object OutlookApplication)
        {
            Log.TraceEnter();

            try
            {
                Microsoft.Office.Interop.Outlook.Application app = OutlookApplication as Microsoft.Office.Interop.Outlook.Application;

                if (app != null)
                {
                    InitializeResourceDlls();

                    ActiveWindow.Initialize(app);

                    ShutdownHandler.Initialize(OutlookObjectWrappers.ApplicationWrapper.CreateInstance(app));

                    InspectorManager.Initialize(app.Inspectors);

                    SendAndFileHandler.Initialize(app);

                    MAPISession.Initialize(app);

                    // StartTimer_Tick reads s_oNamespace later, so MAPISession has to be
                    // initialized before this line.
                    s_oNamespace = MAPISession.GetNamespace() as Microsoft.Office.Interop.Outlook.NameSpace;

                    ConfigFileReader.Startup();

                    OutlookSettings.Initialize(app);

                    OutlookSettings.AddToDoNotDisableList();

                    PluginLoader.LoadPlugIns();

                    Globals.SuggestionDB = new iwovEFSWrapper();

                    ActiveExplorers.Initialize(app.Explorers);

                    OfflineFilingHandler.StartTimer();

                    StartupBrowserPreloaders();

                    // Login is attempted only when Outlook has an active explorer and
                    // NeedToLoginOnStartup allows it.
                    if ((app.ActiveExplorer() != null) && (NeedToLoginOnStartup()))
                    {
                        Log.Debug("Startup before login");

                        ConnectionMgr.LoginAsync();

                        Log.Debug("Startup after login");
                    }

                    /* This has to happen before database is opened */
                    UpgradeHandler.MigrateSuggestionDatabase();

                    Globals.SuggestionDB.Initialize(MAPISession.DefaultStoreOwnerSmtpAddress,
                                                                   MAPISession.MXSession);
                    
                    NotifyWindow.CreateWindow();

                    RibbonExplorer.Instance.EnableControls();

                    daldaTia.Work.Tools.WPlugInHost.ThisHost.OnStartup(app);

                    BackgroundSuggestionThread.Start();

                    /* go ahead and show the workpane */
                    StartUpTimer();

                    KeyboardHooking.SetHook();

                    WcsNotify.OutlookStartup();
                    Helper.IsFolderSuffixOLD();
                    InspectorManager.InitializeExistingInspectors();
                    // The returned task is not awaited, so the start event is logged in the
                    // background while startup continues.
                    RecordOutlookStartEventAsync();

                    ShutdownHandler.BeforeUnload += new ShutdownHandler.UnloadEvent(OnShutdown);
                }
            }
            catch (System.Exception ex)
            {
                daldaTia.iwObjects.WProdCloudLog.PublishException(ExceptionType.Exception, ex, "StartupHandler.Initialize Exception");
            }
            Log.TraceExit();
        }

        /// <summary>
        /// Logs the shutdown time that an earlier session stored in the registry, then clears it so
        /// each stored time is reported once, and finally logs this start. An empty value skips the
        /// shutdown entry.
        /// </summary>
        public static System.Threading.Tasks.Task RecordOutlookStartEventAsync()
        {
            return System.Threading.Tasks.Task.Run(()=> {
                string lastTimestamp = RegistryHandler.GetStringValue(GlobalFunctions.CU_EMM, Constants.LAST_SHUTDOWN_TIME, "");
                if (!string.IsNullOrEmpty(lastTimestamp))
                {
                    daldaTia.iwObjects.WProdCloudLog.Info("Outlook EMM addin shutdown - " + lastTimestamp);

                    RegistryHandler.SetStringValue(GlobalFunctions.CU_EMM, Constants.LAST_SHUTDOWN_TIME, "");
                }
                daldaTia.iwObjects.WProdCloudLog.Info("Outlook EMM addin started");

                return;
            });
        }

        /// <summary>
        /// With PreloadWorkPane on, both panes are preloaded and the work pane's completion event
        /// is subscribed, because that handler then decides whether to show the work pane.
        /// Otherwise only the tracker pane is preloaded.
        /// </summary>
        private static void StartupBrowserPreloaders()
        {
            if (ConfigFileReader.PreloadWorkPane)
            {
                iwForms.WBrowserPreloaders.CreateInstance(daldaTia.IWInterfaces.EBrowserPreloaderTypes.PreloadWorkPaneAndTrackerPane);

                var browserPreloader = iwForms.WBrowserPreloaders.Instance?.GetPreloader(daldaTia.IWInterfaces.EBrowserPreloaderTypes.PreloadingWorkPane);

                if (browserPreloader != null)
                {
                    Log.Debug("add listener to WorkPane browser PreloadingComplete event");

                    browserPreloader.PreloadingComplete += BrowserPreloader_PreloadingComplete;
                }
            }
            else
            {
                iwForms.WBrowserPreloaders.CreateInstance(daldaTia.IWInterfaces.EBrowserPreloaderTypes.PreloadTrackerPaneOnly);
            }
        }

        /// <summary>
        /// Unsubscribes itself so the work pane is shown at most once per startup. It posts
        /// ShowWorkPaneOnStartup when the setting is Always, or Same as on exit with the pane open
        /// last time. If there is no NotifyWindow instance, nothing is posted.
        /// </summary>
        private static void BrowserPreloader_PreloadingComplete(object sender, string e)
        {
            var browserPreloader = sender as daldaTia.IWInterfaces.IWBrowserPreloader;

            if (browserPreloader != null)
            {
                Log.Debug("remove listener to WorkPane browser PreloadingComplete event");

                browserPreloader.PreloadingComplete -= BrowserPreloader_PreloadingComplete;

                var wasWorkPaneOpenOnLastExit = ActiveExplorers.CurrentExplorerWrapper?.WasWorkPaneOpenOnLastExit() ?? false;
                if ((ConfigFileReader.SHOW_WORKPANE_WHEN.ALWAYS == ConfigFileReader.ShowWorkPaneOnStartup) ||
                    ((ConfigFileReader.ShowWorkPaneOnStartup == ConfigFileReader.SHOW_WORKPANE_WHEN.SAME_AS_ON_EXIT) &&
                        wasWorkPaneOpenOnLastExit))
                {
                    Log.Debug("send notification to main thread to show work pane");

                    NotifyWindow.Instance?.PostUserMessage(NotifyWindow.UserMessages.ShowWorkPaneOnStartup);
                }
            }
        }

        /// <summary>
        /// Cultures are switched only when a custom UI culture is configured; otherwise every
        /// resource library keeps its default culture.
        /// </summary>
        static void InitializeResourceDlls()
        {
            if (Locale.CustomUICulture != null)
            {
                daldaTia.Common.Properties.LocalizableResources.Culture = Locale.CustomUICulture;
                Properties.Resources.Culture = Locale.CustomUICulture;
                pelveVioEMMCommon.ResourceInitializer.InitializeLocale();
                pelveVioFiling.ResourceInitializer.InitializeLocale();
                daldaTia.iwCommands.ResourceInitializer.InitializeLocale();
                daldaTia.Work.FileUpload.ResourceInitializer.InitializeLocale();
                Com.daldaTia.WorkOfficeAddIn.ResourceInitializer.InitializeLocale();
            }
        }

        /// <summary>
        /// ShowWorkPaneDelay is in seconds, so a delay of 5 gives an Interval of 5000 ms. A delay
        /// of 0 or less makes the Interval setter throw; the empty catch swallows this and the
        /// timer never starts. Each call adds one more Tick subscription.
        /// </summary>
        public static void StartUpTimer()
        {
            try
            {
                m_oStartTimer.Interval = ConfigFileReader.ShowWorkPaneDelay * 1000;
                m_oStartTimer.Tick += new EventHandler(StartTimer_Tick);
                m_oStartTimer.Start();
            }
            catch (System.Exception)
            {
            }
        }

        static void StartTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Disabling the timer first stops it from firing again while this handler runs. It
                // stays disabled if anything below throws.
                m_oStartTimer.Enabled = false;
                // Folder tree painting and folder subscriptions are set up only once, with the
                // namespace captured in DoStartupWork.
                if (!OutlookTreePaint.IsInitialized)
                {
                    OutlookTreePaint.Initialize(s_oNamespace);
                    OutlookFolderSubscriptions.SubscribeAllAsync(s_oNamespace);
                }

                bool isReachable        = ConnectionMgr.CurrentServer?.IsReachable ?? false;
                bool isUserLoggedIn     = (ConnectionMgr.CurrentServer?.IsConnected == daldaTia.IWInterfaces.IWEnumConnectionMode.WC_Connected);
                bool wasTrackerOpenLast = ActiveExplorers.CurrentExplorerWrapper?.WasWorkTrackerOpenOnLastExit() ?? false;

                // Always false when PreloadWorkPane is on, because the preloader's completion
                // handler shows the work pane in that case.
                bool wasWorkPaneOpenOnLastExit = (!ConfigFileReader.PreloadWorkPane) &&
                        ((ConfigFileReader.SHOW_WORKPANE_WHEN.ALWAYS == ConfigFileReader.ShowWorkPaneOnStartup) ||       /* Always Show Work Pane on Startup is selected, or */
                        ((ConfigFileReader.ShowWorkPaneOnStartup == ConfigFileReader.SHOW_WORKPANE_WHEN.SAME_AS_ON_EXIT) &&  (ActiveExplorers.CurrentExplorerWrapper?.WasWorkPaneOpenOnLastExit() == true)));

                bool wasTrackerPaneOpenOnLastExit = (ConfigFileReader.SHOW_WORKPANE_WHEN.ALWAYS == ConfigFileReader.ShowTrackerPaneOnStartup) || 
                                                    (ConfigFileReader.ShowTrackerPaneOnStartup == ConfigFileReader.SHOW_WORKPANE_WHEN.SAME_AS_ON_EXIT && wasTrackerOpenLast);

                // The tracker pane is initialized whenever the settings ask for it, even if it
                // will not be shown. The flag passed to ShowTrackerPane is true only when the pane
                // should be shown, the server is reachable and the user is connected.
                bool initializeTrackerPaneOnStart = ConfigFileReader.InitializeTrackerPaneOnStartup || wasTrackerPaneOpenOnLastExit;
                if (ExplorerWrapper.s_bActivateFlag && (RibbonExplorer.Instance != null))
                {
                    if (wasWorkPaneOpenOnLastExit)
                    {
                        RibbonExplorer.Instance.ShowWorkPane(null);
                    }
                    if (initializeTrackerPaneOnStart)
                    {
                        /* Always Show Work Tracker Pane on Startup is selected, or
                         * Same As On Previous Exit and the tracker was open on previous exit
                         * and also the user is logged in and the locker server is available
                         */
                        RibbonExplorer.Instance.ShowTrackerPane(null, wasTrackerPaneOpenOnLastExit & isReachable & isUserLoggedIn);
                    }
                    // The panes have been handled, so the handler detaches and the timer stays
                    // disabled for good.
                    m_oStartTimer.Tick -= StartTimer_Tick;
                }
                else
                {
                    // The explorer is not yet active or the ribbon is missing, so the timer
                    // restarts and the check repeats after the same delay.
                    m_oStartTimer.Enabled = true;
                }
            }
            catch (System.Exception ex)
            {
                daldaTia.iwObjects.WProdCloudLog.PublishException(ExceptionType.Exception, ex, "StartTimer_Tick");
            }
        }

        /// <summary>
        /// Disposing the timer also stops it, and any exception is ignored so shutdown carries on.
        /// </summary>
        static void OnShutdown()
        {
            try
            {
                m_oStartTimer?.Dispose();
            }
            catch
            {
            }
        }
    }
}
