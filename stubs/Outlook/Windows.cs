// Stand-in for the Outlook object model (Microsoft.Office.Interop.Outlook): explorers, inspectors and selections.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    // The window handle Outlook's explorers and inspectors give through IOleWindow: a form that is
    // never shown (the stand-in draws no Outlook window).
    internal sealed class OutlookWindowHandle
    {
        internal const int E_NOTIMPL = unchecked((int)0x80004001);
        private System.Windows.Forms.Form m_form;

        public IntPtr Get(string caption)
        {
            // The caption is read only when the form is first made, so later folder switches leave
            // its text unchanged, unlike an Outlook explorer window, whose title follows the
            // current folder.
            if (m_form == null)
                m_form = new System.Windows.Forms.Form { Text = caption, Width = 1200, Height = 800, ShowInTaskbar = false };
            return m_form.Handle;
        }

        public void Close()
        {
            m_form?.Dispose();
            m_form = null;
        }
    }

    public class ExplorerClass : Explorer, teldeRa.IOleWindow
    {
        private readonly ApplicationClass m_app;
        private readonly OutlookWindowHandle m_window = new OutlookWindowHandle();
        private FolderClass m_folder;
        private readonly List<ItemClassBase> m_selection = new List<ItemClassBase>();
        private bool m_shown;
        private ExplorerEvents_10_ActivateEventHandler m_activate;
        private ExplorerEvents_10_DeactivateEventHandler m_deactivate;
        private ExplorerEvents_10_CloseEventHandler m_close;
        private ExplorerEvents_10_SelectionChangeEventHandler m_selectionChange;
        private ExplorerEvents_10_FolderSwitchEventHandler m_folderSwitch;
        private ExplorerEvents_10_BeforeFolderSwitchEventHandler m_beforeFolderSwitch;
        private ExplorerEvents_10_AttachmentSelectionChangeEventHandler m_attachmentSelectionChange;
        private ExplorerEvents_10_InlineResponseEventHandler m_inlineResponse;
        private ExplorerEvents_10_InlineResponseCloseEventHandler m_inlineResponseClose;

        internal ExplorerClass(ApplicationClass app, FolderClass folder)
        {
            m_app = app;
            m_folder = folder;
        }

        public Application Application => m_app;
        public string Caption => (m_folder?.Name ?? string.Empty) + " - " + m_app.SessionClass.CurrentUser.Address + " - Outlook";
        public Selection Selection => new SelectionClass(this, m_selection.Cast<object>().ToList());
        public AttachmentSelection AttachmentSelection => new AttachmentSelectionClass();
        // Inline responses in the reading pane are not modelled: there is never one open.
        public dynamic ActiveInlineResponse => null;
        internal bool IsOpen => m_app.ExplorerList.List.Contains(this);

        // Switching raises BeforeFolderSwitch (which may cancel), clears the selection, then
        // raises FolderSwitch and SelectionChange.
        public MAPIFolder CurrentFolder
        {
            get { return m_folder; }
            set
            {
                var folder = (FolderClass)value;
                if (folder == m_folder)
                    return;
                bool cancel = false;
                m_beforeFolderSwitch?.Invoke(folder, ref cancel);
                if (cancel)
                    return;
                m_folder = folder;
                m_selection.Clear();
                m_folderSwitch?.Invoke();
                m_selectionChange?.Invoke();
            }
        }

        // Showing the window the first time activates it, even when it already is the active window.
        public void Display()
        {
            if (!m_shown && ReferenceEquals(m_app.ActiveWindow(), this))
                RaiseActivate();
            m_shown = true;
            Activate();
        }

        public void Activate()
        {
            m_app.SetActiveWindow(this);
        }

        public void Close()
        {
            if (!m_app.ExplorerList.List.Remove(this))
                return;
            m_close?.Invoke();
            m_window.Close();
            m_app.WindowClosed(this);
        }

        public void GetWindow(out IntPtr phwnd)
        {
            phwnd = m_window.Get(Caption);
        }

        public void ContextSensitiveHelp(bool fEnterMode)
        {
            throw new COMException("Context-sensitive help is not supported.", OutlookWindowHandle.E_NOTIMPL);
        }

        // Only items of the current folder can be selected.
        public void AddToSelection(object Item)
        {
            var item = Item as ItemClassBase;
            if (item == null || item.Folder == null || !m_folder.Contents.Contains(item))
                throw new COMException("The item is not in the current folder.");
            if (m_selection.Contains(item))
                return;
            m_selection.Add(item);
            m_selectionChange?.Invoke();
        }

        public void RemoveFromSelection(object Item)
        {
            if (m_selection.Remove(Item as ItemClassBase))
                m_selectionChange?.Invoke();
        }

        public void ClearSelection()
        {
            if (m_selection.Count == 0)
                return;
            m_selection.Clear();
            m_selectionChange?.Invoke();
        }

        internal void RaiseActivate() => m_activate?.Invoke();
        internal void RaiseDeactivate() => m_deactivate?.Invoke();

        event ExplorerEvents_10_ActivateEventHandler ExplorerEvents_10_Event.Activate { add { m_activate += value; } remove { m_activate -= value; } }
        event ExplorerEvents_10_DeactivateEventHandler ExplorerEvents_10_Event.Deactivate { add { m_deactivate += value; } remove { m_deactivate -= value; } }
        event ExplorerEvents_10_CloseEventHandler ExplorerEvents_10_Event.Close { add { m_close += value; } remove { m_close -= value; } }
        event ExplorerEvents_10_SelectionChangeEventHandler ExplorerEvents_10_Event.SelectionChange { add { m_selectionChange += value; } remove { m_selectionChange -= value; } }
        event ExplorerEvents_10_FolderSwitchEventHandler ExplorerEvents_10_Event.FolderSwitch { add { m_folderSwitch += value; } remove { m_folderSwitch -= value; } }
        event ExplorerEvents_10_BeforeFolderSwitchEventHandler ExplorerEvents_10_Event.BeforeFolderSwitch { add { m_beforeFolderSwitch += value; } remove { m_beforeFolderSwitch -= value; } }
        event ExplorerEvents_10_AttachmentSelectionChangeEventHandler ExplorerEvents_10_Event.AttachmentSelectionChange { add { m_attachmentSelectionChange += value; } remove { m_attachmentSelectionChange -= value; } }
        event ExplorerEvents_10_InlineResponseEventHandler ExplorerEvents_10_Event.InlineResponse { add { m_inlineResponse += value; } remove { m_inlineResponse -= value; } }
        event ExplorerEvents_10_InlineResponseCloseEventHandler ExplorerEvents_10_Event.InlineResponseClose { add { m_inlineResponseClose += value; } remove { m_inlineResponseClose -= value; } }
    }

    internal sealed class ExplorersClass : Explorers
    {
        private readonly ApplicationClass m_app;
        internal readonly List<ExplorerClass> List = new List<ExplorerClass>();

        public ExplorersClass(ApplicationClass app)
        {
            m_app = app;
        }

        public int Count => List.Count;
        public Explorer this[dynamic Index] => List[Convert.ToInt32((object)Index) - 1];
        public event ExplorersEvents_NewExplorerEventHandler NewExplorer;

        // Opens a new explorer on the folder; Display activates it.
        public Explorer Add(dynamic Folder, OlFolderDisplayMode DisplayMode = OlFolderDisplayMode.olFolderDisplayNormal)
        {
            // The DisplayMode argument is ignored in this stub, unlike Outlook, which opens the
            // new explorer in the given display mode.
            object folder = Folder;
            var explorer = new ExplorerClass(m_app, folder as FolderClass ?? (FolderClass)m_app.Session.GetFolderFromID((string)folder));
            List.Add(explorer);
            NewExplorer?.Invoke(explorer);
            return explorer;
        }

        public IEnumerator GetEnumerator()
        {
            return List.ToList().GetEnumerator();
        }
    }

    public class InspectorClass : Inspector, teldeRa.IOleWindow
    {
        private readonly ApplicationClass m_app;
        private readonly OutlookWindowHandle m_window = new OutlookWindowHandle();
        private readonly ItemClassBase m_item;
        private InspectorEvents_10_ActivateEventHandler m_activate;
        private InspectorEvents_10_DeactivateEventHandler m_deactivate;
        private InspectorEvents_10_CloseEventHandler m_close;

        internal InspectorClass(ApplicationClass app, ItemClassBase item)
        {
            m_app = app;
            m_item = item;
        }

        public Application Application => m_app;
        public dynamic CurrentItem => m_item;

        public void Display(dynamic Modal = null)
        {
            // The Modal argument is ignored here and the call never blocks, unlike Outlook, which
            // shows the inspector as a modal window when Modal is true.
            Activate();
        }

        public void Activate()
        {
            m_app.SetActiveWindow(this);
        }

        public void Close(OlInspectorClose SaveMode)
        {
            // Only olSave saves the item; olPromptForSave neither asks nor saves in this stub,
            // unlike Outlook, which asks the user whether to save changes before closing.
            if (SaveMode == OlInspectorClose.olSave)
                m_item.Save();
            if (!m_item.RaiseClose())
                return;
            CloseWindow();
        }

        internal void CloseWindow()
        {
            if (!m_app.InspectorList.List.Remove(this))
                return;
            m_item.OpenInspector = null;
            m_close?.Invoke();
            m_window.Close();
            m_app.WindowClosed(this);
        }

        public void GetWindow(out IntPtr phwnd)
        {
            phwnd = m_window.Get(m_item.Subject);
        }

        public void ContextSensitiveHelp(bool fEnterMode)
        {
            throw new COMException("Context-sensitive help is not supported.", OutlookWindowHandle.E_NOTIMPL);
        }

        internal void RaiseActivate() => m_activate?.Invoke();
        internal void RaiseDeactivate() => m_deactivate?.Invoke();

        event InspectorEvents_10_ActivateEventHandler InspectorEvents_10_Event.Activate { add { m_activate += value; } remove { m_activate -= value; } }
        event InspectorEvents_10_DeactivateEventHandler InspectorEvents_10_Event.Deactivate { add { m_deactivate += value; } remove { m_deactivate -= value; } }
        event InspectorEvents_10_CloseEventHandler InspectorEvents_10_Event.Close { add { m_close += value; } remove { m_close -= value; } }
    }

    internal sealed class InspectorsClass : Inspectors
    {
        private readonly ApplicationClass m_app;
        internal readonly List<InspectorClass> List = new List<InspectorClass>();

        public InspectorsClass(ApplicationClass app)
        {
            m_app = app;
        }

        public Application Application => m_app;
        public int Count => List.Count;
        public Inspector this[dynamic Index] => List[Convert.ToInt32((object)Index) - 1];
        public event InspectorsEvents_NewInspectorEventHandler NewInspector;

        // One inspector per item: an item already open gives its inspector.
        public Inspector Add(object Item)
        {
            var item = (ItemClassBase)Item;
            if (item.OpenInspector != null)
                return item.OpenInspector;
            var inspector = new InspectorClass(m_app, item);
            item.OpenInspector = inspector;
            List.Add(inspector);
            NewInspector?.Invoke(inspector);
            return inspector;
        }

        public IEnumerator GetEnumerator()
        {
            return List.ToList().GetEnumerator();
        }
    }

    internal sealed class SelectionClass : Selection
    {
        private readonly ExplorerClass m_explorer;
        private readonly List<object> m_items;

        public SelectionClass(ExplorerClass explorer, List<object> items)
        {
            m_explorer = explorer;
            m_items = items;
        }

        public dynamic Parent => m_explorer;
        public int Count => m_items.Count;
        public dynamic this[dynamic Index] => m_items[Convert.ToInt32((object)Index) - 1];

        // The conversations of the selected items, one header each.
        public Selection GetSelection(OlSelectionContents SelectionContents)
        {
            var headers = m_items.OfType<ItemClassBase>()
                .GroupBy(i => i.ConversationID)
                .Select(g => (object)new ConversationHeaderClass(g.First()))
                .ToList();
            return new SelectionClass(m_explorer, headers);
        }

        public IEnumerator GetEnumerator()
        {
            return m_items.GetEnumerator();
        }
    }

    internal sealed class ConversationHeaderClass : ConversationHeader
    {
        private readonly ItemClassBase m_item;

        public ConversationHeaderClass(ItemClassBase item)
        {
            m_item = item;
        }

        public string ConversationID => m_item.ConversationID;

        // Every item of the store in the same conversation.
        public SimpleItems GetItems()
        {
            StoreClass store = m_item.Folder?.StoreClass ?? m_item.Ns.DefaultStoreClass;
            return new SimpleItemsClass(store.AllItems().Where(i => i.ConversationID == ConversationID).Cast<object>().ToList());
        }
    }

    internal sealed class SimpleItemsClass : SimpleItems
    {
        private readonly List<object> m_items;

        public SimpleItemsClass(List<object> items)
        {
            m_items = items;
        }

        public int Count => m_items.Count;
        public dynamic this[dynamic Index] => m_items[Convert.ToInt32((object)Index) - 1];
        public IEnumerator GetEnumerator() => m_items.GetEnumerator();
    }

    // Attachments selected in the reading pane; the stand-in has no reading pane, so none are.
    internal sealed class AttachmentSelectionClass : AttachmentSelection
    {
        public IEnumerator GetEnumerator() => new List<Attachment>().GetEnumerator();
    }
}
