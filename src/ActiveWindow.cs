using System;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace teldeRa
{
    /// <summary>
    /// Answers which Outlook window (explorer or inspector) is active, and its handle. Before
    /// Initialize every answer is null or IntPtr.Zero.
    /// </summary>
    public static class ActiveWindow
    {
        private static Outlook.Application s_application;

        public static void Initialize(Outlook.Application app)
        {
            s_application = app;
        }

        public static object GetActiveWindow()
        {
            try
            {
                return s_application?.ActiveWindow();
            }
            catch
            {
                return null;
            }
        }

        public static object GetActiveInspector()
        {
            try
            {
                return s_application?.ActiveInspector();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The handle of the active Outlook window, taken through IOleWindow. When the window does
        /// not expose one, the foreground window is returned.
        /// </summary>
        public static IntPtr GetActiveWindowHandle()
        {
            IntPtr hWnd = IntPtr.Zero;
            try
            {
                IOleWindow oleWindow = GetActiveWindow() as IOleWindow;
                if (oleWindow != null)
                {
                    oleWindow.GetWindow(out hWnd);
                }
            }
            catch
            {
                hWnd = IntPtr.Zero;
            }
            if (hWnd == IntPtr.Zero)
            {
                hWnd = UnManagedMethods.GetForegroundWindow();
            }
            return hWnd;
        }
    }
}
