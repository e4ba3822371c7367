using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Office.Tools;
using Outlook = Microsoft.Office.Interop.Outlook;
using daldaTia.iwObjects;
using daldaTia.Utilities;
using pelveVioEMMCommon;

namespace teldeRa
{
    /// <summary>
    /// One open mail window (inspector): its EMM toolbar, the background thread that suggests a
    /// filing location from the message's subject, conversation and recipients, and the
    /// conversation index of the message the window was opened for. Everything is released when
    /// the window closes.
    /// </summary>
    public class MailItemWrapper : IMailItemWrapper
    {
        /// <summary>
        /// The conversation a mail window belongs to.
        /// </summary>
        public class ConversationInfo
        {
            public string strConversationIndex;
        }

        /// <summary>
        /// Items attached from the work pane make the mail window deactivate and activate again;
        /// these tell the window's Activate handler that such an attach is in progress.
        /// </summary>
        public static bool s_ActivateDeactivateFlag = false;
        public static long m_lLastTickcount = 0;

        private const long AttachActivationWindowMs = 2000;
        private const int MaxActors = 4;

        private static readonly Dictionary<IntPtr, ConversationInfo> s_windowConversationIndexMap = new Dictionary<IntPtr, ConversationInfo>();

        /// <summary>
        /// For each conversation the user sent a message in, the index of the last one sent; a
        /// later mail window in that conversation suggests from it.
        /// </summary>
        private static readonly Dictionary<string, string> s_capturedConversations = new Dictionary<string, string>();

        private Outlook.Inspector m_inspector;
        private Outlook.MailItem m_mailItem;
        private readonly int m_nId;
        private IntPtr m_hWnd = IntPtr.Zero;
        private EmmTaskPaneUserControl m_userControl;
        private CustomTaskPane m_taskPane;
        private MailItemSuggestionThread m_suggestionThread;
        private bool m_bDisposed;

        public MailItemWrapper(Outlook.Inspector inspector)
        {
            m_inspector = inspector;
            m_mailItem = inspector?.CurrentItem as Outlook.MailItem;
            m_nId = m_mailItem != null ? m_mailItem.GetHashCode() : 0;
        }

        public Outlook.Inspector Inspector
        {
            get { return m_inspector; }
        }

        public Outlook.MailItem MailItem
        {
            get { return m_mailItem; }
        }

        public EmmTaskPaneUserControl UserControl
        {
            get { return m_userControl; }
        }

        public EmmTaskPaneUserControl EMMToolbar
        {
            get { return m_userControl; }
        }

        public bool Sent
        {
            get { return m_mailItem?.Sent ?? false; }
        }

        /// <summary>
        /// Adds the window's toolbar, hooks the window and the message, remembers the window's
        /// conversation and starts suggesting.
        /// </summary>
        public void Initialize()
        {
            if (m_inspector == null || m_mailItem == null)
                return;
            try
            {
                IOleWindow oleWindow = m_inspector as IOleWindow;
                oleWindow?.GetWindow(out m_hWnd);
                if (m_hWnd != IntPtr.Zero)
                {
                    lock (s_windowConversationIndexMap)
                    {
                        s_windowConversationIndexMap[m_hWnd] = new ConversationInfo { strConversationIndex = m_mailItem.ConversationIndex };
                    }
                }

                m_userControl = new EmmTaskPaneUserControl(this);
                m_taskPane = CustomTaskPanes.Instance.Add(m_userControl, CONSTANTS.TaskPaneTitle, m_inspector);
                if (m_taskPane != null)
                {
                    m_taskPane.DockPosition = Microsoft.Office.Core.MsoCTPDockPosition.msoCTPDockPositionTop;
                    m_taskPane.Visible = ConfigFileReader.EnableEMM;
                }

                var inspectorEvents = (Outlook.InspectorEvents_10_Event)m_inspector;
                inspectorEvents.Activate += Inspector_Activate;
                inspectorEvents.Close += Inspector_Close;
                ((Outlook.ItemEvents_10_Event)m_mailItem).PropertyChange += MailItem_PropertyChange;

                m_suggestionThread = new MailItemSuggestionThread(this, m_userControl);
                m_suggestionThread.Sent = m_mailItem.Sent;
                m_suggestionThread.StartSuggestionThread();
                m_suggestionThread.m_waitSuggestionBackground?.Set();

                InspectorManager.OnNewInspectorDisplayed();
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.Warning, ex, "MailItemWrapper.Initialize");
            }
        }

