// Stand-in for the maker's utilities library (daldaTia.Utilities): scope that turns on visual styles for the windows it opens.
using System;
using System.Windows.Forms;

namespace daldaTia.Utilities
{
    public class EnableThemingInScope : IDisposable
    {
        public EnableThemingInScope(bool enable)
        {
            if (enable && !Application.RenderWithVisualStyles)
                Application.EnableVisualStyles();
        }

        public void Dispose()
        {
        }
    }
}
