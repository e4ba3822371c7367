/*
 * Runs one background worker per mail item that finds filing suggestions and pushes them to the
 * task pane control. StartSuggestionThread creates three auto-reset events and the thread once;
 * callers then wake the worker by setting those events through the public properties, which stay
 * null until the start call. On each wake-up DoWork reads the item's subject and conversation
 * index, queries by subject, falls back to conversation, then to actors, and hands the results and
 * folder path to SetSuggestionAndLocation. The m_oSuggestion table is passed by ref into every
 * query and then to the control. The stop event is polled between steps so that a stop during a
 * pass ends the thread before the control is updated.
 */
using Interop.IMANMAPI;
using daldaTia.Utilities;
using pelveVioEMMCommon;
using System;
using System.Threading;
using System.Collections;
using daldaTia.AddInCommon;
using System.Linq;

namespace teldeRa
{
    public class MailItemSuggestionThread : IDisposable
    {
        /// <summary>
        /// Set with an `as` cast, so an argument of another type leaves this null and every getter
        /// below returns null.
        /// </summary>
        private MailItemWrapper m_oMailItemWrapper = null;
        private EmmTaskPaneUserControl m_emmUserControl = null;
        /// <summary>
        /// Non-null after the first start, which makes later StartSuggestionThread calls do
        /// nothing.
        /// </summary>
        protected Thread m_bgsfThread;
        /// <summary>
        /// Filled by reference in each iwovWQ query on the worker thread, then handed to
        /// SetSuggestions alongside the result array.
        /// </summary>
        private Hashtable m_oSuggestion = new Hashtable();
        /// <summary>
        /// The three events are created in StartSuggestionThread, so setting one before that call
        /// hits a null property.
        /// </summary>
        public AutoResetEvent m_waitSuggestionBackground { get; set; }
        public AutoResetEvent m_waitStopEvent { get; set; }
        public AutoResetEvent m_waitPropertyChanged { get; set; }
        private bool bDisposed = false;

        public bool Sent { get; set; }
        public bool CloseEventRaised { get; set; }

        /// <summary>
        /// Values are the indices of the WaitAny array; eEventCount (3) is its size. WaitAny
        /// reports the lowest signaled index, so stop beats suggestion, which beats
        /// property-changed.
        /// </summary>
        public enum EventTypes
        {
            eStop,
            eSuggestion,
            ePropertyChanged,
            eEventCount
        }

        public MailItemSuggestionThread(object oMailItemWrapper, object oEMMUserControl)
        {
            CloseEventRaised = false;
            m_oMailItemWrapper = oMailItemWrapper as MailItemWrapper;
            m_emmUserControl = oEMMUserControl as EmmTaskPaneUserControl;
        }

        public string GetSubject()
        {
            return m_oMailItemWrapper?.GetSubject();
        }

        public string GetConversationIndexEx()
        {
            return m_oMailItemWrapper?.GetConversationIndexEx();
        }

        public string GetActors()
        {
            return m_oMailItemWrapper?.GetActors();
        }

        public string GetActorsEx()
        {
            return m_oMailItemWrapper?.GetActorsEx();
        }

        public string ToAddresses()
        {
            return m_oMailItemWrapper?.GetToAddresses();
        }

        /// <summary>
        /// Any exception from Dispose is swallowed so the finalizer never throws.
        /// </summary>
        ~MailItemSuggestionThread()
        {
            try
            {
                Dispose();
                return;
            }
            catch
            {

            }
        }

        /// <summary>
        /// bPropertyChange only picks the thread priority: Highest when true, Normal otherwise.
        /// </summary>
        public void StartSuggestionThread(bool bPropertyChange = false)
        {
            Log.TraceEnter();

            // When this setting is 1, no events or thread are created at all.
            if (ConfigFileReader.DisableDefaultSuggestion == 1)
            {
                Log.Debug("MailItemSuggestionThread::StartSuggestionThread - DisableDefaultSuggestion is set to 1");
                Log.TraceExit();
                return;
            }
            if (m_bgsfThread == null)
            {
                // The events are created before the thread starts so DoWork builds its wait array
                // from non-null handles.
                m_waitStopEvent = new AutoResetEvent(false);
                m_waitSuggestionBackground = new AutoResetEvent(false);
                m_waitPropertyChanged = new AutoResetEvent(false);

                m_bgsfThread = new Thread(DoWork);
                if(bPropertyChange)
                {
                    m_bgsfThread.Priority = ThreadPriority.Highest;
                }
                else
                {
                    m_bgsfThread.Priority = ThreadPriority.Normal;
                }
                m_bgsfThread.Start();
            }
            Log.TraceExit();
        }

