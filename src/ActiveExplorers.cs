/*
 * Keeps one lazily created registry of explorer wrappers, whose static members return null, zero
 * or IntPtr.Zero until Initialize has run. Initialize subscribes to NewExplorer before wrapping
 * the explorers already open, and both paths go through Add. After that, each wrapper's own
 * activate and close events decide which wrapper is current and when it is removed. Every read or
 * write of the dictionary takes a lock on it, and enumeration works on a copy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Outlook = Microsoft.Office.Interop.Outlook;
using daldaTia.iwObjects;
using daldaTia.Utilities;

namespace teldeRa
{
    /// <summary>
    /// The open explorers: one ExplorerWrapper for each, keyed by its window handle (as int). New
    /// explorers are wrapped when Outlook opens them, and a wrapper is dropped and disposed when
    /// its explorer closes; when the last one closes OnLastExplorerClosed is raised. The instance
    /// enumerates the wrappers.
    /// </summary>
    public class ActiveExplorers : IEnumerable<KeyValuePair<int, ExplorerWrapper>>
    {
        public delegate void LastExplorerClosedHandler(object sender, EventArgs args);

        /// <summary>
        /// Static, but raised by the instance, and only when a close leaves the dictionary empty.
        /// </summary>
        public static event LastExplorerClosedHandler OnLastExplorerClosed;

        /// <summary>
        /// Stays null until Initialize; every static accessor checks it first.
        /// </summary>
        private static ActiveExplorers s_instance;

        private readonly Dictionary<int, ExplorerWrapper> m_wrappers = new Dictionary<int, ExplorerWrapper>();
        /// <summary>
        /// Set by the first Add and by each activation, and cleared when that wrapper closes.
        /// </summary>
        private ExplorerWrapper m_current;

        private ActiveExplorers()
        {
        }

        public static ActiveExplorers Instance
        {
            get { return s_instance; }
        }

        /// <summary>
        /// Wraps the explorers already open and every one opened later.
        /// </summary>
        public static void Initialize(Outlook.Explorers explorers)
        {
            // A second call or a null collection does nothing, so NewExplorer is subscribed at
            // most once.
            if (s_instance != null || explorers == null)
                return;
            // Assigned before the loop because Add's duplicate check goes through the static
            // GetExplorerWrapper, which returns null while s_instance is null.
            s_instance = new ActiveExplorers();
            ((Outlook.ExplorersEvents_Event)explorers).NewExplorer += s_instance.Explorers_NewExplorer;
            foreach (Outlook.Explorer explorer in explorers)
            {
                s_instance.Add(explorer);
            }
        }

        public static int Count
        {
            get
            {
                if (s_instance == null)
                    return 0;
                lock (s_instance.m_wrappers)
                {
                    return s_instance.m_wrappers.Count;
                }
            }
        }

        /// <summary>
        /// The wrapper of the explorer that was activated last, or of Outlook's active explorer.
        /// </summary>
        public static ExplorerWrapper CurrentExplorerWrapper
        {
            get
            {
                if (s_instance == null)
                    return null;
                if (s_instance.m_current != null)
                    return s_instance.m_current;
                // Used only when no wrapper is current. This gives null if Outlook's active
                // explorer was never wrapped.
                Outlook.Explorer active = OutlookApplication.Instance?.ActiveExplorer();
                return active != null ? GetExplorerWrapper(active) : null;
            }
        }

        public static ExplorerWrapper GetExplorerWrapper(object explorer)
        {
            if (s_instance == null || explorer == null)
                return null;
            lock (s_instance.m_wrappers)
            {
                foreach (ExplorerWrapper wrapper in s_instance.m_wrappers.Values)
                {
                    // Compared by reference, so only the very object that was wrapped matches.
                    if (ReferenceEquals(wrapper.Explorer, explorer))
                        return wrapper;
                }
            }
            return null;
        }

        public static IntPtr GetActiveExplorerWindowHandle()
        {
            return CurrentExplorerWrapper?.Handle ?? IntPtr.Zero;
        }

        public ExplorerWrapper GetExplorer(int explorerHandle)
        {
            lock (m_wrappers)
            {
                ExplorerWrapper wrapper;
                return m_wrappers.TryGetValue(explorerHandle, out wrapper) ? wrapper : null;
            }
        }

        private void Explorers_NewExplorer(Outlook.Explorer explorer)
        {
            Add(explorer);
        }

        private void Add(Outlook.Explorer explorer)
        {
            try
            {
                // An explorer met both in Initialize's loop and through NewExplorer is wrapped
                // once.
                if (GetExplorerWrapper(explorer) != null)
                    return;
                var wrapper = new ExplorerWrapper(explorer);
                wrapper.OnExplorerClosed += Wrapper_OnExplorerClosed;
                wrapper.OnExplorerActivate += Wrapper_OnExplorerActivate;
                lock (m_wrappers)
                {
                    // Assigning through the indexer replaces a wrapper with the same ID instead of
                    // throwing.
                    m_wrappers[wrapper.ID] = wrapper;
                }
                // The first wrapper added stays current until an activation changes it.
                if (m_current == null)
                {
                    m_current = wrapper;
                }
            }
            catch (Exception ex)
            {
                // The failure is logged and not rethrown, so the caller's loop or the event goes
                // on.
                WProdCloudLog.PublishException(ExceptionType.Exception, ex, "ActiveExplorers.Add");
            }
        }

        private void Wrapper_OnExplorerActivate(object source, EventArgs e)
        {
            // A source that is not an ExplorerWrapper sets the current wrapper to null.
            m_current = source as ExplorerWrapper;
        }

        private void Wrapper_OnExplorerClosed(object source, EventArgs e)
        {
            var wrapper = source as ExplorerWrapper;
            if (wrapper == null)
                return;
            int nLeft;
            lock (m_wrappers)
            {
                m_wrappers.Remove(wrapper.ID);
                // The count is read inside the same lock as the removal, so it is the count right
                // after this close.
                nLeft = m_wrappers.Count;
            }
            if (m_current == wrapper)
            {
                m_current = null;
            }
            // Handlers are removed before Dispose so the disposed wrapper keeps no reference to
            // this instance.
            wrapper.OnExplorerClosed -= Wrapper_OnExplorerClosed;
            wrapper.OnExplorerActivate -= Wrapper_OnExplorerActivate;
            wrapper.Dispose();

            if (nLeft == 0)
            {
                OnLastExplorerClosed?.Invoke(this, EventArgs.Empty);
            }
        }

        public IEnumerator<KeyValuePair<int, ExplorerWrapper>> GetEnumerator()
        {
            List<KeyValuePair<int, ExplorerWrapper>> copy;
            lock (m_wrappers)
            {
                // Enumerates a copy taken under the lock, so adds or closes during enumeration
                // don't affect it.
                copy = new List<KeyValuePair<int, ExplorerWrapper>>(m_wrappers);
            }
            return copy.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
