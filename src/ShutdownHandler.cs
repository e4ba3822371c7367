using System;
using System.Globalization;
using daldaTia.iwObjects;
using daldaTia.IWInterfaces;
using daldaTia.Utilities;
using pelveVioEMMCommon;

namespace teldeRa
{
    /// <summary>
    /// Handles Outlook Close event to perform set of instructions 
    /// once the Outlook is closed or logged off.
    //  Note: Outlook never closes (that is Application_Quit() is NEVER called!)
    //  if the user does not log off or Outlook is holding an email.
    /// </summary>
    public static class ShutdownHandler
    {


        public delegate void UnloadEvent();

        public static event UnloadEvent BeforeUnload;
        static OutlookObjectWrappers.ApplicationWrapper m_ApplicationWrapper;
        static bool bShutdownCalled = false;

        static ShutdownHandler()
        {
            // Logout is tied to the last explorer closing, because application quit may never
            // fire.
            ActiveExplorers.OnLastExplorerClosed += new ActiveExplorers.LastExplorerClosedHandler(LogoutOnShutDown);
        }

        private static void LogoutOnShutDown(object sender, EventArgs args)
        {
            // Logs out only when no explorer is left open.
            if (ActiveExplorers.Count == 0)
            {
                Log.Info("Call WLogoutCmd");
                daldaTia.iwCommands.WLogoutCmd logout = new daldaTia.iwCommands.WLogoutCmd();
                try
                {
                    // A failed logout is ignored so the exit notification below still runs.
                    logout.Execute();
                }
                catch
                { }

                WcsNotify.OutlookExit();
            }
        }


        public static void Initialize(OutlookObjectWrappers.ApplicationWrapper app)
        {
            m_ApplicationWrapper = app;
            // Initialize must be called before ApplicationShutdown; otherwise the first call
            // throws, is swallowed, and still sets the flag.
            m_ApplicationWrapper.ApplicationExit += new OutlookObjectWrappers.ApplicationWrapper.OnExit(ApplicationShutdown);
        }

        public static void ApplicationShutdown()
        {
            // Only the first call does any work; the flag is set even when a step throws.
            if (!bShutdownCalled)
            {
                try
                {
                    m_ApplicationWrapper.DetachEvents();

                    daldaTia.Work.Tools.WPlugInHost.ThisHost?.OnShutdown();

                    iwForms.WBrowserPreloaders.Instance?.DisablePreloading(EBrowserPreloaderTypes.eBoth); // Stops all use-cases of the preloader

                    BackgroundSuggestionThread.s_waitStopEvent?.Set();

                    InspectorManager.DetachEvents();

                    FileUtil.CleanupTempEmails();

                    // Subscribers run after temp emails are cleaned and before the keyboard hook
                    // and config are shut down.
                    BeforeUnload?.Invoke();

                    KeyboardHooking.ReleaseHook();

                    ConfigFileReader.Shutdown();

                    pelveVioEMMCommon.iwovEFSWrapper.Shutdown();

                    // Save shutdown date time to registry.
                    System.DateTime today = System.DateTime.Now;
                    // Invariant culture keeps the stored time in the same format under any user
                    // locale.
                    string sDateTime = today.ToString(CultureInfo.InvariantCulture);
                    RegistryHandler.SetStringValue(GlobalFunctions.CU_EMM, Constants.LAST_SHUTDOWN_TIME, sDateTime);
                }
                catch
                { }
            }
            bShutdownCalled = true;
        }
    }
}