        private void Inspector_Activate()
        {
            ActiveInspectorTracker.SetActive(m_inspector);
            long now = DateTime.Now.Ticks / 10000;
            if (s_ActivateDeactivateFlag && (now - m_lLastTickcount) < AttachActivationWindowMs)
            {
                // Re-activated by an attach from the work pane: the toolbar stays as it is.
                s_ActivateDeactivateFlag = false;
                return;
            }
            s_ActivateDeactivateFlag = false;
            m_userControl?.EnableControls();
        }

        /// <summary>
        /// A change of the recipients or subject asks for a new suggestion, unless the user fixed
        /// the location with "File to" and the configuration keeps it.
        /// </summary>
        private void MailItem_PropertyChange(string Name)
        {
            if (Name != "To" && Name != "CC" && Name != "Subject")
                return;
            if (m_userControl != null && m_userControl.FileToChecked && !ConfigFileReader.AutoSelectFileTo)
                return;
            m_suggestionThread?.m_waitPropertyChanged?.Set();
        }

        private void Inspector_Close()
        {
            if (m_suggestionThread != null)
            {
                m_suggestionThread.CloseEventRaised = true;
                m_suggestionThread.m_waitStopEvent?.Set();
            }
            InspectorManager.RemoveMailItemFromCollection(m_nId);
            Dispose();
        }

        #region IMailItemWrapper

        public string GetSubject()
        {
            return m_mailItem?.Subject ?? string.Empty;
        }

        /// <summary>
        /// The conversation index the window was opened with; for a new reply that is the
        /// conversation it answers.
        /// </summary>
        public string GetConversationIndexEx()
        {
            if (m_hWnd != IntPtr.Zero)
            {
                lock (s_windowConversationIndexMap)
                {
                    ConversationInfo info;
                    if (s_windowConversationIndexMap.TryGetValue(m_hWnd, out info) && !string.IsNullOrEmpty(info.strConversationIndex))
                        return GetLatestSentIndex(info.strConversationIndex);
                }
            }
            return GetLatestSentIndex(m_mailItem?.ConversationIndex ?? string.Empty);
        }

        /// <summary>
        /// The index of the last message the user sent in the same conversation, when there is
        /// one; otherwise the index given.
        /// </summary>
        private static string GetLatestSentIndex(string conversationIndex)
        {
            if (string.IsNullOrEmpty(conversationIndex))
                return conversationIndex;
            string sConversationKey = GetConversationKey(conversationIndex);
            lock (s_capturedConversations)
            {
                string latest;
                if (s_capturedConversations.TryGetValue(sConversationKey, out latest) && latest.Length > conversationIndex.Length)
                    return latest;
            }
            return conversationIndex;
        }

        private static string GetConversationKey(string conversationIndex)
        {
            return conversationIndex.Length > 44 ? conversationIndex.Substring(0, 44) : conversationIndex;
        }

        /// <summary>
        /// The addresses of the first four recipients, separated by ';'.
        /// </summary>
        public string GetActors()
        {
            return JoinActors(GetRecipientAddresses());
        }

        /// <summary>
        /// For a sent message: the sender, then the recipients; the first four, separated by ';'.
        /// </summary>
        public string GetActorsEx()
        {
            var actors = new List<string>();
            if (m_mailItem != null)
            {
                string sender = new OutlookItem(m_mailItem).SenderSMTPAddress;
                if (!string.IsNullOrEmpty(sender))
                    actors.Add(sender);
            }
            actors.AddRange(GetRecipientAddresses());
            return JoinActors(actors);
        }

        public string GetToAddresses()
        {
            return m_mailItem?.To ?? string.Empty;
        }

        private List<string> GetRecipientAddresses()
        {
            var addresses = new List<string>();
            Outlook.Recipients recipients = m_mailItem?.Recipients;
            if (recipients == null)
                return addresses;
            for (int i = 1; i <= recipients.Count; i++)
            {
                string address = recipients[i]?.Address;
                if (!string.IsNullOrEmpty(address))
                    addresses.Add(address);
            }
            return addresses;
        }

