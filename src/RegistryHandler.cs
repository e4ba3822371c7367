/*
 * Wraps current-user registry access for the add-in under fixed key paths, and records the
 * directory the running assembly was loaded from. The static constructor runs before any member is
 * first used: it creates a set of keys and then reads the install path, silently giving up on any
 * error, so InstallPath can stay null. The DWORD helpers work under any root key passed in, while
 * the string and recent-search methods always use HKEY_CURRENT_USER. ReadRecentSearches and
 * WriteToMultiString share one multi-string value under the EMM\FilingToolbar key, kept newest
 * first, without case-insensitive duplicates, and capped at a configured length.
 */
using daldaTia.Utilities;
using pelveVioEMMCommon;
using System;
using System.Linq;
using System.Reflection;
using System.IO;
using Microsoft.Win32;

namespace teldeRa
{
    /// <summary>
    /// This is Registry handler 
    /// </summary>
    public static class RegistryHandler
    {
        #region Public Constants

        /// <summary>
        /// Relative to HKEY_CURRENT_USER; UI_CACHE_PATH is one of the keys the static constructor
        /// creates, TRACKER_UI_CACHE_PATH is not.
        /// </summary>
        public const string UI_CACHE_PATH = @"Software\daldaTia\Work\10.0\EMM\Cache\UI";
        public const string TRACKER_UI_CACHE_PATH = @"Software\daldaTia\Work\10.0\Tracker\Cache\UI";

        /// <summary>
        /// Config key of classic EMM
        /// </summary>
        public const string CU_CLASSIC_EMM_CONFIG = @"SOFTWARE\Jaldenex\WorkSite\8.0\EMM\Config";

        /// <summary>
        /// Config key of unified EMM
        /// </summary>
        public const string CU_EMM_CONFIG = @"SOFTWARE\daldaTia\Work\10.0\EMM\Config";

        /// <summary>
        /// HKCU EMM Key path
        /// </summary>
        public const string HKCU_EMM = @"SOFTWARE\daldaTia\Work\10.0\EMM\";

        /// <summary>
        /// HKCU EMM Toolbar Key path
        /// </summary>
        public const string CU_EMM_TOOLBAR = @"SOFTWARE\daldaTia\Work\10.0\EMM\Toolbar";

        /// <summary>
        /// HKCU EMM Databases(Domains) Key path
        /// </summary>
        private const string CU_EMM_DOMAINS = @"SOFTWARE\daldaTia\Work\10.0\EMM\RegisteredDatabases";

        /// <summary>
        /// HKCU EMM DefaultEMailFolders(Domains) Key path
        /// </summary>
        private const string CU_EMM_DEFAULTEMAILFOLDERS = @"SOFTWARE\daldaTia\Work\10.0\EMM\DefaultEMailFolders";

        /// <summary>
        /// HKCU EMM Workpane
        /// </summary>
        public const string CU_EMM_WORKPANEOPENSTATUS = @"SOFTWARE\daldaTia\Work\10.0\EMM\WorkPane\OpenStatus";

        /// <summary>
        /// HKCU Tracker Pane
        /// </summary>
        public const string CU_EMM_TRACKERPANEOPENSTATUS = @"SOFTWARE\daldaTia\Work\10.0\Tracker\Pane\OpenStatus";

        /// <summary>
        /// HKCU EMM Workspace View Key path
        /// </summary>
        public const string WORKSPACE_VIEW = @"SOFTWARE\daldaTia\Work\10.0\EMM\WorkspaceView";

        /// <summary>
        /// HKCU EMM Timeout Settings Key path
        /// </summary>
        public const string TIMEOUT_SETTINGS = @"SOFTWARE\daldaTia\Work\10.0\EMM\TimeoutSettings";
        
        /// <summary>
        /// HKCU EMM Workpane Key path
        /// </summary>
        public const string CU_EMM_WORKPANE = @"SOFTWARE\daldaTia\Work\10.0\EMM\WorkPane";

        /// <summary>
        /// Workpane docked setting
        /// </summary>
        public const string WORKPANE_DOCKED = "Docked";

        /// <summary>
        /// HKCU EMM Preferences Key path
        /// </summary>
        public const string CU_EMM_PREFERENCES = @"SOFTWARE\daldaTia\Work\10.0\EMM\Preferences";

        #endregion

        #region Public Properties

        /// <summary>
        /// Install location
        /// </summary>
        public static string InstallPath { get; private set; } = null;

        #endregion

        #region Static construct

        /// <summary>
        /// Creating CU_EMM_CONFIG also creates its parent HKCU_EMM key, which ReadRecentSearches
        /// and WriteToMultiString need, since both do nothing when it is missing.
        /// </summary>
        static RegistryHandler()
        {
            try
            {
                // CreateSubKey opens a key that already exists, so running this on every start
                // leaves existing values untouched.
                string[] arrRegKeyList = new string[] { CU_EMM_CONFIG,
                                                        UI_CACHE_PATH,
                                                        CU_EMM_TOOLBAR,
                                                        CU_EMM_DOMAINS,
                                                        CU_EMM_DEFAULTEMAILFOLDERS,
                                                      };

                for (int nKey = 0; nKey < arrRegKeyList.Length; ++nKey)
                {
                    using (Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(arrRegKeyList[nKey]))
                    {
                        if (regKey != null)
                            regKey.Close();
                    }
                }
                // Runs only after every key was created; an exception in the loop skips it, and
                // the empty catch then leaves InstallPath null.
                ReadInstallPath();
            }
            catch
            {
            }
         }

