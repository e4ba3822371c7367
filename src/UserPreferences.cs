/*
 * Exposes one per-user preference, a BCC warning switch, kept as a DWORD value under a fixed key
 * in the current user's registry hive.
 */
using Microsoft.Win32;

namespace teldeRa
{
    /// <summary>
    /// Provides read/write access to user preferences pertaining to EMM
    /// </summary>
    public static class UserPreferences
    {
        private const string EMM_PREFERENCES = "Software\\daldaTia\\Work\\10.0\\EMM\\Preferences";
        private const string ENABLE_BCC_WARNING = "EnableBCCWarning";

        public static bool EnableShowBCCWarning
        {
            // Only a read result of exactly 1 counts as enabled; the setter writes only 1 or 0.
            get { return RegistryHandler.ReadDWORDValue( Registry.CurrentUser, EMM_PREFERENCES, ENABLE_BCC_WARNING, 1 ) == 1; }
            set { RegistryHandler.SetDWORDValue( Registry.CurrentUser, EMM_PREFERENCES, ENABLE_BCC_WARNING, value ? 1 : 0 ); }
        }
    }
}
