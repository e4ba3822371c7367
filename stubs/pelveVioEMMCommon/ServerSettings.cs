// Stand-in for the maker's e-mail-management common library (pelveVioEMMCommon): the server-side settings cache, filled from the settings file and settable.
using System;
using System.Collections.Generic;
using System.Linq;

namespace pelveVioEMMCommon
{
    public static class ServerSettings
    {
        public static string ShareSession
        {
            get => ConfigFileReader.GetString("ShareSession", string.Empty);
            set => ConfigFileReader.SetString("ShareSession", value);
        }

        public static string DefaultEmailFolder
        {
            get => ConfigFileReader.GetString("DefaultEmailFolder", "Email");
            set => ConfigFileReader.SetString("DefaultEmailFolder", value);
        }

        public static List<string> AllEmailDomains
        {
            get => SplitList(ConfigFileReader.GetString("EmailDomains", string.Empty));
            set => ConfigFileReader.SetString("EmailDomains", string.Join(",", value ?? new List<string>()));
        }

        public static bool IsServerSideFilingEnabled()
        {
            return ConfigFileReader.GetBool("ServerSideFiling", false);
        }

        public static bool IsFlexibleFoldersEnabled()
        {
            return ConfigFileReader.GetBool("FlexibleFolders", true);
        }

        public static bool GetServerSideFilingFlagFromObjectID(object objectID)
        {
            string id = objectID?.ToString();
            if (!IsServerSideFilingEnabled() || string.IsNullOrEmpty(id))
            {
                return false;
            }
            List<string> databases = SplitList(ConfigFileReader.GetString("ServerSideFilingDatabases", string.Empty));
            if (databases.Count == 0)
            {
                return true;
            }
            int bang = id.IndexOf('!');
            string database = bang > 0 ? id.Substring(0, bang) : id;
            return databases.Any(d => string.Equals(d, database, StringComparison.OrdinalIgnoreCase));
        }

        private static List<string> SplitList(string text)
        {
            return text.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
        }
    }
}
