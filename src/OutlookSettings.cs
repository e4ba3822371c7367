using System;
using System.Diagnostics.CodeAnalysis;
using daldaTia.iwObjects;
using daldaTia.Utilities;
using Microsoft.Win32;

namespace teldeRa
{
    public static class OutlookSettings
    {
        public static System.Version Version { get; private set; } = new System.Version(0, 0, 0, 0);

        public static void AddToDoNotDisableList()
        {
            try
            {
                // Only majors 15 and 16 get the resiliency entry, set to 1 under the add-in name;
                // any registry error is swallowed.
                if (OutlookSettings.Version.Major == 15 || OutlookSettings.Version.Major == 16)
                {
                    //This is for Outlook 2013 & 2016
                    string keyPath = $"Software\\Microsoft\\Office\\{OutlookSettings.Version.Major}.0\\Outlook\\Resiliency\\DoNotDisableAddinList";
                    RegistryHandler.SetDWORDValue(Registry.CurrentUser, keyPath, "daldaTia.Outlook.VstoAddIn.15", 1);
                }
            }
            catch
            {
                //just eat the exception
            }
        }

        public static bool SetBootModuleValue(string fldname)
        {
            string keyPath = "";

            // Any major other than the OutlookVersion 2016 and 2013 values, including the unset 0,
            // selects the 14.0 key.
            if (OutlookVersion.Outlook2016 == (OutlookVersion)OutlookSettings.Version.Major)
            {
                //This is for Outlook 2016
                keyPath = "Software\\Microsoft\\Office\\16.0\\Outlook\\Options\\WunderBar";
            }
            else if (OutlookVersion.Outlook2013 == (OutlookVersion)OutlookSettings.Version.Major)
            {
                //This is for Outlook 2013
                keyPath = "Software\\Microsoft\\Office\\15.0\\Outlook\\Options\\WunderBar";
            }
            else
            {
                //This is for Outlook 2010
                keyPath = "Software\\Microsoft\\Office\\14.0\\Outlook\\Options\\WunderBar";
            }

            // Only "Mail" and "Folders" write BootModule, as 0 and 5; any other name writes
            // nothing, yet the method still returns true.
            if (fldname == "Mail")
            {
                RegistryHandler.SetDWORDValue(Registry.CurrentUser, keyPath, "BootModule", 0);
            }
            else if (fldname == "Folders")
            {
                RegistryHandler.SetDWORDValue(Registry.CurrentUser, keyPath, "BootModule", 5);
            }

            return true;
        }

        public static void Initialize(object Outlook_Application)
        {
            SetApplicationVersion(Outlook_Application);
        }

        private static void SetApplicationVersion(object Outlook_Application)
        {
            Microsoft.Office.Interop.Outlook.Application oOutlookApp = Outlook_Application as Microsoft.Office.Interop.Outlook.Application;
            if (oOutlookApp != null)
            {
                try
                {
                    // A parse failure is logged and leaves Version at its prior value.
                    Version = new System.Version(oOutlookApp.Version);
                }
                catch (Exception ex)
                {
                    WProdCloudLog.PublishException(ExceptionType.Common, ex, $"OutlookSettings.Initialize - Error parsing Outlook version::{ex.Message}");
                }

                if (Version == null)
                {
                    Version = GetVersionFromString(oOutlookApp.Version);
                }
            }
        }

        private static System.Version GetVersionFromString(string sVersion)
        {
            int nMajor = 15;
            int nMinor = 0;

            try
            {
                nMajor = Convert.ToInt32(sVersion.Substring(0, sVersion.IndexOf('.')));
                if (sVersion.LastIndexOf('.') > 0)
                {
                    nMinor = Convert.ToInt32(sVersion.Substring(sVersion.LastIndexOf('.') + 1));
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.Common, ex, $"OutlookSettings.GetVersionFromString - Error parsing Outlook version string::{ex.Message}");
            }

            return new System.Version(nMajor, 0, 0, nMinor);
        }
    }
}
