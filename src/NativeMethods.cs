/*
 * Answers window-show and connectivity queries with Windows Forms and .NET calls rather than
 * native ones. ShowWindow finds the control behind a handle and changes its state,
 * SetForegroundWindow passes straight to UnManagedMethods, and InternetGetConnectedState reports
 * network availability along with flag values.
 */
using System;
using System.Drawing;
using System.Net.NetworkInformation;
using System.Windows.Forms;

namespace teldeRa
{
    /// <summary>
    /// More window queries and the network state, answered from Windows Forms and .NET like
    /// UnManagedMethods.
    /// </summary>
    public static class NativeMethods
    {
        private const int SW_HIDE = 0;
        private const int SW_SHOWMINIMIZED = 2;
        private const int SW_SHOWMAXIMIZED = 3;
        private const int SW_RESTORE = 9;

        private const int INTERNET_CONNECTION_LAN = 0x02;
        private const int INTERNET_CONNECTION_OFFLINE = 0x20;

        /// <summary>
        /// Converts implicitly to System.Drawing.Point by copying X and Y, so it can be passed
        /// wherever a Point is expected.
        /// </summary>
        public struct POINT
        {
            public int X;
            public int Y;

            public static implicit operator Point(POINT pt)
            {
                return new Point(pt.X, pt.Y);
            }
        }

        /// <summary>
        /// Hides, minimizes, maximizes, restores or shows the window; false when the handle names
        /// no window.
        /// </summary>
        public static bool ShowWindow(IntPtr hWnd, int nCmdShow)
        {
            // A zero handle is rejected before the lookup, and a handle with no matching control
            // also ends in false.
            Control control = hWnd == IntPtr.Zero ? null : Control.FromHandle(hWnd);
            if (control == null)
                return false;
            // The result is the visibility before the change, so a hidden window that is then
            // shown still returns false.
            bool bWasVisible = control.Visible;
            Form form = control as Form;
            switch (nCmdShow)
            {
                case SW_HIDE:
                    control.Hide();
                    break;
                case SW_SHOWMINIMIZED:
                    // WindowState exists only on forms and is set before Show; a plain control is
                    // only shown.
                    if (form != null) form.WindowState = FormWindowState.Minimized;
                    control.Show();
                    break;
                case SW_SHOWMAXIMIZED:
                    if (form != null) form.WindowState = FormWindowState.Maximized;
                    control.Show();
                    break;
                case SW_RESTORE:
                    if (form != null) form.WindowState = FormWindowState.Normal;
                    control.Show();
                    break;
                default:
                    control.Show();
                    break;
            }
            return bWasVisible;
        }

        public static bool SetForegroundWindow(IntPtr hWnd)
        {
            return UnManagedMethods.SetForegroundWindow(hWnd);
        }

        /// <summary>
        /// True when a network connection is up.
        /// </summary>
        public static bool InternetGetConnectedState(out int flags, int reserved)
        {
            bool bConnected = NetworkInterface.GetIsNetworkAvailable();
            // The reserved argument is ignored, and flags is never anything other than
            // INTERNET_CONNECTION_LAN or INTERNET_CONNECTION_OFFLINE.
            flags = bConnected ? INTERNET_CONNECTION_LAN : INTERNET_CONNECTION_OFFLINE;
            return bConnected;
        }
    }
}