        #endregion

        #region private methods

        private static void ReadInstallPath()
        {
            // CodeBase is a file URI, so its path is percent-encoded; unescaping turns sequences
            // such as %20 back into spaces before GetDirectoryName drops the file name.
            UriBuilder urlbuilder = new UriBuilder(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);

            InstallPath = System.IO.Path.GetDirectoryName(Uri.UnescapeDataString(urlbuilder.Path));

            Log.Debug("InstallPath: " + InstallPath, Log.UX);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Returns nDefaultValue when hkKey is null, the key or value is missing, or reading
        /// throws; the stored value must be a DWORD, because the unboxing cast on the return line
        /// sits outside the try block.
        /// </summary>
        public static int ReadDWORDValue(RegistryKey hkKey, string strKeyLocation, string strKeyValueName, int nDefaultValue)
        {
            // The null-conditional yields a null regKey for a null root, and disposing a null in a
            // using statement is allowed.
            using (RegistryKey regKey = hkKey?.OpenSubKey(strKeyLocation, true))
            {
                object regValue = null;
                try
                {
                    regValue = regKey?.GetValue(strKeyValueName, null);
                }
                catch
                {
                }
                return regValue != null ? (int)regValue : nDefaultValue;
            }
        }

        /// <summary>
        /// CreateSubKey creates the whole key path when it is absent, so the write has a key to
        /// land in; errors from SetValue are swallowed.
        /// </summary>
        public static void SetDWORDValue(RegistryKey hkKey, string strKeyLocation, string strKeyValueName, int intValue)
        {
            using (RegistryKey regKey = hkKey.CreateSubKey(strKeyLocation))
            {
                try
                {
                    regKey?.SetValue(strKeyValueName, intValue, RegistryValueKind.DWord);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// The key path is created even when there is nothing to delete; DeleteValue throws when
        /// the value does not exist, and the empty catch hides that.
        /// </summary>
        public static void DeleteDWORDValue(RegistryKey hkKey, string strKeyLocation, string strKeyValueName)
        {
            using (RegistryKey regKey = hkKey.CreateSubKey(strKeyLocation))
            {
                try
                {
                    regKey?.DeleteValue(strKeyValueName);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Read String value from registry. if not found return the default value
        /// </summary>
        /// <param name="rootKeyName"></param>
        /// <param name="valueName"></param>
        /// <param name="defaultValue"></param>
        public static string GetStringValue(string rootKeyName, string valueName, string defaultValue)
        {
            // Fully qualified because this class has the same name as the utility class it
            // forwards to.
            return daldaTia.Utilities.RegistryHandler.GetStringValue(rootKeyName, valueName, defaultValue);
        }


        /// <summary>
        /// Write String value to registry.
        /// </summary>
        public static void SetStringValue(string rootKeyName, string valueName, string value)
        {
            try
            {
                // Creates rootKeyName under HKEY_CURRENT_USER if needed, so a later read finds the
                // key; failures are logged rather than thrown.
                using (Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(rootKeyName, RegistryKeyPermissionCheck.ReadWriteSubTree))
                {
                    if (regKey != null)
                    {
                        regKey.SetValue(valueName, value, RegistryValueKind.String);
                    }
                }
            }
            catch (Exception exp)
            {
                Log.Error("Registry write error: " + rootKeyName + @"\" + valueName, exp);
            }
        }

        /// <summary>
        /// Read recent Searches from Registry if present otherwise return null
        /// </summary>
        /// <param name="recentSearches">WS_FilingParameters etc.</param>
        /// <returns>string[] containing recent searches</returns>
        public static string[] ReadRecentSearches(string recentSearches)
        {
            // Returns null when the EMM key is missing or reading fails, a single empty string
            // when the value is absent, and otherwise the stored array.
            Microsoft.Win32.RegistryKey hkcu = Microsoft.Win32.Registry.CurrentUser;
            Microsoft.Win32.RegistryKey subKey = null;
            string[] regValue = null;

            using (Microsoft.Win32.RegistryKey EMMkey = hkcu.OpenSubKey(RegistryHandler.HKCU_EMM, true))
            {
                try
                {
                    // Leaving here still disposes EMMkey through the using block.
                    if (EMMkey == null)
                        return regValue;

                    // Creates FilingToolbar on first use, so the read always has a subkey while
                    // the EMM key exists.
                    if (EMMkey.OpenSubKey("FilingToolbar", true) == null)
                        subKey = EMMkey.CreateSubKey("FilingToolbar");
                    else
                        subKey = EMMkey.OpenSubKey("FilingToolbar", true);

                    if (subKey != null)
                    {
                        if (subKey.GetValue(recentSearches) == null)
                        {
                            regValue = new string[1];
                            regValue[0] = "";
                        }
                        else
                        {
                            // A value that is not a multi-string makes this cast throw; the empty
                            // catch then returns null.
                            regValue = (string[])subKey.GetValue(recentSearches);
                        }
                    }
                }
                catch { }

                if (subKey != null)
                    subKey.Close();

                EMMkey.Close();
                hkcu.Close();
            }
            return regValue;
        }

        /// <summary>
        /// Stores the recently used filing parameters, up to the configured maximum.
        /// We will avoid duplicates
        /// </summary>
        /// <param name="strKey">WS_FilingParameters etc.</param>
        /// <param name="strValue">Value to be stored as per the strKey</param>
        public static void WriteToMultiString(string strKey, string strValue)
        {
            // Reuses the FilingToolbar value that ReadRecentSearches returns, so both must use the
            // same strKey.
            Microsoft.Win32.RegistryKey subKey = null;
            Microsoft.Win32.RegistryKey hkcu = Microsoft.Win32.Registry.CurrentUser;

            using (Microsoft.Win32.RegistryKey EMMkey = hkcu.OpenSubKey(RegistryHandler.HKCU_EMM, true))
            {
            string[] regvalue = null;
            string[] multiStr = null;

                try
                {
                    // An empty strValue writes nothing; a null one throws inside the try and is
                    // swallowed.
                    if ((EMMkey == null) || (strValue.Length == 0))
                        return;

                    using (subKey = EMMkey.CreateSubKey("FilingToolbar"))
                    {
                        if (subKey != null)
                        {
                            // The first entry is stored exactly as given; only later values are
                            // trimmed and have their slashes normalized.
                            if (subKey.GetValue(strKey) == null)
                            {
                                regvalue = new string[1];
                                regvalue[0] = strValue;
                                subKey.SetValue(strKey, regvalue, RegistryValueKind.MultiString);
                            }
                            else
                            {
                                regvalue = (string[])subKey.GetValue(strKey);
                                int nCount = regvalue.Length;
                                // Trailing backslashes are trimmed before trailing slashes, then
                                // forward slashes become backslashes, so "C:/Docs/" is compared as
                                // "C:\Docs".
                                strValue = strValue.TrimEnd('\\');
                                strValue = strValue.TrimEnd('/');
                                strValue = strValue.Replace('/', '\\');

                                // find the index of the item being searched for
                                int nIndex = -1;
                                // Matching ignores case, so "c:\docs" finds a stored "C:\Docs",
                                // and that stored spelling is what moves to the top.
                                string value = strValue.ToLowerInvariant();
                                for (int ii = 0; ii < nCount; ii++)
                                {
                                    if (value == regvalue[ii].ToLowerInvariant())
                                    {
                                        nIndex = ii;
                                        break;
                                    }
                                }

                                // move the item to the top if not in the top item
                                if (nIndex != 0)
                                {
                                    // find the new storage count
                                    int nMaxRecentSearches = pelveVioEMMCommon.ConfigFileReader.MaxRecentSearches;
                                    // A found item keeps the list length while it is below the
                                    // maximum; otherwise the length grows by one, limited to the
                                    // maximum.
                                    if (nIndex != -1 && nCount < nMaxRecentSearches)
                                    {
                                        // found item and the storage has not reached the limit
                                        multiStr = new string[nCount];
                                    }
                                    else
                                    {
                                        // item is not found or, the storage has reached the limit
                                        nCount = (nCount >= nMaxRecentSearches) ? nMaxRecentSearches : nCount + 1;
                                        // With maximum 5, three entries and a new value give
                                        // length 4; five entries and a new value give length 5.
                                        multiStr = new string[nCount];
                                    }

                                    // find the new string to store
                                    if (nIndex == -1)
                                    {
                                        // put new item first
                                        multiStr[0] = strValue;
                                        // After the new value takes slot 0, nCount becomes the
                                        // number of old entries to copy, so at the limit the last,
                                        // oldest entry is dropped, since 4 of 5 are kept.
                                        --nCount;
                                    }
                                    else
                                    {
                                        // move item up
                                        multiStr[0] = regvalue[nIndex];
                                    }

                                    // store the rest of the items
                                    int nStored = 1;
                                    // Copies old entries in their order, skipping the moved item,
                                    // so ["a","b","c"] with "c" found at index 2 becomes
                                    // ["c","a","b"].
                                    for (int nn = 0; nn < nCount; nn++)
                                    {
                                        if (nn != nIndex)
                                        {
                                            multiStr[nStored++] = regvalue[nn];
                                        }
                                    }

                                    // store them all
                                    subKey.SetValue(strKey, multiStr, RegistryValueKind.MultiString);
                                }
                            }
                        }
                    }
                }
                catch { }

                // Runs on every path that does not throw out of the method, including the early
                // return checks being false.
                if (subKey != null)
                    subKey.Close();

                EMMkey.Close();
                hkcu.Close();
            }
        }
        #endregion
    }
}
