using System.Runtime.InteropServices;

namespace teldeRa
{
    /// <summary>
    /// A window rectangle in screen pixels, laid out as the Win32 RECT.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }
}
