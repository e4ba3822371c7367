// Stand-in for the maker's e-mail-management common library (pelveVioEMMCommon): the local filing database, kept as a JSON file in a folder.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace pelveVioEMMCommon
{
    internal static class LocalFilingDb
    {
        public const string FolderVariable = "TELDERA_SUGGESTIONDB_DIR";
        public const string FileName = "SuggestionDB.json";
        public const int CurrentVersion = 1;

        private static readonly object s_lock = new object();
        private static LocalFilingData s_data;

        public static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable(FolderVariable);
                return string.IsNullOrEmpty(folder) ? Path.Combine(Path.GetTempPath(), "TelderaSuggestionDb") : folder;
            }
        }

        public static string FilePath => Path.Combine(Folder, FileName);

        public static T Read<T>(Func<LocalFilingData, T> read)
        {
            lock (s_lock)
            {
                return read(Load());
            }
        }

        public static T Write<T>(Func<LocalFilingData, T> change)
        {
            lock (s_lock)
            {
                T result = change(Load());
                Save();
                return result;
            }
        }

        public static void Close()
        {
            lock (s_lock)
            {
                if (s_data != null)
                {
                    Save();
                }
                s_data = null;
            }
        }

        public static bool Upgrade(bool force)
        {
            lock (s_lock)
            {
                LocalFilingData data = Load();
                if (!force && data.Version >= CurrentVersion && File.Exists(FilePath))
                {
                    return false;
                }
                data.Version = CurrentVersion;
                Save();
                return true;
            }
        }

        private static LocalFilingData Load()
        {
            if (s_data == null)
            {
                string path = FilePath;
                s_data = File.Exists(path) ? JsonConvert.DeserializeObject<LocalFilingData>(File.ReadAllText(path)) : null;
                s_data = s_data ?? new LocalFilingData { Version = CurrentVersion };
            }
            return s_data;
        }

        private static void Save()
        {
            Directory.CreateDirectory(Folder);
            string path = FilePath;
            string tmp = path + ".tmp";
            File.WriteAllText(tmp, JsonConvert.SerializeObject(s_data, Formatting.Indented));
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            File.Move(tmp, path);
        }
    }

    internal class LocalFilingData
    {
        public int Version { get; set; }
        public int NextId { get; set; } = 1;
        public string OwnerAddress { get; set; }
        public List<LocationRow> Locations { get; set; } = new List<LocationRow>();
        public List<HistoryRow> History { get; set; } = new List<HistoryRow>();
        public List<string> IgnoredAddresses { get; set; } = new List<string>();
        public List<CLinkFolder> LinkFolders { get; set; } = new List<CLinkFolder>();
        public List<FolderInfoRow> FolderInfos { get; set; } = new List<FolderInfoRow>();
        public List<FilingTaskRow> Tasks { get; set; } = new List<FilingTaskRow>();
    }

    internal class LocationRow
    {
        public string Moniker { get; set; }
        public string Database { get; set; }
        public string FolderName { get; set; }
        public string FolderPath { get; set; }
        public string WorkspaceName { get; set; }
        public string WorkspaceID { get; set; }
        public string Client { get; set; }
        public string Matter { get; set; }
        public DateTime? LastFiled { get; set; }
    }

    internal class HistoryRow
    {
        public string Moniker { get; set; }
        public string Subject { get; set; }
        public string Conversation { get; set; }
        public List<string> Actors { get; set; } = new List<string>();
        public bool Private { get; set; }
        public DateTime FiledAt { get; set; }
    }

    internal class FolderInfoRow
    {
        public int Sid { get; set; }
        public string OutlookFolderEntryID { get; set; }
        public string StoreEntryID { get; set; }
        public string WorkFolderID { get; set; }
        public bool Copy { get; set; }
        public int TaskStatus { get; set; }
    }

    internal class FilingTaskRow
    {
        public const string Pending = "Pending";
        public const string Filed = "Filed";
        public const string Failed = "Error";

        public int TaskId { get; set; }
        public string EMailEntryId { get; set; }
        public string SearchKey { get; set; }
        public string StoreEntryId { get; set; }
        public string Subject { get; set; }
        public List<string> Monikers { get; set; } = new List<string>();
        public int FilingOptions { get; set; }
        public Dictionary<string, string> Attributes { get; set; } = new Dictionary<string, string>();
        public bool SentItem { get; set; }
        public string Status { get; set; } = Pending;
        public List<string> DocumentIds { get; set; } = new List<string>();
        public string Error { get; set; }
        public DateTime Created { get; set; }
        public DateTime? FiledAt { get; set; }
    }
}
