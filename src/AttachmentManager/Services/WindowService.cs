/*
 * Stores the window's width and height as whole numbers in DWORD values under the current user's
 * UI cache registry path. Reads fall back to the defaults when nothing usable is stored.
 */
using Microsoft.Win32;

namespace teldeRa.AttachmentManager.Services
{
    /// <summary>
    /// Keeps the Attachment Manager window's size in the user's UI cache key; 700 by 475 until a
    /// size was stored.
    /// </summary>
    public static class WindowService
    {
        public const double DefaultWindowWidth = 700;
        public const double DefaultWindowHeight = 475;

        private const string WidthValueName = "AttachmentManagerWindowWidth";
        private const string HeightValueName = "AttachmentManagerWindowHeight";

        public static double ReadWindowWidth()
        {
            return Read(WidthValueName, DefaultWindowWidth);
        }

        public static double ReadWindowHeight()
        {
            return Read(HeightValueName, DefaultWindowHeight);
        }

        public static void UpdateWindowWidth(double width)
        {
            Write(WidthValueName, width);
        }

        public static void UpdateWindowHeight(double height)
        {
            Write(HeightValueName, height);
        }

        private static double Read(string valueName, double defaultValue)
        {
            int value = RegistryHandler.ReadDWORDValue(Registry.CurrentUser, RegistryHandler.UI_CACHE_PATH, valueName, 0);
            // The fallback passed is 0, so a missing value, or a stored 0 or negative value, gives
            // the default.
            return value > 0 ? value : defaultValue;
        }

        private static void Write(string valueName, double value)
        {
            // Non-positive, infinite and NaN sizes are never stored. Math.Round rounds halves to
            // even: 700.5 is stored as 700 and 701.5 as 702.
            if (value > 0 && !double.IsInfinity(value))
            {
                RegistryHandler.SetDWORDValue(Registry.CurrentUser, RegistryHandler.UI_CACHE_PATH, valueName, (int)System.Math.Round(value));
            }
        }
    }
}
