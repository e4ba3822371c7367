// Stand-in for the maker's utilities library (daldaTia.Utilities): file helpers.
using System;
using System.IO;

namespace daldaTia.Utilities
{
    public static class FileUtil
    {
        public static string TempEmailsFolder =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "daldaTia", "Work", "EMM", "tempfiles");

        public static int FileSize(string sFilename)
        {
            var info = new FileInfo(sFilename);
            return info.Exists ? (int)Math.Min(info.Length, int.MaxValue) : 0;
        }

        public static string RemoveExtension(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return fileName;
            }
            string directory = Path.GetDirectoryName(fileName);
            string name = Path.GetFileNameWithoutExtension(fileName);
            return string.IsNullOrEmpty(directory) ? name : Path.Combine(directory, name);
        }

        public static void CleanupTempEmails()
        {
            var folder = new DirectoryInfo(TempEmailsFolder);
            if (!folder.Exists)
            {
                return;
            }
            foreach (FileInfo file in folder.GetFiles("*", SearchOption.AllDirectories))
            {
                try
                {
                    file.Delete();
                }
                catch (IOException ex)
                {
                    Log.Warn("Could not delete temporary e-mail file " + file.FullName, ex);
                }
                catch (UnauthorizedAccessException ex)
                {
                    Log.Warn("Could not delete temporary e-mail file " + file.FullName, ex);
                }
            }
            foreach (DirectoryInfo sub in folder.GetDirectories())
            {
                try
                {
                    sub.Delete(true);
                }
                catch (IOException ex)
                {
                    Log.Warn("Could not delete temporary folder " + sub.FullName, ex);
                }
            }
        }
    }
}
