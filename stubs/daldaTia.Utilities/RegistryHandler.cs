// Stand-in for the maker's utilities library (daldaTia.Utilities): string reads from the current user's registry.
using Microsoft.Win32;

namespace daldaTia.Utilities
{
    public static class RegistryHandler
    {
        public static string GetStringValue(string rootKeyName, string valueName, string defaultValue)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(rootKeyName, false))
            {
                object value = key?.GetValue(valueName, null);
                return value as string ?? defaultValue;
            }
        }
    }
}