        private void DoWork()
        {
            Log.TraceEnter();
            iwovEFSWrapper iwovWQ;
            Hashtable[] htResults = null;
            string strFolderPath = "";
            var bPropertyChange = false;
            // Slots follow the EventTypes values, which is what lets the WaitAny result be
            // compared with them.
            WaitHandle[] eventArray = new WaitHandle[(int)EventTypes.eEventCount];
            eventArray[(int)EventTypes.eStop] = m_waitStopEvent;
            eventArray[(int)EventTypes.eSuggestion] = m_waitSuggestionBackground;
            eventArray[(int)EventTypes.ePropertyChanged] = m_waitPropertyChanged;

            try
            {
                iwovWQ = new iwovEFSWrapper();
                // If creating or initializing the wrapper throws, the outer catch handles it and
                // the thread ends without serving any event.
                iwovWQ.Initialize(MAPISession.DefaultStoreOwnerSmtpAddress, null);
                while (true)
                {
                    try
                    {
                        Log.Debug("MailItemSuggestionThread - Waiting for an event...........");
                        int eventFired;
                        // Blocks with no timeout; auto-reset events clear as they are consumed, so
                        // one Set gives one pass.
                        eventFired = WaitHandle.WaitAny(eventArray);

                        if (eventFired == (int)EventTypes.eStop)
                        {
                            m_waitSuggestionBackground = null;
                            break;
                        }
                        else if(eventFired == (int)EventTypes.ePropertyChanged)
                        {
                            // Nothing resets this flag, so once set it holds for every later pass,
                            // including suggestion-only wake-ups.
                            bPropertyChange = true;
                        }

                        Log.Debug("MailItemSuggestionThread::GetSuggestionThread Read MailItem information");

                        // Cleared so a path from the previous pass is not reused if the queries
                        // below do not fill it.
                        strFolderPath = "";
                        string subject = GetSubject();
                        string conversationIndex = GetConversationIndexEx();

                        // WaitOne(0) polls without blocking; on an auto-reset event it also
                        // consumes the signal before the break.
                        if (m_waitStopEvent.WaitOne(0))
                            break;
                        if(bPropertyChange)
                        {
                            string recepient = ToAddresses();
                            Log.Debug("MailItemSuggestionThread::GetSuggestionThread 1: " + recepient);
                            // With no recipients the filing location is cleared and the lookups
                            // are skipped.
                            if (string.IsNullOrEmpty(recepient))
                            {
                                SetLocation("");
                                continue;
                            }
                        }
                        if (m_waitStopEvent.WaitOne(0))
                            break;
                        Log.Debug("MailItemSuggestionThread::GetSuggestionThread 2: ");
                        htResults = iwovWQ.GetFilingSuggestionUsingSubject(subject,  ref m_oSuggestion, ref strFolderPath);
                        // Conversation lookup runs only when the subject lookup returns null or an
                        // empty array.
                        if (htResults == null || htResults.Count() == 0)
                        { 
                            htResults = iwovWQ.GetFilingSuggestionUsingConversation(conversationIndex, ref m_oSuggestion, ref strFolderPath); 
                        }
                        // Any subject or conversation result ends the pass here, so actor lookup
                        // is skipped.
                        if (htResults != null && htResults.Any())
                        {
                            Log.Debug ("MailItemSuggestionThread::GetSuggestionThread 3");
                            SetSuggestionAndLocation(htResults, strFolderPath);
                            continue;
                        }

                        if (m_waitStopEvent.WaitOne(0))
                            break;

                        Log.Debug("MailItemSuggestionThread::GetSuggestionThread 4");
                        string strFirstFourActors;
                        // Sent selects which actors string the wrapper supplies.
                        if (!Sent)
                        {
                            strFirstFourActors = GetActors();
                        }
                        else
                        {
                            strFirstFourActors = GetActorsEx();
                        }

                        if (m_waitStopEvent.WaitOne(0))
                            break;

                        Log.Debug("MailItemSuggestionThread::GetSuggestionThread 5");

                        htResults = iwovWQ.GetFilingSuggestionUsingActors(strFirstFourActors, ref m_oSuggestion, ref strFolderPath);
                        if (m_waitStopEvent.WaitOne(0))
                            break; 
                        
                        // Passed on even when null or empty; SetSuggestionAndLocation then records
                        // false and still sets the location.
                        SetSuggestionAndLocation(htResults, strFolderPath);
                    }
                    catch (Exception ex)
                    {
                        // Catching here keeps the loop alive, so one failed pass does not end the
                        // thread.
                        Log.PublishException(ExceptionType.Unhandled, ex, "GetSuggestionThread-1");
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached only for failures outside the loop body, which end the thread.
                Log.PublishException(ExceptionType.Unhandled, ex, "GetSuggestionThread-2");
            }

            Log.Info("MailItemSuggestionThread::GetSuggestionThread thread: terminating gracefully.");
           Log.TraceExit();
        }

        private void SetLocation(string strFolderPath)
        {
            // The location is set only when FileToChecked is true; a null control counts as false.
            if (m_emmUserControl?.FileToChecked ?? false)
                m_emmUserControl?.SetFilingLocation(strFolderPath);
        }

        private void SetSuggestionAndLocation(Hashtable[] htResults, string strFolderPath)
        {
            Log.Debug("MailItemWrapper::GetSuggestion SetSuggestion................");

            if (m_emmUserControl != null)
            {
                // Values are reset before the flag is written, so each pass starts from fresh
                // logging state.
                m_emmUserControl.m_oSegmentLogging.ResetValues();

                // For example, an empty array from the actors lookup sets the flag to false, while
                // one Hashtable sets it to true.
                if (htResults != null && htResults.Length != 0)
                {
                    m_emmUserControl.m_oSegmentLogging.m_bEmailFilingSuggestionLove = true;
                }
                else
                {
                    m_emmUserControl.m_oSegmentLogging.m_bEmailFilingSuggestionLove = false;
                }

                // Suggestions are applied before the folder path.
                m_emmUserControl.SetSuggestions(m_oSuggestion, htResults);
                m_emmUserControl.SetFilingLocation(strFolderPath);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// bDisposed makes repeat calls no-ops; the only release is the control reference, so later
        /// SetLocation and SetSuggestionAndLocation calls skip the control.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && (!bDisposed))
            {
                m_emmUserControl = null;

                bDisposed = true;
            }
        }

        /// <summary>
        /// Skips null and swallows any exception thrown by the object's Dispose.
        /// </summary>
        private void SafeDispose(IDisposable obj)
        {
            try
            {
                if (obj != null)
                {
                    obj.Dispose();
                }
            }
            catch
            {

            }
        }
    }
}
