// Stand-in for the maker's forms library (iwForms): drop-down result view of the workspace search, a tree shown in a details list.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using daldaTia.IWInterfaces;

namespace iwForms
{
    public class WorkspaceSearchView : Form, IWWorkspaceSearchView, IfiwWorkspaceSearchForm
    {
        private readonly ListView m_list;
        private readonly Label m_status;
        private readonly Button m_gear;
        private readonly ImageList m_images;
        private readonly ContextMenuStrip m_contextMenu;
        private readonly List<TreeListViewItem> m_roots = new List<TreeListViewItem>();
        private string m_searchText = string.Empty;
        private int m_updateCount;
        private int m_sortColumn = -1;
        private SortOrder m_sortOrder = SortOrder.None;

        public event EventHandler SearchTextChanged;
        public event EventHandler ItemSelected;
        public event EventHandler Expand;
        public event EventHandler HideRequest;
        public event EventHandler<CancelEventArgs> ContextMenuOpening;
        public event EventHandler<MouseEventArgs> ColumnHeaderRightClick;
        public event EventHandler<ColumnReorderedEventArgs> ColumnReordered;
        public event EventHandler<ColumnWidthChangedEventArgs> ColumnWidthChanged;
        public event EventHandler<ColumnClickEventArgs> ColumnClick;
        public event EventHandler GearClick;

        protected WorkspaceSearchView()
        {
            m_images = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(16, 16) };
            m_contextMenu = new ContextMenuStrip();
            m_contextMenu.Opening += (s, e) => ContextMenuOpening?.Invoke(this, e);

            m_list = new ListView
            {
                Name = "listTreeView",
                Dock = DockStyle.Fill,
                View = View.Details,
                FullRowSelect = true,
                HideSelection = false,
                MultiSelect = false,
                AllowColumnReorder = true,
                SmallImageList = m_images,
                ContextMenuStrip = m_contextMenu
            };
            m_list.ItemActivate += (s, e) => ItemSelected?.Invoke(this, EventArgs.Empty);
            m_list.KeyDown += List_KeyDown;
            m_list.MouseDoubleClick += List_MouseDoubleClick;
            m_list.MouseClick += List_MouseClick;
            m_list.ColumnReordered += (s, e) => ColumnReordered?.Invoke(this, e);
            m_list.ColumnWidthChanged += (s, e) => ColumnWidthChanged?.Invoke(this, e);
            m_list.ColumnClick += List_ColumnClick;

            m_status = new Label { Name = "labelStatus", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft };
            m_gear = new Button { Name = "buttonGear", Text = "\u2699", Dock = DockStyle.Right, Width = 26 };
            m_gear.Click += (s, e) => GearClick?.Invoke(m_gear, EventArgs.Empty);
            var top = new Panel { Name = "panelTop", Dock = DockStyle.Top, Height = 26 };
            top.Controls.Add(m_status);
            top.Controls.Add(m_gear);

            Controls.Add(m_list);
            Controls.Add(top);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Size = new Size(520, 320);
            KeyPreview = true;
            Name = "WorkspaceSearchView";
        }