        private static string JoinActors(List<string> actors)
        {
            var distinct = new List<string>();
            foreach (string actor in actors)
            {
                if (!distinct.Exists(x => string.Equals(x, actor, StringComparison.OrdinalIgnoreCase)))
                    distinct.Add(actor);
                if (distinct.Count == MaxActors)
                    break;
            }
            return string.Join(";", distinct);
        }

        #endregion

        #region Window conversations

        public static Dictionary<IntPtr, ConversationInfo> GetWindowHandConversationIndexMap()
        {
            return s_windowConversationIndexMap;
        }

        /// <summary>
        /// Records that the user sent a message in a conversation: the index it went out with is
        /// kept under the conversation's first 22 bytes (44 hex characters), the part every
        /// message of a conversation shares.
        /// </summary>
        public static void CaptureUserActions(Outlook.MailItem item, string conversationIndex)
        {
            if (item == null || string.IsNullOrEmpty(conversationIndex))
                return;
            string sConversationKey = GetConversationKey(conversationIndex);
            lock (s_capturedConversations)
            {
                s_capturedConversations[sConversationKey] = conversationIndex;
            }
            Log.Debug("MailItemWrapper.CaptureUserActions: " + sConversationKey);
        }

        #endregion

        #region Secure send

        /// <summary>
        /// Secure send is for unsent mail messages, when it is switched on in the configuration.
        /// </summary>
        public static bool IsSecureSendSupported(object item)
        {
            Outlook.MailItem mailItem = item as Outlook.MailItem;
            return mailItem != null && !mailItem.Sent && ConfigFileReader.EnableSendSecureMessage == 1;
        }

        private readonly List<string> m_shareLinks = new List<string>();

        /// <summary>
        /// Puts the share links of uploaded files into the message body, one a line, instead of
        /// the files. With bReplace the links added before are dropped.
        /// </summary>
        public void AttachShareFiles(Outlook.MailItem item, string[] shareLinks, bool bReplace)
        {
            if (item == null || shareLinks == null || shareLinks.Length == 0)
                return;
            if (bReplace)
                m_shareLinks.Clear();
            var body = new StringBuilder(item.Body ?? string.Empty);
            foreach (string link in shareLinks)
            {
                if (string.IsNullOrEmpty(link) || m_shareLinks.Contains(link))
                    continue;
                m_shareLinks.Add(link);
                body.AppendLine();
                body.Append(link);
            }
            item.Body = body.ToString();
        }

        /// <summary>
        /// At send time: a message the user marked for secure send leaves only if it carries its
        /// share links; otherwise the send is cancelled.
        /// </summary>
        public void CreateSecureMessage(ref bool Cancel)
        {
            if (Cancel || m_userControl == null || !m_userControl.SecureSend)
                return;
            if (!IsSecureSendSupported(m_mailItem))
                return;
            if (m_shareLinks.Count == 0)
            {
                Log.Warn("MailItemWrapper.CreateSecureMessage: secure send without share links");
                Cancel = true;
            }
        }

        #endregion

        public void Dispose()
        {
            if (m_bDisposed)
                return;
            m_bDisposed = true;
            try
            {
                if (m_inspector != null)
                {
                    var inspectorEvents = (Outlook.InspectorEvents_10_Event)m_inspector;
                    inspectorEvents.Activate -= Inspector_Activate;
                    inspectorEvents.Close -= Inspector_Close;
                }
                if (m_mailItem != null)
                {
                    ((Outlook.ItemEvents_10_Event)m_mailItem).PropertyChange -= MailItem_PropertyChange;
                }
                if (m_hWnd != IntPtr.Zero)
                {
                    lock (s_windowConversationIndexMap)
                    {
                        s_windowConversationIndexMap.Remove(m_hWnd);
                    }
                }
                m_suggestionThread?.Dispose();
                if (m_taskPane != null)
                {
                    CustomTaskPanes.Instance.Remove(m_taskPane);
                }
                m_userControl?.Dispose();
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.Warning, ex, "MailItemWrapper.Dispose");
            }
            m_suggestionThread = null;
            m_taskPane = null;
            m_userControl = null;
            m_mailItem = null;
            m_inspector = null;
        }
    }
}
