// Stand-in for the maker's background filing library (pelveVioFiling): selects the culture of the library's messages.
using System.Globalization;
using pelveVioEMMCommon;

namespace pelveVioFiling
{
    public static class ResourceInitializer
    {
        public static CultureInfo Culture { get; private set; } = CultureInfo.CurrentUICulture;

        public static void InitializeLocale()
        {
            Culture = Locale.CustomUICulture ?? CultureInfo.CurrentUICulture;
        }
    }
}
