// Stand-in for the maker's utilities library (daldaTia.Utilities): COM object release.
using System.Runtime.InteropServices;

namespace daldaTia.Utilities
{
    public static class ComUtil
    {
        public static void ComRelease(object comObject)
        {
            if (comObject != null && Marshal.IsComObject(comObject))
            {
                Marshal.ReleaseComObject(comObject);
            }
        }
    }
}
