// Stand-in for the maker's file-upload library (daldaTia.Work.FileUpload): locale set-up of its resources.
using System.Globalization;

namespace daldaTia.Work.FileUpload
{
    public static class ResourceInitializer
    {
        public static CultureInfo Culture { get; private set; }

        public static void InitializeLocale()
        {
            Culture = CultureInfo.CurrentUICulture;
        }
    }
}
