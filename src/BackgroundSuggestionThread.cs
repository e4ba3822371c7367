using daldaTia.Utilities;
using pelveVioEMMCommon;
using System;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Outlook = Microsoft.Office.Interop.Outlook;

namespace teldeRa
{
    /// <summary>
    /// The explorer's suggestion worker, the twin of the per-window MailItemSuggestionThread. The
    /// explorer sets the selected item's entry ID (and, after a folder switch, its store ID) and
    /// the toolbar to fill, then signals s_waitSuggestionBackground; the worker opens the item,
    /// asks the suggestion database by subject, then conversation, then participants, and pushes
    /// the result to the toolbar.
    /// </summary>
    public static class BackgroundSuggestionThread
    {
        public enum EventTypes
        {
            eStop,
            eSuggestion,
            eEventCount
        }

        private static Thread s_bgsThread = null;

        // The explorer locks on this value while it replaces it, so it must never be null.
        public static volatile string m_sEntryid = string.Empty;

        // Null until the explorer passes a store; it is passed again only after a folder switch.
        public static volatile string m_storeid = null;

        public static volatile bool m_bFolderSwitch = false;

        public static volatile EmmTaskPaneUserControl m_taskpaneusercontrol = null;

        public static AutoResetEvent s_waitSuggestionBackground { get; private set; }

        public static AutoResetEvent s_waitStopEvent { get; private set; }

        /// <summary>
        /// Starts the worker once; later calls do nothing. The events exist before the thread
        /// starts, because DoWork copies them into its wait array on entry.
        /// </summary>
        public static void Start()
        {
            Log.TraceEnter();

            if (ConfigFileReader.DisableDefaultSuggestion == 1)
            {
                Log.Debug("BackgroundSuggestionThread::Start - DisableDefaultSuggestion is set to 1");
                Log.TraceExit();
                return;
            }
            if (s_bgsThread == null)
            {
                s_waitStopEvent = new AutoResetEvent(false);
                s_waitSuggestionBackground = new AutoResetEvent(false);

                s_bgsThread = new Thread(DoWork);
                s_bgsThread.IsBackground = true;
                s_bgsThread.Priority = ThreadPriority.Normal;
                s_bgsThread.Start();
            }
            Log.TraceExit();
        }

