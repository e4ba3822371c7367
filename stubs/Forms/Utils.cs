// Stand-in for the maker's forms library (iwForms): display helpers.
using System;
using System.Drawing;

namespace iwForms
{
    public static class Utils
    {
        public static double GetScaleFactor()
        {
            try
            {
                using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
                {
                    return g.DpiX;
                }
            }
            catch
            {
                return 96d;
            }
        }
    }
}
