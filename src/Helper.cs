using Microsoft.Office.Interop.Outlook;
using pelveVioEMMCommon;

namespace teldeRa
{
    /// <summary>
    /// Moves linked-folder names from the old folder suffix to the current one.
    /// </summary>
    internal static class Helper
    {
        /// <summary>
        /// True when an old suffix is configured and differs from the current one.
        /// </summary>
        public static bool IsFolderSuffixOLD()
        {
            string sOldSuffix = ConfigFileReader.FolderSuffix_Old;
            return !string.IsNullOrEmpty(sOldSuffix) && sOldSuffix != ConfigFileReader.FolderSuffix;
        }

        public static void ReplaceOldFolderSuffix(MAPIFolder folder)
        {
            string sOldSuffix = ConfigFileReader.FolderSuffix_Old;
            if (IsFolderSuffixOLD() && folder.Name.EndsWith(sOldSuffix))
            {
                folder.Name = folder.Name.Substring(0, folder.Name.Length - sOldSuffix.Length) + ConfigFileReader.FolderSuffix;
            }
        }
    }
}
