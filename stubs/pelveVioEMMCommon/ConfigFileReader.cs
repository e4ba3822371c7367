// Stand-in for the maker's e-mail-management common library (pelveVioEMMCommon): settings read from one plain key=value file, with defaults in code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using daldaTia.IWInterfaces;
using daldaTia.Utilities;

namespace pelveVioEMMCommon
{
    public static class ConfigFileReader
    {
        public const string SettingsFileName = "pelveVioEMMCommon.settings";
        public const string SettingsFileVariable = "EMM_SETTINGS_FILE";

        public enum SHOW_WORKPANE_WHEN
        {
            NEVER,
            ALWAYS,
            SAME_AS_ON_EXIT
        }

        private static readonly object s_lock = new object();
        private static volatile Dictionary<string, string> s_values;
        private static FileSystemWatcher s_watcher;

        public static event Action OnConfigChange;

        public static Dictionary<string, string> DatabaseMappings { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static string SettingsFilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(SettingsFileVariable);
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Path.GetDirectoryName(typeof(ConfigFileReader).Assembly.Location), SettingsFileName);
                }
                return path;
            }
        }

        public static void Startup()
        {
            Load();
            lock (s_lock)
            {
                if (s_watcher != null)
                {
                    return;
                }
                string path = SettingsFilePath;
                string folder = Path.GetDirectoryName(path);
                if (!Directory.Exists(folder))
                {
                    return;
                }
                s_watcher = new FileSystemWatcher(folder, Path.GetFileName(path));
                s_watcher.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.Size | NotifyFilters.FileName;
                s_watcher.Changed += SettingsFileChanged;
                s_watcher.Created += SettingsFileChanged;
                s_watcher.EnableRaisingEvents = true;
            }
        }

        public static void Shutdown()
        {
            lock (s_lock)
            {
                if (s_watcher != null)
                {
                    s_watcher.EnableRaisingEvents = false;
                    s_watcher.Dispose();
                    s_watcher = null;
                }
            }
        }

        private static void SettingsFileChanged(object sender, FileSystemEventArgs e)
        {
            Log.Info("Settings file changed: " + e.FullPath);
            Load();
            OnConfigChange?.Invoke();
        }

        private static void Load()
        {
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string path = SettingsFilePath;
            try
            {
                if (File.Exists(path))
                {
                    foreach (string raw in File.ReadAllLines(path))
                    {
                        string line = raw.Trim();
                        if (line.Length == 0 || line.StartsWith("#") || line.StartsWith(";"))
                        {
                            continue;
                        }
                        int eq = line.IndexOf('=');
                        if (eq > 0)
                        {
                            values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1);
                        }
                    }
                }
                else
                {
                    Log.Warn("Settings file not found, using defaults: " + path);
                }
            }
            catch (IOException ex)
            {
                Log.Error("Could not read settings file " + path, ex);
            }
            s_values = values;
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (s_values == null)
                {
                    Load();
                }
                return s_values;
            }
        }

        internal static string GetString(string key, string defaultValue)
        {
            Dictionary<string, string> values = Values;
            lock (values)
            {
                return values.TryGetValue(key, out string value) ? value : defaultValue;
            }
        }

        internal static void SetString(string key, string value)
        {
            Dictionary<string, string> values = Values;
            lock (values)
            {
                values[key] = value;
            }
        }

        internal static int GetInt(string key, int defaultValue)
        {
            string value = GetString(key, null);
            return int.TryParse(value?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int result) ? result : defaultValue;
        }

        internal static bool GetBool(string key, bool defaultValue)
        {
            string value = GetString(key, null)?.Trim();
            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }
            if (value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase) || value.Equals("yes", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            if (value == "0" || value.Equals("false", StringComparison.OrdinalIgnoreCase) || value.Equals("no", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            return defaultValue;
        }

        internal static T GetEnum<T>(string key, T defaultValue) where T : struct
        {
            string value = GetString(key, null)?.Trim();
            return Enum.TryParse(value, true, out T result) ? result : defaultValue;
        }

        public static void UpdateDatabaseMappings(object aliases, bool replaceExisting)
        {
            lock (DatabaseMappings)
            {
                if (replaceExisting)
                {
                    DatabaseMappings.Clear();
                }
                if (aliases is IDictionary dictionary)
                {
                    foreach (DictionaryEntry entry in dictionary)
                    {
                        DatabaseMappings[entry.Key.ToString()] = entry.Value?.ToString();
                    }
                }
                else if (aliases is IEnumerable<KeyValuePair<string, Newtonsoft.Json.Linq.JToken>> json)
                {
                    foreach (var pair in json)
                    {
                        DatabaseMappings[pair.Key] = pair.Value?.ToString();
                    }
                }
                else if (aliases is IEnumerable<KeyValuePair<string, string>> pairs)
                {
                    foreach (var pair in pairs)
                    {
                        DatabaseMappings[pair.Key] = pair.Value;
                    }
                }
            }
        }

        private static GridColumn[] ParseColumns(string text)
        {
            var columns = new List<GridColumn>();
            foreach (string part in (text ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] pieces = part.Split(':');
                if (Enum.TryParse(pieces[0].Trim(), true, out WSProfileAttributeID id))
                {
                    int width = 100;
                    if (pieces.Length > 1)
                    {
                        int.TryParse(pieces[1].Trim(), out width);
                    }
                    columns.Add(new GridColumn { AttributeID = id, Width = width, Caption = EMMUtilities.GetCaption(id) });
                }
            }
            return columns.ToArray();
        }

        // Feature switches and behaviour
        public static bool EnableEMM { get => GetBool(nameof(EnableEMM), true); set => SetString(nameof(EnableEMM), value.ToString()); }
        public static bool EnableWorkPane { get => GetBool(nameof(EnableWorkPane), true); set => SetString(nameof(EnableWorkPane), value.ToString()); }
        public static bool EnableMappedFolder { get => GetBool(nameof(EnableMappedFolder), true); set => SetString(nameof(EnableMappedFolder), value.ToString()); }
        public static bool EnableMapSubfolders { get => GetBool(nameof(EnableMapSubfolders), true); set => SetString(nameof(EnableMapSubfolders), value.ToString()); }
        public static bool EnableInboxFiler { get => GetBool(nameof(EnableInboxFiler), false); set => SetString(nameof(EnableInboxFiler), value.ToString()); }
        public static bool EnableLastFilingAction { get => GetBool(nameof(EnableLastFilingAction), false); set => SetString(nameof(EnableLastFilingAction), value.ToString()); }
        public static bool EnableOldChangeDescription { get => GetBool(nameof(EnableOldChangeDescription), false); set => SetString(nameof(EnableOldChangeDescription), value.ToString()); }
        public static bool EnableSendAndFileOnSendToRecipient { get => GetBool(nameof(EnableSendAndFileOnSendToRecipient), true); set => SetString(nameof(EnableSendAndFileOnSendToRecipient), value.ToString()); }
        public static bool EnforceOutlookSensitivity { get => GetBool(nameof(EnforceOutlookSensitivity), false); set => SetString(nameof(EnforceOutlookSensitivity), value.ToString()); }
        public static bool CheckForCloudEMEnabled { get => GetBool(nameof(CheckForCloudEMEnabled), false); set => SetString(nameof(CheckForCloudEMEnabled), value.ToString()); }
        public static bool CheckInspectorEMMToolbar { get => GetBool(nameof(CheckInspectorEMMToolbar), true); set => SetString(nameof(CheckInspectorEMMToolbar), value.ToString()); }
        public static bool AutoSelectFileTo { get => GetBool(nameof(AutoSelectFileTo), true); set => SetString(nameof(AutoSelectFileTo), value.ToString()); }
        public static bool ClientSideSendAndFile { get => GetBool(nameof(ClientSideSendAndFile), true); set => SetString(nameof(ClientSideSendAndFile), value.ToString()); }
        public static bool UseClientSideFiling { get => GetBool(nameof(UseClientSideFiling), true); set => SetString(nameof(UseClientSideFiling), value.ToString()); }
        public static bool UseFolderAddresses { get => GetBool(nameof(UseFolderAddresses), true); set => SetString(nameof(UseFolderAddresses), value.ToString()); }
        public static bool RemoveBCC { get => GetBool(nameof(RemoveBCC), false); set => SetString(nameof(RemoveBCC), value.ToString()); }
        public static bool RemoveLuggageTagForSendOnly { get => GetBool(nameof(RemoveLuggageTagForSendOnly), false); set => SetString(nameof(RemoveLuggageTagForSendOnly), value.ToString()); }
        public static bool IncludeLuggageTag { get => GetBool(nameof(IncludeLuggageTag), true); set => SetString(nameof(IncludeLuggageTag), value.ToString()); }
        public static bool AddLuggageTagToCustomDescription { get => GetBool(nameof(AddLuggageTagToCustomDescription), false); set => SetString(nameof(AddLuggageTagToCustomDescription), value.ToString()); }
        public static bool NotifyDirtyFolder { get => GetBool(nameof(NotifyDirtyFolder), true); set => SetString(nameof(NotifyDirtyFolder), value.ToString()); }
        public static bool ShowPromptOnFolderCreate { get => GetBool(nameof(ShowPromptOnFolderCreate), true); set => SetString(nameof(ShowPromptOnFolderCreate), value.ToString()); }
        public static bool SuppressSendAndFileOnNoUI { get => GetBool(nameof(SuppressSendAndFileOnNoUI), false); set => SetString(nameof(SuppressSendAndFileOnNoUI), value.ToString()); }
        public static bool ShowApproveAsDropDown { get => GetBool(nameof(ShowApproveAsDropDown), false); set => SetString(nameof(ShowApproveAsDropDown), value.ToString()); }
        public static bool ShowSendOnly { get => GetBool(nameof(ShowSendOnly), true); set => SetString(nameof(ShowSendOnly), value.ToString()); }
        public static bool ShowSendAndFile { get => GetBool(nameof(ShowSendAndFile), true); set => SetString(nameof(ShowSendAndFile), value.ToString()); }
        public static bool PreloadWorkPane { get => GetBool(nameof(PreloadWorkPane), false); set => SetString(nameof(PreloadWorkPane), value.ToString()); }
        public static bool InitializeTrackerPaneOnStartup { get => GetBool(nameof(InitializeTrackerPaneOnStartup), false); set => SetString(nameof(InitializeTrackerPaneOnStartup), value.ToString()); }
        public static bool InsertLinkAsAttachmentOnly { get => GetBool(nameof(InsertLinkAsAttachmentOnly), false); set => SetString(nameof(InsertLinkAsAttachmentOnly), value.ToString()); }
        public static bool EmailAttachmentCopyPreviousComment { get => GetBool(nameof(EmailAttachmentCopyPreviousComment), false); set => SetString(nameof(EmailAttachmentCopyPreviousComment), value.ToString()); }

        // Numeric switches (0 = off unless noted)
        public static int EnableSendSecureMessage { get => GetInt(nameof(EnableSendSecureMessage), 0); set => SetString(nameof(EnableSendSecureMessage), value.ToString()); }
        public static int SupportWatermark { get => GetInt(nameof(SupportWatermark), 0); set => SetString(nameof(SupportWatermark), value.ToString()); }
        public static int MinimumAttachmentsSize { get => GetInt(nameof(MinimumAttachmentsSize), 0); set => SetString(nameof(MinimumAttachmentsSize), value.ToString()); }
        public static int FileMessageAsPrivate { get => GetInt(nameof(FileMessageAsPrivate), 0); set => SetString(nameof(FileMessageAsPrivate), value.ToString()); }
        public static int DisplayRenameOnFiling { get => GetInt(nameof(DisplayRenameOnFiling), 0); set => SetString(nameof(DisplayRenameOnFiling), value.ToString()); }
        public static int DisableDefaultSuggestion { get => GetInt(nameof(DisableDefaultSuggestion), 0); set => SetString(nameof(DisableDefaultSuggestion), value.ToString()); }
        public static int IgnoreBCCCheck { get => GetInt(nameof(IgnoreBCCCheck), 0); set => SetString(nameof(IgnoreBCCCheck), value.ToString()); }
        public static int ForceFileOnSend { get => GetInt(nameof(ForceFileOnSend), 0); set => SetString(nameof(ForceFileOnSend), value.ToString()); }
        public static int LoginOnStartup { get => GetInt(nameof(LoginOnStartup), 1); set => SetString(nameof(LoginOnStartup), value.ToString()); }
        public static int SaveEmailOnSend { get => GetInt(nameof(SaveEmailOnSend), 0); set => SetString(nameof(SaveEmailOnSend), value.ToString()); }
        public static int DeletePermanently { get => GetInt(nameof(DeletePermanently), 0); set => SetString(nameof(DeletePermanently), value.ToString()); }
        public static int SendAndFileEncryptedEmails { get => GetInt(nameof(SendAndFileEncryptedEmails), 1); set => SetString(nameof(SendAndFileEncryptedEmails), value.ToString()); }
        public static int PrintSentItems { get => GetInt(nameof(PrintSentItems), 1); set => SetString(nameof(PrintSentItems), value.ToString()); }
        public static int EmailAddressType { get => GetInt(nameof(EmailAddressType), 3); set => SetString(nameof(EmailAddressType), value.ToString()); }
        public static int ShowFullPathOnMouseHover { get => GetInt(nameof(ShowFullPathOnMouseHover), 1); set => SetString(nameof(ShowFullPathOnMouseHover), value.ToString()); }
        public static int AlwaysPrivateForEmails { get => GetInt(nameof(AlwaysPrivateForEmails), 0); set => SetString(nameof(AlwaysPrivateForEmails), value.ToString()); }
        public static int DefaultValueForPrivate { get => GetInt(nameof(DefaultValueForPrivate), 0); set => SetString(nameof(DefaultValueForPrivate), value.ToString()); }
        public static int EnableMultiSelectionDefaultValue { get => GetInt(nameof(EnableMultiSelectionDefaultValue), 1); set => SetString(nameof(EnableMultiSelectionDefaultValue), value.ToString()); }
        public static int SearchForWorkspacesDefaultValue { get => GetInt(nameof(SearchForWorkspacesDefaultValue), 1); set => SetString(nameof(SearchForWorkspacesDefaultValue), value.ToString()); }
        public static int FilingToolBarDefaultFilingOptions { get => GetInt(nameof(FilingToolBarDefaultFilingOptions), 0); set => SetString(nameof(FilingToolBarDefaultFilingOptions), value.ToString()); }
        public static int FilingToolBarDisplayFilingOptions { get => GetInt(nameof(FilingToolBarDisplayFilingOptions), 31); set => SetString(nameof(FilingToolBarDisplayFilingOptions), value.ToString()); }
        public static int DefaultFilingAction { get => GetInt(nameof(DefaultFilingAction), 6002); set => SetString(nameof(DefaultFilingAction), value.ToString()); }

        // Limits and intervals
        public static int MaxSuggestedLocations { get => GetInt(nameof(MaxSuggestedLocations), 5); set => SetString(nameof(MaxSuggestedLocations), value.ToString()); }
        public static int MaxRecentLocations { get => GetInt(nameof(MaxRecentLocations), 10); set => SetString(nameof(MaxRecentLocations), value.ToString()); }
        public static int MaxRecentSearches { get => GetInt(nameof(MaxRecentSearches), 10); set => SetString(nameof(MaxRecentSearches), value.ToString()); }
        public static int MaxClientMatterSearchResults { get => GetInt(nameof(MaxClientMatterSearchResults), 50); set => SetString(nameof(MaxClientMatterSearchResults), value.ToString()); }
        public static int MaxAttachmentsToSave { get => GetInt(nameof(MaxAttachmentsToSave), 100); set => SetString(nameof(MaxAttachmentsToSave), value.ToString()); }
        public static int MaxEMailsForSaveAttachments { get => GetInt(nameof(MaxEMailsForSaveAttachments), 50); set => SetString(nameof(MaxEMailsForSaveAttachments), value.ToString()); }
        public static int RenameEmailsMaximum { get => GetInt(nameof(RenameEmailsMaximum), 20); set => SetString(nameof(RenameEmailsMaximum), value.ToString()); }
        public static int DirtyFoldersCountForNotification { get => GetInt(nameof(DirtyFoldersCountForNotification), 10); set => SetString(nameof(DirtyFoldersCountForNotification), value.ToString()); }
        public static int OfflineFilingInterval { get => GetInt(nameof(OfflineFilingInterval), 60); set => SetString(nameof(OfflineFilingInterval), value.ToString()); }
        public static int OfflineFilingDelayAfterConnect { get => GetInt(nameof(OfflineFilingDelayAfterConnect), 10); set => SetString(nameof(OfflineFilingDelayAfterConnect), value.ToString()); }
        public static int ShowWorkPaneDelay { get => GetInt(nameof(ShowWorkPaneDelay), 5); set => SetString(nameof(ShowWorkPaneDelay), value.ToString()); }
        public static string RetryIntervals { get => GetString(nameof(RetryIntervals), "30m,2h,1d"); set => SetString(nameof(RetryIntervals), value); }

        // Start-up panes
        public static SHOW_WORKPANE_WHEN ShowWorkPaneOnStartup { get => GetEnum(nameof(ShowWorkPaneOnStartup), SHOW_WORKPANE_WHEN.NEVER); set => SetString(nameof(ShowWorkPaneOnStartup), value.ToString()); }
        public static SHOW_WORKPANE_WHEN ShowTrackerPaneOnStartup { get => GetEnum(nameof(ShowTrackerPaneOnStartup), SHOW_WORKPANE_WHEN.NEVER); set => SetString(nameof(ShowTrackerPaneOnStartup), value.ToString()); }

        // Names, addresses and texts
        public static string FolderSuffix { get => GetString(nameof(FolderSuffix), " [Work]"); set => SetString(nameof(FolderSuffix), value); }
        public static string FolderSuffix_Old { get => GetString(nameof(FolderSuffix_Old), string.Empty); set => SetString(nameof(FolderSuffix_Old), value); }
        public static string FirmID { get => GetString(nameof(FirmID), "Work"); set => SetString(nameof(FirmID), value); }
        public static string OldFirmID { get => GetString(nameof(OldFirmID), string.Empty); set => SetString(nameof(OldFirmID), value); }
        public static string CloudEM_BaseURL { get => GetString(nameof(CloudEM_BaseURL), string.Empty); set => SetString(nameof(CloudEM_BaseURL), value); }
        public static string WebLocale { get => GetString(nameof(WebLocale), string.Empty); set => SetString(nameof(WebLocale), value); }
        public static string LanguagesMenu { get => GetString(nameof(LanguagesMenu), "ENGLISH,FRENCH,GERMAN,SPANISH,CHINESE,JAPANESE"); set => SetString(nameof(LanguagesMenu), value); }
        public static string LegacySuggestionDBFilePath { get => GetString(nameof(LegacySuggestionDBFilePath), string.Empty); set => SetString(nameof(LegacySuggestionDBFilePath), value); }

        // Client/matter fields and columns
        public static WSProfileAttributeID Custom1 { get => GetEnum(nameof(Custom1), WSProfileAttributeID.Custom1); set => SetString(nameof(Custom1), value.ToString()); }
        public static WSProfileAttributeID Custom2 { get => GetEnum(nameof(Custom2), WSProfileAttributeID.Custom2); set => SetString(nameof(Custom2), value.ToString()); }
        public static WCustomAttributType BrowseAndFileSearchField1 { get => GetEnum(nameof(BrowseAndFileSearchField1), WCustomAttributType.WCUST1); set => SetString(nameof(BrowseAndFileSearchField1), value.ToString()); }
        public static WCustomAttributType BrowseAndFileSearchField2 { get => GetEnum(nameof(BrowseAndFileSearchField2), WCustomAttributType.WCUST2); set => SetString(nameof(BrowseAndFileSearchField2), value.ToString()); }
        public static GridColumn[] DefaultWorkspaceViewColumns
        {
            get => ParseColumns(GetString(nameof(DefaultWorkspaceViewColumns), "Custom1:120,Custom2:120,Description:200"));
            set => SetString(nameof(DefaultWorkspaceViewColumns), string.Join(",", (value ?? new GridColumn[0]).Select(c => c.AttributeID + ":" + c.Width)));
        }
    }
}
