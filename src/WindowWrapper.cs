using System;
using System.Windows.Forms;

namespace teldeRa
{
    /// <summary>
    /// Lets a window handle be passed where an owner window is expected.
    /// </summary>
    public class WindowWrapper : IWin32Window
    {
        public WindowWrapper(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; }
    }
}
