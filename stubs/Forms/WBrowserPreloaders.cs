// Stand-in for the maker's forms library (iwForms): preloads the work pane and tracker pane controls so they open at once.
using System;
using System.Collections.Generic;
using daldaTia.IWInterfaces;

namespace iwForms
{
    public class WBrowserPreloaders
    {
        private readonly Dictionary<EBrowserPreloaderTypes, WBrowserPreloader> m_preloaders = new Dictionary<EBrowserPreloaderTypes, WBrowserPreloader>();

        private WBrowserPreloaders(EBrowserPreloaderTypes types)
        {
            if ((types & EBrowserPreloaderTypes.WorkPane) != 0)
                m_preloaders[EBrowserPreloaderTypes.WorkPane] = new WBrowserPreloader(EBrowserPreloaderTypes.WorkPane);
            if ((types & EBrowserPreloaderTypes.TrackerPane) != 0)
                m_preloaders[EBrowserPreloaderTypes.TrackerPane] = new WBrowserPreloader(EBrowserPreloaderTypes.TrackerPane);
        }

        public static WBrowserPreloaders Instance { get; private set; }

        public static void CreateInstance(EBrowserPreloaderTypes types)
        {
            Instance?.DisablePreloading(EBrowserPreloaderTypes.eBoth);
            Instance = new WBrowserPreloaders(types);
        }

        public IWBrowserPreloader GetPreloader(EBrowserPreloaderTypes type)
        {
            WBrowserPreloader preloader;
            return m_preloaders.TryGetValue(type, out preloader) ? preloader : null;
        }

        public void Load(IWDaldaTiaServer server, EBrowserPreloaderTypes types)
        {
            foreach (var preloader in Selected(types))
                preloader.Load(server);
        }

        public void DisablePreloading(EBrowserPreloaderTypes types)
        {
            foreach (var preloader in Selected(types))
                preloader.Disable();
        }

        internal WWorkPaneUserControl TakePreloaded(EBrowserPreloaderTypes type)
        {
            WBrowserPreloader preloader;
            return m_preloaders.TryGetValue(type, out preloader) ? preloader.Take() : null;
        }

        private List<WBrowserPreloader> Selected(EBrowserPreloaderTypes types)
        {
            var list = new List<WBrowserPreloader>();
            foreach (var kv in m_preloaders)
            {
                if ((types & kv.Key) != 0)
                    list.Add(kv.Value);
            }
            return list;
        }
    }

    internal class WBrowserPreloader : IWBrowserPreloader
    {
        private readonly EBrowserPreloaderTypes m_type;
        private WWorkPaneUserControl m_control;
        private bool m_disabled;

        public event EventHandler<string> PreloadingComplete;

        public WBrowserPreloader(EBrowserPreloaderTypes type)
        {
            m_type = type;
        }

        public void Load(IWDaldaTiaServer server)
        {
            if (m_disabled || server == null)
                return;
            if (m_control == null || m_control.IsDisposed)
                m_control = m_type == EBrowserPreloaderTypes.TrackerPane ? new WTrackerPaneUserControl() : new WWorkPaneUserControl();
            string url = server.Url;
            m_control.ShowPage(url, server.Token);
            PreloadingComplete?.Invoke(this, url);
        }

        public WWorkPaneUserControl Take()
        {
            var control = m_control;
            m_control = null;
            return control != null && !control.IsDisposed ? control : null;
        }

        public void Disable()
        {
            m_disabled = true;
            m_control?.Dispose();
            m_control = null;
        }
    }
}
