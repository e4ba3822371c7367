using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace teldeRa
{
    /// <summary>
    /// The window and keyboard queries the add-in makes, answered from Windows Forms: a handle
    /// names a Windows Forms window of this process; other handles are unknown and the queries
    /// about them fail.
    /// </summary>
    public static class UnManagedMethods
    {
        /// <summary>
        /// Negative (high bit set) while the key is down, as the Win32 GetKeyState.
        /// </summary>
        public static short GetKeyState(int nVirtKey)
        {
            Keys key = (Keys)nVirtKey;
            bool bDown;
            switch (key)
            {
                case Keys.ControlKey:
                    bDown = (Control.ModifierKeys & Keys.Control) != 0;
                    break;
                case Keys.ShiftKey:
                    bDown = (Control.ModifierKeys & Keys.Shift) != 0;
                    break;
                case Keys.Menu:
                    bDown = (Control.ModifierKeys & Keys.Alt) != 0;
                    break;
                case Keys.LButton:
                    bDown = (Control.MouseButtons & MouseButtons.Left) != 0;
                    break;
                case Keys.RButton:
                    bDown = (Control.MouseButtons & MouseButtons.Right) != 0;
                    break;
                default:
                    bDown = KeyboardHooking.IsKeyDown(key);
                    break;
            }
            return bDown ? short.MinValue : (short)0;
        }

        /// <summary>
        /// The window's bounds on the screen; false when the handle names no window.
        /// </summary>
        public static bool GetWindowRect(IntPtr hWnd, ref RECT rect)
        {
            Control control = hWnd == IntPtr.Zero ? null : Control.FromHandle(hWnd);
            if (control == null)
                return false;
            Rectangle bounds = control.Parent == null ? control.Bounds : control.RectangleToScreen(control.ClientRectangle);
            rect.Left = bounds.Left;
            rect.Top = bounds.Top;
            rect.Right = bounds.Right;
            rect.Bottom = bounds.Bottom;
            return true;
        }

        /// <summary>
        /// True on a thread that runs a Windows Forms message loop (the UI thread).
        /// </summary>
        public static bool IsGUIThread(bool bConvert)
        {
            return Application.MessageLoop;
        }

        public static bool SetForegroundWindow(IntPtr hWnd)
        {
            Form form = (hWnd == IntPtr.Zero ? null : Control.FromHandle(hWnd))?.FindForm();
            if (form == null)
                return false;
            if (form.WindowState == FormWindowState.Minimized)
                form.WindowState = FormWindowState.Normal;
            form.Activate();
            return true;
        }

        public static IntPtr GetForegroundWindow()
        {
            Form form = Form.ActiveForm;
            return form != null ? form.Handle : IntPtr.Zero;
        }

        /// <summary>
        /// The locale (LCID) of the current thread.
        /// </summary>
        public static int GetThreadLocale()
        {
            return CultureInfo.CurrentCulture.LCID;
        }
    }
}