        private static void DoWork()
        {
            Log.TraceEnter();
            // The order follows EventTypes, so a pending stop wins over a suggestion signal.
            WaitHandle[] eventArray = new WaitHandle[(int)EventTypes.eEventCount];
            eventArray[(int)EventTypes.eStop] = s_waitStopEvent;
            eventArray[(int)EventTypes.eSuggestion] = s_waitSuggestionBackground;

            // Subject first, then conversation, then participants: the first that finds anything
            // decides, as in MailItemSuggestionThread.
            ISuggestor[] suggestors = new ISuggestor[] { new SubjectSuggestor(), new ConversationSuggestor(), new ActorSuggestor() };
            string sStoreID = null;

            try
            {
                while (true)
                {
                    try
                    {
                        Log.Debug("BackgroundSuggestionThread - Waiting for an event...........");
                        int eventFired = WaitHandle.WaitAny(eventArray);

                        if (eventFired == (int)EventTypes.eStop)
                        {
                            // After a stop the explorer finds no event to signal.
                            s_waitSuggestionBackground = null;
                            break;
                        }

                        string sEntryID = m_sEntryid;
                        if (m_bFolderSwitch)
                        {
                            m_bFolderSwitch = false;
                            sStoreID = m_storeid;
                        }
                        EmmTaskPaneUserControl oUserControl = m_taskpaneusercontrol;
                        iwovEFSWrapper oSuggestionDB = Globals.SuggestionDB;
                        if (string.IsNullOrEmpty(sEntryID) || oUserControl == null || oSuggestionDB == null)
                        {
                            continue;
                        }

                        Hashtable[] htResults = null;
                        Hashtable oSuggestion = new Hashtable();
                        string strFolderPath = "";
                        bool bStopped = false;
                        bool bSuperseded = false;

                        using (SelectedItem oItem = SelectedItem.Open(sEntryID, sStoreID))
                        {
                            if (oItem == null)
                            {
                                Log.Debug("BackgroundSuggestionThread - item not found: " + sEntryID);
                                continue;
                            }

                            foreach (ISuggestor oSuggestor in suggestors)
                            {
                                // Polled between the lookups, so nothing is pushed once a stop is
                                // requested or another item has been selected meanwhile.
                                if (s_waitStopEvent.WaitOne(0))
                                {
                                    bStopped = true;
                                    break;
                                }
                                if (!string.Equals(sEntryID, m_sEntryid, StringComparison.Ordinal))
                                {
                                    bSuperseded = true;
                                    break;
                                }

                                Log.Debug("BackgroundSuggestionThread - suggesting by " + oSuggestor.Name);
                                strFolderPath = "";
                                htResults = oSuggestor.GetSuggestion(oSuggestor.GetSuggestionProperty(oItem), oSuggestionDB, ref oSuggestion, ref strFolderPath);
                                if (htResults != null && htResults.Length != 0)
                                {
                                    break;
                                }
                            }
                        }

                        if (bStopped)
                        {
                            s_waitSuggestionBackground = null;
                            break;
                        }
                        if (bSuperseded || !string.Equals(sEntryID, m_sEntryid, StringComparison.Ordinal))
                        {
                            continue;
                        }

                        // Also called with no result, so the toolbar does not keep the previous
                        // item's suggestions.
                        SetSuggestionAndLocation(oUserControl, oSuggestion, htResults, strFolderPath);
                    }
                    catch (Exception ex)
                    {
                        // A failed pass is logged and the loop waits again.
                        Log.PublishException(ExceptionType.Unhandled, ex, "BackgroundSuggestionThread-1");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.PublishException(ExceptionType.Unhandled, ex, "BackgroundSuggestionThread-2");
            }

            Log.Info("BackgroundSuggestionThread: terminating gracefully.");
            Log.TraceExit();
        }

        private static void SetSuggestionAndLocation(EmmTaskPaneUserControl oUserControl, Hashtable oSuggestion, Hashtable[] htResults, string strFolderPath)
        {
            Log.Debug("BackgroundSuggestionThread::SetSuggestionAndLocation");

            oUserControl.m_oSegmentLogging.ResetValues();
            oUserControl.m_oSegmentLogging.m_bEmailFilingSuggestionLove = htResults != null && htResults.Length != 0;

            oUserControl.SetSuggestions(oSuggestion, htResults);
            oUserControl.SetFilingLocation(strFolderPath);
        }

        /// <summary>
        /// The selected item, read through the Outlook session, as the suggestors read a mail.
        /// </summary>
        private sealed class SelectedItem : IMailItemWrapper
        {
            private const int MaxActors = 4;

            private object m_oRawItem;
            private OutlookItem m_oItem;

            private SelectedItem(object oRawItem)
            {
                m_oRawItem = oRawItem;
                m_oItem = new OutlookItem(oRawItem);
            }

            /// <summary>
            /// Null when there is no session or the item cannot be opened.
            /// </summary>
            public static SelectedItem Open(string sEntryID, string sStoreID)
            {
                Outlook.NameSpace oNamespace = MAPISession.GetNamespace() as Outlook.NameSpace;
                if (oNamespace == null)
                {
                    return null;
                }
                object oRawItem;
                try
                {
                    oRawItem = string.IsNullOrEmpty(sStoreID) ? oNamespace.GetItemFromID(sEntryID) : oNamespace.GetItemFromID(sEntryID, sStoreID);
                }
                catch (COMException ex)
                {
                    Log.Debug("BackgroundSuggestionThread - GetItemFromID failed: " + ex.Message);
                    return null;
                }
                return oRawItem == null ? null : new SelectedItem(oRawItem);
            }

            public bool Sent
            {
                get { return m_oItem.Sent; }
            }

            public string GetSubject()
            {
                return m_oItem.Subject ?? string.Empty;
            }

            public string GetConversationIndexEx()
            {
                return m_oItem.ConversationIndex ?? string.Empty;
            }

            /// <summary>
            /// For an unsent item (a draft) the sender is the user, so only the recipients count;
            /// the first four, separated by ';'.
            /// </summary>
            public string GetActors()
            {
                return JoinActors(GetRecipientAddresses());
            }

            /// <summary>
            /// For a sent or received item: the sender, then the recipients; the first four.
            /// </summary>
            public string GetActorsEx()
            {
                var actors = new List<string>();
                actors.Add(m_oItem.SenderSMTPAddress);
                actors.AddRange(GetRecipientAddresses());
                return JoinActors(actors);
            }

            public string GetToAddresses()
            {
                return (m_oRawItem as Outlook.MailItem)?.To ?? string.Empty;
            }

            private List<string> GetRecipientAddresses()
            {
                var addresses = new List<string>();
                Outlook.Recipients recipients = (m_oRawItem as Outlook.MailItem)?.Recipients;
                if (recipients == null)
                {
                    return addresses;
                }
                for (int i = 1; i <= recipients.Count; i++)
                {
                    addresses.Add(recipients[i]?.Address);
                }
                return addresses;
            }

            private static string JoinActors(List<string> actors)
            {
                var distinct = new List<string>();
                foreach (string actor in actors)
                {
                    if (string.IsNullOrEmpty(actor))
                    {
                        continue;
                    }
                    if (!distinct.Exists(x => string.Equals(x, actor, StringComparison.OrdinalIgnoreCase)))
                    {
                        distinct.Add(actor);
                    }
                    if (distinct.Count == MaxActors)
                    {
                        break;
                    }
                }
                return string.Join(";", distinct);
            }

            public void Dispose()
            {
                if (m_oRawItem != null && Marshal.IsComObject(m_oRawItem))
                {
                    Marshal.ReleaseComObject(m_oRawItem);
                }
                m_oRawItem = null;
                m_oItem = null;
            }
        }
    }
}
