/*
 * Tracks Outlook inspector windows that show mail items and keeps a MailItemWrapper for each one,
 * keyed by the mail item's hash code. Initialize must run first: it stores the Inspectors
 * collection, subscribes to new inspectors, and creates a one-second timer. That timer is started
 * only by OnNewInspectorDisplayed, and only when configuration enables the check. On each tick the
 * timer stops itself, then initializes the active inspector unless a custom task pane holding an
 * EmmTaskPaneUserControl is already attached to that window. Lookups return null when no wrapper
 * is registered for an item's hash.
 */
using System;
using System.Collections.Generic;

using System.Linq;

using Microsoft.Office.Interop.Outlook;
using System.Windows;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;
using System.Runtime.Serialization.Json;
using daldaTia.Utilities;
using daldaTia.Common.Common;
using daldaTia.Common.Properties;
using daldaTia.iwObjects;

using daldaTia.APP;



namespace teldeRa
{
    public static class InspectorManager
    {
        private static Inspectors m_inspectors = null;
        /// <summary>
        /// Keyed by GetHashCode of the mail item object. A later lookup finds the wrapper only when
        /// the object it is given yields the same hash.
        /// </summary>
        private static Dictionary<int, MailItemWrapper> m_mailitems = new Dictionary<int, MailItemWrapper>();
        private static System.Windows.Forms.Timer m_inspectorTimer = null;

        public static void Initialize(Inspectors inspectors)
        {
            m_inspectors = inspectors;
            m_inspectors.NewInspector += Inspectors_NewInspector;
            // A Windows Forms timer, so ticks run on the UI thread. It is created stopped.
            m_inspectorTimer = new System.Windows.Forms.Timer { Interval = 1000 };
            m_inspectorTimer.Tick += CheckInspectorEMMToolbar;
        }

        /// <summary>
        /// Either field may still be null. The timer is also disposed and cleared, so the
        /// null-conditional calls in OnNewInspectorDisplayed become no-ops.
        /// </summary>
        public static void DetachEvents()
        {
            if (m_inspectors != null)
            {
                m_inspectors.NewInspector -= Inspectors_NewInspector;
            }
            if (m_inspectorTimer != null)
            {
                m_inspectorTimer.Stop();
                m_inspectorTimer.Tick -= CheckInspectorEMMToolbar;
                m_inspectorTimer.Dispose();
                m_inspectorTimer = null;
            }
        }

        static void Inspectors_NewInspector(object Inspector)
        {
            Microsoft.Office.Interop.Outlook.Inspector inspector = Inspector as Microsoft.Office.Interop.Outlook.Inspector;
            if (inspector != null)
            {
                InitializeInspector(inspector);
            }
        }

        //To run inline response this wrapper instance is used
        public static MailItemWrapper GetActiveInspectorWrapper()
        {
            MailItemWrapper tempWrapper = null;
            // Requires Initialize to have run. A missing active inspector, or a current item that
            // is not a mail item, yields null here.
            Microsoft.Office.Interop.Outlook.MailItem mailItem = m_inspectors.Application.ActiveInspector()?.CurrentItem as Microsoft.Office.Interop.Outlook.MailItem;
            if (mailItem != null)
            {
                int index = mailItem.GetHashCode();
                if (m_mailitems.ContainsKey(index))
                {
                    tempWrapper = m_mailitems[index];
                }

            }

            return tempWrapper;
        }


