// Stand-in for the maker's e-mail-management common library (pelveVioEMMCommon): locale, work folder, filing status texts, thread wrapper, tracker address and resource start-up.
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using daldaTia.Common.Properties;
using daldaTia.IWInterfaces;
using daldaTia.Utilities;

namespace pelveVioEMMCommon
{
    public static class Locale
    {
        public static CultureInfo CustomUICulture
        {
            get
            {
                string name = ConfigFileReader.GetString("UICulture", string.Empty).Trim();
                if (name.Length == 0)
                {
                    return null;
                }
                try
                {
                    return CultureInfo.GetCultureInfo(name);
                }
                catch (CultureNotFoundException)
                {
                    Log.Warn("Unknown UI culture in settings: " + name);
                    return null;
                }
            }
            set => ConfigFileReader.SetString("UICulture", value?.Name ?? string.Empty);
        }

        public static string GetUserDefaultUILanguageName()
        {
            return CultureInfo.InstalledUICulture.Name;
        }
    }

    public static class SysWorkFolder
    {
        public static string Root
        {
            get
            {
                string root = ConfigFileReader.GetString("WorkFolder", string.Empty).Trim();
                if (root.Length == 0)
                {
                    root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "daldaTia", "Work", "EMM");
                }
                Directory.CreateDirectory(root);
                return root;
            }
            set => ConfigFileReader.SetString("WorkFolder", value);
        }
    }

    public static class FilingStatus
    {
        public static string Filed()
        {
            return "Filed";
        }

        public static string NotFiled()
        {
            return "NotFiled";
        }

        public static string Error()
        {
            return "Error";
        }
    }

    public static class ThreadWrapper
    {
        public static IWThread Create(ThreadStart start)
        {
            return new ThreadHolder(new Thread(start));
        }

        public static IWThread Create(ParameterizedThreadStart start)
        {
            return new ThreadHolder(new Thread(start));
        }

        private class ThreadHolder : IWThread
        {
            private readonly Thread m_thread;

            public ThreadHolder(Thread thread)
            {
                m_thread = thread;
                m_thread.IsBackground = true;
            }

            public ThreadPriority Priority
            {
                get => m_thread.Priority;
                set => m_thread.Priority = value;
            }

            public bool IsAlive => m_thread.IsAlive;

            public ThreadState ThreadState => m_thread.ThreadState;

            public object ObjectToCache { get; set; }

            public void Start()
            {
                m_thread.Start();
            }

            public void Start(object parameter)
            {
                m_thread.Start(parameter);
            }

            public void Join()
            {
                m_thread.Join();
            }
        }
    }

    public static class TrackerUrls
    {
        public static string GetStartUrl(IWDaldaTiaServer server, out string trackerPortalUrl)
        {
            trackerPortalUrl = null;
            string host = server?.RestHostUrl?.TrimEnd('/');
            string path = ConfigFileReader.GetString("TrackerPath", "tracker").Trim().Trim('/');
            if (string.IsNullOrEmpty(host) || path.Length == 0)
            {
                return null;
            }
            trackerPortalUrl = host + "/" + path;
            string locale = !string.IsNullOrEmpty(ConfigFileReader.WebLocale) ? ConfigFileReader.WebLocale : Locale.GetUserDefaultUILanguageName();
            return trackerPortalUrl + "/?locale=" + Uri.EscapeDataString(locale);
        }
    }

    public static class ResourceInitializer
    {
        public static void InitializeLocale()
        {
            CultureInfo culture = Locale.CustomUICulture;
            if (culture != null)
            {
                LocalizableResources.Culture = culture;
                Log.Info("Resources use the UI culture " + culture.Name);
            }
        }
    }
}