        public static IWWorkspaceSearchView CreateInstance()
        {
            return new WorkspaceSearchView();
        }

        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        public string SearchText
        {
            get { return m_searchText; }
            set
            {
                m_searchText = value ?? string.Empty;
                SearchTextChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public ITreeListViewItem[] Items
        {
            get { return m_roots.ToArray(); }
        }

        public ITreeListViewItem SelectedItem
        {
            get { return m_list.SelectedItems.Count > 0 ? m_list.SelectedItems[0] as ITreeListViewItem : null; }
        }

        public ListView.ColumnHeaderCollection Columns
        {
            get { return m_list.Columns; }
        }

        public bool Active
        {
            get { return Visible && (ContainsFocus || ActiveForm == this); }
        }

        public IComparer Comparer { get; set; }

        public ImageList ImageList
        {
            get { return m_images; }
        }

        public ITreeListViewItem AddItem(string text, int imageIndex)
        {
            return AddItem(text, imageIndex, null);
        }

        public ITreeListViewItem AddItem(string text, int imageIndex, object context)
        {
            var item = new TreeListViewItem(this, null, text, imageIndex, context);
            m_roots.Add(item);
            Rebuild();
            return item;
        }

        public void BeginUpdate()
        {
            m_updateCount++;
        }

        public void EndUpdate()
        {
            if (m_updateCount > 0)
                m_updateCount--;
            Rebuild();
        }

        public void Clear()
        {
            m_roots.Clear();
            m_list.Items.Clear();
            m_status.Text = string.Empty;
        }

        public void ShowProgress(bool show, string message)
        {
            if (show)
                m_status.Text = "Searching...";
            else
                m_status.Text = m_roots.Count == 0 ? message : string.Empty;
        }

        public void Sort(int columnIndex, SortOrder order)
        {
            m_sortColumn = columnIndex;
            m_sortOrder = order;
            Rebuild();
        }

        public new void AccessibilityNotifyClients(AccessibleEvents accEvent, int childID)
        {
            base.AccessibilityNotifyClients(accEvent, childID);
        }

        public void SetListTreeViewAccessName(string name)
        {
            m_list.AccessibleName = name;
        }

        public void ShowForm(IWin32Window owner)
        {
            if (Visible)
                return;
            if (owner != null)
                Show(owner);
            else
                Show();
        }

        public void SetFocus()
        {
            m_list.Focus();
        }

        public void CloseForm()
        {
            Close();
        }

        public void DisposeForm()
        {
            Dispose();
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            HideRequest?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Escape)
            {
                e.Handled = true;
                HideRequest?.Invoke(this, e);
            }
        }

        internal void Rebuild()
        {
            if (m_updateCount > 0)
                return;
            var selected = SelectedItem;
            m_list.BeginUpdate();
            m_list.Items.Clear();
            foreach (var root in Ordered(m_roots))
                AddRows(root);
            if (selected is TreeListViewItem row && row.ListView == m_list)
                row.Selected = true;
            m_list.EndUpdate();
        }

        private void AddRows(TreeListViewItem item)
        {
            item.IndentCount = item.Level;
            m_list.Items.Add(item);
            if (item.Expanded)
            {
                foreach (var child in Ordered(item.Children))
                    AddRows(child);
            }
        }

        private IEnumerable<TreeListViewItem> Ordered(List<TreeListViewItem> items)
        {
            if (m_sortOrder == SortOrder.None || Comparer == null)
                return items;
            var sorted = new List<TreeListViewItem>(items);
            sorted.Sort((x, y) => m_sortOrder == SortOrder.Descending ? Comparer.Compare(y, x) : Comparer.Compare(x, y));
            return sorted;
        }

        private void SetExpanded(TreeListViewItem item, bool expanded, bool raiseEvent)
        {
            if (item == null || item.Children.Count == 0 || item.Expanded == expanded)
                return;
            item.Expanded = expanded;
            Rebuild();
            if (expanded && raiseEvent)
                Expand?.Invoke(item, EventArgs.Empty);
        }

        internal void ExpandItem(TreeListViewItem item)
        {
            SetExpanded(item, true, false);
        }

        private void List_KeyDown(object sender, KeyEventArgs e)
        {
            var item = SelectedItem as TreeListViewItem;
            switch (e.KeyCode)
            {
                case Keys.Right:
                case Keys.Add:
                    SetExpanded(item, true, true);
                    e.Handled = true;
                    break;
                case Keys.Left:
                case Keys.Subtract:
                    if (item != null && item.Expanded)
                        SetExpanded(item, false, false);
                    else if (item?.Parent is TreeListViewItem parent)
                        parent.Selected = true;
                    e.Handled = true;
                    break;
                case Keys.Escape:
                    HideRequest?.Invoke(this, e);
                    e.Handled = true;
                    break;
            }
        }

        private void List_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            var item = m_list.GetItemAt(e.X, e.Y) as TreeListViewItem;
            if (item != null && item.Context == null && item.Children.Count > 0)
                SetExpanded(item, !item.Expanded, true);
        }

        private void List_MouseClick(object sender, MouseEventArgs e)
        {
            // A click left of the text (indent and icon) opens or closes the node.
            var item = m_list.GetItemAt(e.X, e.Y) as TreeListViewItem;
            if (item != null && e.Button == MouseButtons.Left && e.X < (item.Level + 1) * 16 + 4)
                SetExpanded(item, !item.Expanded, true);
        }

        private void List_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            SortOrder order = e.Column == m_sortColumn && m_sortOrder == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
            var args = new WSColumnClickEventArgs(e.Column) { Sortable = true, SortOrder = order };
            ColumnClick?.Invoke(this, args);
        }

        internal class TreeListViewItem : ListViewItem, ITreeListViewItem
        {
            private readonly WorkspaceSearchView m_view;

            public TreeListViewItem(WorkspaceSearchView view, TreeListViewItem parent, string text, int imageIndex, object context)
                : base(text ?? string.Empty, imageIndex)
            {
                m_view = view;
                ParentItem = parent;
                Context = context;
                Level = parent == null ? 0 : parent.Level + 1;
            }

            public TreeListViewItem ParentItem { get; }
            public List<TreeListViewItem> Children { get; } = new List<TreeListViewItem>();
            public bool Expanded { get; set; }
            public int Level { get; }

            public string Value
            {
                get { return Text; }
            }

            public object Context { get; }

            public string FullPath
            {
                get { return ParentItem == null ? Text : ParentItem.FullPath + "\\" + Text; }
            }

            public ITreeListViewItem Parent
            {
                get { return ParentItem; }
            }

            public ITreeListViewItem[] Items
            {
                get { return Children.ToArray(); }
            }

            public ITreeListViewItem AddItem(string text)
            {
                return AddItem(text, -1, null);
            }

            public ITreeListViewItem AddItem(string text, int imageIndex, object context)
            {
                var child = new TreeListViewItem(m_view, this, text, imageIndex, context);
                Children.Add(child);
                if (Expanded)
                    m_view.Rebuild();
                return child;
            }

            public void Remove(ITreeListViewItem item)
            {
                if (Children.Remove(item as TreeListViewItem) && Expanded)
                    m_view.Rebuild();
            }

            public void AddSubItem(string text)
            {
                SubItems.Add(text ?? string.Empty);
            }

            public void RemoveSubItem(int index)
            {
                if (index >= 0 && index < SubItems.Count)
                    SubItems.RemoveAt(index);
            }

            public void Clear()
            {
                Children.Clear();
                if (Expanded)
                    m_view.Rebuild();
            }

            void ITreeListViewItem.Expand()
            {
                m_view.ExpandItem(this);
            }
        }
    }
}
