using System;

namespace teldeRa
{
    public static class UnManagedMethodsWrapper
    {
        /// <summary>
        /// The window's bounds; an empty rectangle when the handle names no window.
        /// </summary>
        public static RECT GetWindowRect(IntPtr hWnd)
        {
            RECT rect = new RECT();
            UnManagedMethods.GetWindowRect(hWnd, ref rect);
            return rect;
        }
    }
}
