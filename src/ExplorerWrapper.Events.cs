using System;
using System.Collections.Generic;
using Outlook = Microsoft.Office.Interop.Outlook;
using daldaTia.iwObjects;
using daldaTia.Utilities;
using pelveVioEMMCommon;
using pelveVioFiling;

namespace teldeRa
{
    /// <summary>
    /// The part of ExplorerWrapper that attaches it to one Outlook explorer: the explorer's
    /// toolbar, work pane manager and event handlers are set up here and released when the
    /// explorer closes.
    /// </summary>
    public partial class ExplorerWrapper
    {
        public ExplorerWrapper(Outlook.Explorer explorer)
        {
            _explorer = explorer;
            m_hwndExplorer = GetWindowHandleFromExplorer(explorer);
            // The explorer's window handle is its key in ActiveExplorers; an explorer without a
            // window handle is keyed by the object itself.
            m_nHashCode = m_hwndExplorer != IntPtr.Zero ? unchecked((int)m_hwndExplorer.ToInt64()) : explorer.GetHashCode();
            if (s_EntryidandSid == null)
            {
                s_EntryidandSid = new Dictionary<string, string>();
            }

            object oExplorer = explorer;
            CreateTaskPane(ref oExplorer);
            WorkPaneMgr = teldeRa.WorkPaneMgr.CreateInstance(this);
            BackgroundFilingThread.OnFilingCompleted += OnFilingCompleted;

            var events = (Outlook.ExplorerEvents_10_Event)explorer;
            events.SelectionChange += explorer_SelectionChange;
            events.FolderSwitch += Explorer_FolderSwitch;
            events.AttachmentSelectionChange += Explorer_AttachmentSelectionChange;
            events.Activate += ExplorerWrapper_Activate;
            events.Deactivate += ExplorerWrapper_Deactivate;
            events.InlineResponse += Explorer_InlineResponse;
            events.InlineResponseClose += Explorer_InlineResponseClose;
            events.Close += Explorer_Close;

            MonitorFolder();
        }

        private void DetachExplorerEvents()
        {
            var events = _explorer as Outlook.ExplorerEvents_10_Event;
            if (events == null)
                return;
            events.SelectionChange -= explorer_SelectionChange;
            events.FolderSwitch -= Explorer_FolderSwitch;
            events.AttachmentSelectionChange -= Explorer_AttachmentSelectionChange;
            events.Activate -= ExplorerWrapper_Activate;
            events.Deactivate -= ExplorerWrapper_Deactivate;
            events.InlineResponse -= Explorer_InlineResponse;
            events.InlineResponseClose -= Explorer_InlineResponseClose;
            events.Close -= Explorer_Close;
        }

        /// <summary>
        /// A reply or forward being written in the reading pane: its recipients drive the
        /// suggestion the same way a mail window's do.
        /// </summary>
        private void Explorer_InlineResponse(object Item)
        {
            Outlook.MailItem mailItem = Item as Outlook.MailItem;
            if (mailItem == null)
                return;
            ReleaseInlineResponse();
            m_inlineResponseMailItem = mailItem;
            ((Outlook.ItemEvents_10_Event)mailItem).PropertyChange += MailItem_PropertyChange;
            m_nInlineResponse = ID;
            InlineResponseTracker.StartInlineResponse(ID);
            GetSuggestion();
        }

        private void Explorer_InlineResponseClose()
        {
            ReleaseInlineResponse();
        }

        private void ReleaseInlineResponse()
        {
            if (m_inlineResponseMailItem != null)
            {
                ((Outlook.ItemEvents_10_Event)m_inlineResponseMailItem).PropertyChange -= MailItem_PropertyChange;
                m_inlineResponseMailItem = null;
            }
            if (m_nInlineResponse != -1)
            {
                InlineResponseTracker.CloseInlineResponse(m_nInlineResponse);
                m_nInlineResponse = -1;
            }
        }

        /// <summary>
        /// Remembers whether the work pane and the tracker were open, for the next start, then
        /// lets ActiveExplorers drop this wrapper.
        /// </summary>
        private void Explorer_Close()
        {
            try
            {
                string sCaption = _explorer?.Caption;
                Preferences.WorkPane.StoreWorkPaneOpenStatus(sCaption, WorkPaneMgr?.IsWorkPaneOpen() ?? false);
                Preferences.TrackerPane.StoreTrackerPaneOpenStatus(sCaption, IsTrackerPaneOpen());
            }
            catch (Exception exc)
            {
                WProdCloudLog.PublishException(ExceptionType.EXCPT_PRODUCT_ID, exc, "Explorer_Close");
            }
            ReleaseInlineResponse();
            DetachExplorerEvents();
            OnExplorerClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
