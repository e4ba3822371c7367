/*
 * Turns the Outlook Application's Quit event into a plain ApplicationExit event that subscribers
 * can hook without the COM event interface. CreateInstance builds the wrapper and hooks Quit at
 * once. The wrapper keeps the application only until DetachEvents; after that, Application returns
 * null.
 */
using Outlook = Microsoft.Office.Interop.Outlook;

namespace teldeRa
{
    public static class OutlookObjectWrappers
    {
        /// <summary>
        /// Hooks the application's Quit event and raises ApplicationExit for it. DetachEvents
        /// unhooks it again; calling it twice is harmless.
        /// </summary>
        public class ApplicationWrapper
        {
            public delegate void OnExit();

            public event OnExit ApplicationExit;

            private Outlook.Application m_application;

            /// <summary>
            /// Protected, so instances come from CreateInstance or a subclass; with a null app
            /// nothing is hooked, and a later DetachEvents does nothing.
            /// </summary>
            protected ApplicationWrapper(Outlook.Application app)
            {
                m_application = app;
                // The cast to the events interface is needed because Application also has a Quit
                // method, which hides the event of the same name.
                if (m_application != null)
                {
                    ((Outlook.ApplicationEvents_11_Event)m_application).Quit += Application_Quit;
                }
            }

            public static ApplicationWrapper CreateInstance(Outlook.Application app)
            {
                return new ApplicationWrapper(app);
            }

            public Outlook.Application Application
            {
                get { return m_application; }
            }

            public void DetachEvents()
            {
                if (m_application != null)
                {
                    ((Outlook.ApplicationEvents_11_Event)m_application).Quit -= Application_Quit;
                    m_application = null;
                }
            }

            private void Application_Quit()
            {
                // With no subscribers, Quit passes without raising anything.
                ApplicationExit?.Invoke();
            }
        }
    }
}