        /// <summary>
        /// Appointment and meeting items are skipped. Other non-mail items get no wrapper but are
        /// still released. A new wrapper replaces any existing entry with the same hash. Exceptions
        /// are logged as warnings.
        /// </summary>
        private static void InitializeInspector(Object Inspector)
        {
            Log.TraceEnter();
            try
            {
                Microsoft.Office.Interop.Outlook.Inspector inspector = Inspector as Microsoft.Office.Interop.Outlook.Inspector;

                if (inspector != null)
                {
                    object item = inspector?.CurrentItem;

                    if (item != null)
                    {
                        // Exclude MeetingItem (as it derives from MailItem).

                        if (item is Microsoft.Office.Interop.Outlook.AppointmentItem ||
                            item is Microsoft.Office.Interop.Outlook.MeetingItem)
                        {
                            return;
                        }

                        Microsoft.Office.Interop.Outlook.MailItem mailItem = item as Microsoft.Office.Interop.Outlook.MailItem;
                        if (mailItem != null) //to exclude contacts
                        {
                            MailItemWrapper tmp = new MailItemWrapper(inspector);
                            tmp.Initialize();

                            // Initialize runs before the wrapper is stored, so a failure inside it
                            // leaves no entry.
                            m_mailitems[mailItem.GetHashCode()] = tmp;
                        }
                        Marshal.ReleaseComObject(item);

                    }
                }
            }
            catch (System.Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.Warning, ex, "Inspectors_NewInspector");
            }
            Log.TraceExit();
        }

        public static MailItemWrapper GetMailItemWrapper(object OutlookMailItem)
        {
            MailItemWrapper rval = null;
            Microsoft.Office.Interop.Outlook.MailItem item = OutlookMailItem as Microsoft.Office.Interop.Outlook.MailItem;

            if (item != null && m_mailitems.ContainsKey(item.GetHashCode()))
            {
                rval = m_mailitems[item.GetHashCode()];
            }
            return rval;
        }

        /// <summary>
        /// Sets the value to null instead of removing the key. ContainsKey stays true, so both
        /// lookup methods return null for this id afterwards.
        /// </summary>
        public static void RemoveMailItemFromCollection(int id)
        {
            if (m_mailitems.ContainsKey(id))
            {
                m_mailitems[id] = null;
                //email item is sent or discarded
            }
        }

        public static void InitializeExistingInspectors()
        {
            if (m_inspectors != null && m_inspectors.Count > 0)
            {

                // Runs every open inspector through the same path as a newly opened one.
                foreach (Microsoft.Office.Interop.Outlook.Inspector inspector in m_inspectors)
                {
                    //make sure all the inspectors are added in the custom inspector dictionary
                    //like mailitems and pin the inspector
                    InitializeInspector(inspector);
                }
            }
        }

        /// <summary>
        /// Restarts the timer that checks whether the EMM toolbar
        /// is loaded into the active inspector, when that check is enabled
        /// </summary>
        public static void OnNewInspectorDisplayed()
        {
            // Stopping first makes a running countdown restart from the full interval.
            m_inspectorTimer?.Stop();

            if (pelveVioEMMCommon.ConfigFileReader.CheckInspectorEMMToolbar)
            {
                //we should have active inspector set
                m_inspectorTimer?.Start();
            }


        }
        private static void CheckInspectorEMMToolbar(object sender, EventArgs e)
        {

            Log.TraceEnter();
            try
            {
                ((System.Windows.Forms.Timer)sender).Stop();
                if (m_inspectors != null && m_inspectors.Count > 0)
                {

                    Microsoft.Office.Interop.Outlook.Inspector inspector = m_inspectors.Application.ActiveInspector();

                    foreach (Microsoft.Office.Tools.CustomTaskPane taskPane in CustomTaskPanes.Instance)
                    {
                        // A pane is matched by comparing its window with the active inspector.
                        if (taskPane.Window == inspector && (taskPane.Control is EmmTaskPaneUserControl))
                        {
                            Log.TraceExit("EmmTaskPaneUserControl already created!");
                            return;
                        }
                    }

                    // Reached when no matching pane exists, so the active inspector is initialized
                    // again, which replaces its wrapper.
                    InitializeInspector(inspector);
                }




            }
            catch (System.Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.Warning, ex, "CheckInspectorEMMToolbar");

            }

            Log.TraceExit("EmmTaskPaneUserControl created!");
        }
    }
}
