/*
 * Wraps an AdvTree so the filing dialog can drive it only through interface wrappers. The tree's
 * expand, mouse, key and column events are raised again as this control's own events carrying
 * IWorkspaceLocationsNode or plain indexes, and wrapper arguments are turned back into the inner
 * Node through InnerNode. Every node is padded to one cell per column, so column 0 holds the
 * location name and the later columns hold profile attribute values at matching indexes. Profiles
 * given to PopulateProfileColumns are remembered per node, so AddProfileColumn can fill a new
 * column for nodes already shown. The gear button opens a column chooser whose choices come out
 * only as ColumnAdded and ColumnRemoved, for a handler to act on through AddProfileColumn or
 * RemoveProfileColumn.
 */
using DevComponents.AdvTree;
using daldaTia.IWInterfaces;
using daldaTia.iwObjects;
using daldaTia.Utilities;
using pelveVioEMMCommon;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml.Linq;
using ColumnHeader = DevComponents.AdvTree.ColumnHeader;

namespace teldeRa
{
    /// <summary>
    /// The workspace-locations tree of the filing dialog. It holds the AdvTree, the three group
    /// nodes (suggested, recent and browsed locations), the profile columns with the gear column
    /// chooser, and the tree's context menu, and hands nodes and columns out only as
    /// IWorkspaceLocations* wrappers.
    /// </summary>
    public class WorkspaceLocationsUserControl : UserControl, IWorkspaceLocationsUserControl
    {
        /// <summary>
        /// Group node names are set as Node.Name and come out as the Name attribute in
        /// GetTreeAsXml.
        /// </summary>
        private const string SUGGESTED_LOCATIONS_NODE = "SuggestedLocations";
        private const string RECENT_LOCATIONS_NODE = "RecentLocations";
        private const string BROWSED_LOCATION_NODE = "BrowsedLocation";
        /// <summary>
        /// Width and height of the gear button in pixels. It is also the offset used to place the
        /// button and the chooser.
        /// </summary>
        private const int GEAR_SIZE = 18;

        /// <summary>
        /// Created in the constructor and never replaced, so every method can use it without a null
        /// check.
        /// </summary>
        private readonly AdvTree m_oTree;
        private readonly ContextMenuStrip m_oTreeContextMenu;
        // The profile each node was filled from, so a column added later can be filled too.
        private readonly ConditionalWeakTable<Node, IWProfile> m_oNodeProfiles = new ConditionalWeakTable<Node, IWProfile>();
        /// <summary>
        /// Created by CreateGroupNodes but not in the tree until the matching Add...Node call puts
        /// them there.
        /// </summary>
        private Node m_oSuggestedLocationsNode;
        private Node m_oRecentLocationsNode;
        private Node m_oBrowsedLocationNode;
        /// <summary>
        /// Stays null until InitializeGearControl runs. Every use checks for that.
        /// </summary>
        private Button m_oGearButton;
        /// <summary>
        /// Created on the first ClickGearColumn and reused after that, so its handlers are attached
        /// only once.
        /// </summary>
        private IWPropertiesChooser m_oColumnChooser;
        /// <summary>
        /// Guards AttachEvents and RemoveEvents. Without it, Initialize after the constructor would
        /// subscribe each handler twice and raise each event twice.
        /// </summary>
        private bool m_bEventsAttached;
        /// <summary>
        /// Rectangle.Empty means no drag is armed; Tree_MouseDown sets it and Tree_MouseMove clears
        /// it.
        /// </summary>
        private Rectangle m_oDragBox = Rectangle.Empty;

        public event EventHandler<IWorkspaceLocationsNode> BeforeExpand;
        public event EventHandler<IWorkspaceLocationsNode> NodeDoubleClick;
        public event EventHandler<IWorkspaceLocationsNode> NodeMouseDown;
        public event EventHandler<IWorkspaceLocationsNode> NodeMouseLeave;
        public event EventHandler<IWorkspaceLocationsNode> NodeMouseHover;
        public event KeyEventHandler TreeKeyUp;
        public event MouseEventHandler TreeMouseClick;
        public event EventHandler TreeContextMenuOpening;
        public event EventHandler<WorkspaceLocationsColumnMovedEventArgs> ColumnMoved;
        public event EventHandler ColumnResized;
        public event EventHandler<WSProfileAttributeID> ColumnAdded;
        public event EventHandler<int> ColumnRemoved;

        /// <summary>
        /// Private, so instances come only through CreateInstance as the interface type.
        /// </summary>
        private WorkspaceLocationsUserControl()
        {
            m_oTreeContextMenu = new ContextMenuStrip();
            // Setting ContextMenuStrip lets a right click on the tree open the menu, and
            // TreeContextMenu_Opening decides whether it appears.
            m_oTree = new AdvTree
            {
                Name = "advTree",
                Dock = DockStyle.Fill,
                ContextMenuStrip = m_oTreeContextMenu
            };

            // The first column holds the location names and is never removed or moved.
            ColumnHeader locations = new ColumnHeader { Name = "columnLocations", SortingEnabled = false };
            // Fixed 300-pixel width for the name column; profile columns get their widths in
            // AddProfileColumn.
            locations.Width.Absolute = 300;
            // Added first, so it is index 0, which RemoveProfileColumn refuses to remove and the
            // cell loops skip.
            m_oTree.Columns.Add(locations);

            Controls.Add(m_oTree);
            ActiveControl = m_oTree;

            // The group nodes must exist before any Add...Node call or DisposeAllNodesAndImages
            // uses them.
            CreateGroupNodes();
            AttachEvents();
        }

        public static IWorkspaceLocationsUserControl CreateInstance()
        {
            return new WorkspaceLocationsUserControl();
        }

        #region control hosting

        public Control AsControl()
        {
            return this;
        }

        public void AddToControls(Control.ControlCollection controls)
        {
            controls.Add(this);
        }

        /// <summary>
        /// Called each time the dialog rebuilds its start view; the tree keeps its columns and
        /// nodes, and its events are hooked again if RemoveEvents took them off.
        /// </summary>
        public void Initialize()
        {
            // Does nothing if the events are still attached, so calling Initialize repeatedly is
            // harmless.
            AttachEvents();
            m_oTree.ExpandButtonVisible = true;
            // Nodes created before a column was added may have too few cells. Padding them keeps
            // cell i matched to column i.
            foreach (Node node in AllNodes(m_oTree.Nodes))
            {
                EnsureCells(node);
            }
        }

        public void InitializeGearControl()
        {
            if (m_oGearButton == null)
            {
                m_oGearButton = new Button
                {
                    Name = "buttonGear",
                    Text = "...",
                    Size = new Size(GEAR_SIZE, GEAR_SIZE),
                    FlatStyle = FlatStyle.Flat,
                    TabStop = false,
                    AccessibleName = daldaTia.Common.Properties.LocalizableResources.IDS_COLUMN_HEADINGS
                };
                // A zero border together with the flat style leaves only the "..." text visible.
                m_oGearButton.FlatAppearance.BorderSize = 0;
                m_oGearButton.Click += GearButton_Click;
                Controls.Add(m_oGearButton);
                // Controls added later sit lower in the z-order, so without this the docked tree
                // would cover the gear.
                m_oGearButton.BringToFront();
            }
            // Runs even when the button already existed, so a second call repositions it.
            UpdateGearLocation();
        }

        /// <summary>
        /// Keeps the gear in the top right corner, over the end of the column header row.
        /// </summary>
        public void UpdateGearLocation()
        {
            if (m_oGearButton != null)
            {
                // For a ClientSize width of 400, x = 400 - 18 - 1 = 381. Widths under 19 clamp x
                // to 0.
                m_oGearButton.Location = new Point(Math.Max(0, ClientSize.Width - GEAR_SIZE - 1), 1);
            }
        }

        /// <summary>
        /// Opens the column chooser with the profile columns now shown checked. The chooser only
        /// reports the choice; the column itself is added or removed by whoever handles
        /// ColumnAdded and ColumnRemoved.
        /// </summary>
        public void ClickGearColumn()
        {
            try
            {
                if (m_oColumnChooser == null)
                {
                    m_oColumnChooser = WPropertiesChooser.CreateInstance();
                    m_oColumnChooser.PropertyAdded += ColumnChooser_PropertyAdded;
                    m_oColumnChooser.PropertyRemoved += ColumnChooser_PropertyRemoved;
                }

                // Only columns tagged with an attribute ID count. The name column has no Tag, so
                // it is never offered as checked.
                List<WSProfileAttributeID> shown = new List<WSProfileAttributeID>();
                foreach (ColumnHeader column in m_oTree.Columns)
                {
                    if (column.Tag is WSProfileAttributeID)
                    {
                        shown.Add((WSProfileAttributeID)column.Tag);
                    }
                }
                m_oColumnChooser.SelectedProperties = shown.ToArray();

                if (m_oGearButton != null && m_oGearButton.Visible)
                {
                    // Opens just below the gear, at its left edge.
                    m_oColumnChooser.Show(m_oGearButton, new Point(0, m_oGearButton.Height));
                }
                else
                {
                    // Without a visible gear, the chooser opens near the tree's top right corner.
                    // For a tree 300 wide that is (282, 18).
                    m_oColumnChooser.Show(m_oTree, new Point(Math.Max(0, m_oTree.Width - GEAR_SIZE), GEAR_SIZE));
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed, so a failure to open the chooser does not escape a click
                // handler.
                WProdCloudLog.PublishException(ExceptionType.Error, ex, "WorkspaceLocationsUserControl.ClickGearColumn");
            }
        }

        public void FocusTree()
        {
            m_oTree.Focus();
        }

        public void SelectTree()
        {
            m_oTree.Select();
        }

        public void RefreshTree()
        {
            m_oTree.Refresh();
        }

        public void SuspendTreeLayout()
        {
            // Must be paired with ResumeTreeLayout, or the tree stays frozen.
            m_oTree.BeginUpdate();
        }

        public void ResumeTreeLayout()
        {
            m_oTree.EndUpdate();
        }

        /// <summary>
        /// Empties the tree, disposing every node and the node images, and starts again with
        /// fresh group nodes that are not yet in the tree.
        /// </summary>
        public void DisposeAllNodesAndImages()
        {
            m_oTree.BeginUpdate();
            try
            {
                // AllNodes is a lazy walk over the live collections, so it is copied into a list
                // before Nodes.Clear cuts those nodes off from the tree.
                List<Node> nodes = new List<Node>(AllNodes(m_oTree.Nodes));
                // Group nodes never added to the tree still need disposing. The Contains check
                // keeps nodes already in the tree from being listed twice.
                foreach (Node group in new[] { m_oSuggestedLocationsNode, m_oRecentLocationsNode, m_oBrowsedLocationNode })
                {
                    if (!nodes.Contains(group))
                    {
                        nodes.AddRange(AllNodesIncluding(group));
                    }
                }

                // Selection is dropped before the nodes go, so the tree holds no reference to a
                // disposed node.
                m_oTree.SelectedNode = null;
                m_oTree.Nodes.Clear();
                foreach (Node node in nodes)
                {
                    // Only an image set directly on the node is disposed. Images taken from the
                    // ImageList through ImageIndex are left alone.
                    node.Image?.Dispose();
                    node.Image = null;
                    // Removes the profile entry explicitly, so nothing about the old node remains
                    // in the table.
                    m_oNodeProfiles.Remove(node);
                    node.Dispose();
                }
                // The new group nodes are not in the tree. The Add...Node calls must run again
                // before they show.
                CreateGroupNodes();
            }
            finally
            {
                // In finally, so the tree is unfrozen even if disposing a node throws.
                m_oTree.EndUpdate();
            }
        }

        public void RemoveEvents()
        {
            // Returns early when nothing is attached, so RemoveEvents from both the dialog and
            // Dispose is harmless.
            if (!m_bEventsAttached)
            {
                return;
            }
            m_oTree.BeforeExpand -= Tree_BeforeExpand;
            m_oTree.NodeDoubleClick -= Tree_NodeDoubleClick;
            m_oTree.NodeMouseDown -= Tree_NodeMouseDown;
            m_oTree.NodeMouseLeave -= Tree_NodeMouseLeave;
            m_oTree.NodeMouseHover -= Tree_NodeMouseHover;
            m_oTree.KeyUp -= Tree_KeyUp;
            m_oTree.MouseClick -= Tree_MouseClick;
            m_oTree.MouseDown -= Tree_MouseDown;
            m_oTree.MouseMove -= Tree_MouseMove;
            m_oTree.ColumnMoved -= Tree_ColumnMoved;
            m_oTree.ColumnResized -= Tree_ColumnResized;
            m_oTreeContextMenu.Opening -= TreeContextMenu_Opening;
            // Unhooked along with the tree handlers, so the gear stops following resizes until
            // events are attached again.
            Resize -= Control_Resize;
            m_bEventsAttached = false;
        }

        /// <summary>
        /// The tree as XML: the columns in collection order, then every node with its cells and
        /// child nodes, for callers that read the results table.
        /// </summary>
        public string GetTreeAsXml()
        {
            XElement columns = new XElement("Columns");
            foreach (ColumnHeader column in m_oTree.Columns)
            {
                // Index is the collection position and DisplayIndex the on-screen position. An
                // untagged column, such as the name column, gets a null attribute, which XElement
                // skips.
                columns.Add(new XElement("Column",
                    new XAttribute("Index", column.Index),
                    new XAttribute("DisplayIndex", column.DisplayIndex),
                    new XAttribute("Text", column.Text ?? string.Empty),
                    new XAttribute("Width", column.Width.Absolute),
                    column.Tag != null ? new XAttribute("AttributeID", column.Tag.ToString()) : null));
            }

            XElement nodes = new XElement("Nodes");
            // Recursive, so child nodes nest inside their parent's Node element.
            AddNodesAsXml(nodes, m_oTree.Nodes);
            return new XElement("WorkspaceLocations", columns, nodes).ToString();
        }

        #endregion

        #region tree content

        /// <summary>
        /// A new wrapper around the same live collection is made on each read.
        /// </summary>
        public IWorkspaceLocationsNodeCollection Nodes => WorkspaceLocationsNodeCollection.CreateInstance(m_oTree.Nodes);

        public IWorkspaceLocationsNode SelectedNode
        {
            get => WorkspaceLocationsNode.CreateInstance(m_oTree.SelectedNode);
            // A null value or a wrapper of another type maps to a null Node.
            set => m_oTree.SelectedNode = InnerNode(value);
        }

        public IWorkspaceLocationsNodeCollection SelectedNodes => WorkspaceLocationsNodeCollection.CreateInstance(m_oTree.SelectedNodes);

        public IWorkspaceLocationsNode MouseOverNode => WorkspaceLocationsNode.CreateInstance(m_oTree.MouseOverNode);

        public IWorkspaceLocationsNode SuggestedLocationsNode => WorkspaceLocationsNode.CreateInstance(m_oSuggestedLocationsNode);

        public IWorkspaceLocationsNode RecentLocationsNode => WorkspaceLocationsNode.CreateInstance(m_oRecentLocationsNode);

        public IWorkspaceLocationsNode BrowsedLocationNode => WorkspaceLocationsNode.CreateInstance(m_oBrowsedLocationNode);

        public void AddSuggestedLocationsNode(string text)
        {
            AddGroupNode(m_oSuggestedLocationsNode, text);
        }

        public void AddRecentLocationsNode(string text)
        {
            AddGroupNode(m_oRecentLocationsNode, text);
        }

        /// <summary>
        /// The browsed group goes into the tree hidden; the dialog shows it once it holds the
        /// browsed folder.
        /// </summary>
        public void AddBrowsedLocationNode(string text)
        {
            // Hidden again on every call, even if the dialog had shown it before.
            m_oBrowsedLocationNode.Visible = false;
            AddGroupNode(m_oBrowsedLocationNode, text);
        }

        /// <summary>
        /// Makes a node that is not yet in the tree. A node with sub folders shows its expand
        /// button before it has children, so expanding it lets BeforeExpand fill it. Its name is
        /// its text, which an off-site location added from its tag shows as its path.
        /// </summary>
        public IWorkspaceLocationsNode CreateNode(string text, object tag = null, int hasSubFolders = 0, bool selectable = true, int imageIndex = -1)
        {
            // hasSubFolders above zero forces the expand button (for example, 3 gives Visible).
            // Zero or a negative value gives Auto.
            Node node = new Node(text)
            {
                Name = text,
                Tag = tag,
                Selectable = selectable,
                ImageIndex = imageIndex,
                ExpandVisibility = hasSubFolders > 0 ? eNodeExpandVisibility.Visible : eNodeExpandVisibility.Auto
            };
            // Gives the new node cells for the columns that exist now. Columns added later are
            // padded by AddProfileColumn or Initialize.
            EnsureCells(node);
            return WorkspaceLocationsNode.CreateInstance(node);
        }

        public void SelectNode(IWorkspaceLocationsNode node)
        {
            Node inner = InnerNode(node);
            m_oTree.SelectNode(inner, eTreeAction.Code);
            // Only scrolls when InnerNode found a node, so a foreign or null wrapper does no
            // scrolling.
            inner?.EnsureVisible();
        }

        /// <summary>
        /// Selects every selectable node the user can see, that is, not hidden and not inside a
        /// collapsed node.
        /// </summary>
        public void SelectAllSelectableNodes()
        {
            // The list is filtered to selectable nodes, so the non-selectable group nodes stay out
            // of the selection.
            m_oTree.ClearAndSelect(m_oTree.DisplayedNodes().FindAll(node => node.Selectable));
        }

        /// <summary>
        /// Fills the node's profile columns from the profile and keeps the profile for columns
        /// added later. A null profile leaves the cells empty.
        /// </summary>
        public void PopulateProfileColumns(IWorkspaceLocationsNode node, IWProfile profile)
        {
            Node inner = InnerNode(node);
            if (inner == null)
            {
                return;
            }
            // Remove before Add because Add throws on an existing key. With a null profile no
            // entry remains, so later columns leave this node's cells empty.
            m_oNodeProfiles.Remove(inner);
            if (profile != null)
            {
                m_oNodeProfiles.Add(inner, profile);
            }
            EnsureCells(inner);
            // Starts at 1 to skip the name column. With three columns, cells 1 and 2 are set from
            // the attributes tagged on columns 1 and 2.
            for (int index = 1; index < m_oTree.Columns.Count; index++)
            {
                inner.Cells[index].Text = GetProfileValue(profile, m_oTree.Columns[index].Tag);
            }
            // Cell text changes alone may not repaint, so the tree is invalidated.
            m_oTree.Invalidate();
        }

        #endregion

        #region options

        public bool MultiSelect
        {
            get => m_oTree.MultiSelect;
            set => m_oTree.MultiSelect = value;
        }

        public bool DragDropEnabled
        {
            get => m_oTree.DragDropEnabled;
            set => m_oTree.DragDropEnabled = value;
        }

        public bool AllowUserToReorderColumns
        {
            get => m_oTree.AllowUserToReorderColumns;
            set => m_oTree.AllowUserToReorderColumns = value;
        }

        #endregion

        #region images, menus, tooltips

        public void SetTreeImageList(ImageList imageList)
        {
            m_oTree.ImageList = imageList;
        }

        public void SetTreeContextMenuImageList(ImageList imageList)
        {
            m_oTreeContextMenu.ImageList = imageList;
        }

        public void SetTreeContextMenuImageScalingSize(Size size)
        {
            m_oTreeContextMenu.ImageScalingSize = size;
        }

        public void ClearTreeContextMenu()
        {
            m_oTreeContextMenu.Items.Clear();
        }

        public void AddToTreeContextMenu(ToolStripMenuItem item)
        {
            m_oTreeContextMenu.Items.Add(item);
        }

        public void SetTreeTooltip(ToolTip toolTip, string text)
        {
            toolTip.SetToolTip(m_oTree, text);
        }

        #endregion

        #region columns

        public IWorkspaceLocationsColumnHeader FirstColumnHeader => WorkspaceLocationsColumnHeader.CreateInstance(m_oTree.Columns[0]);

        public IWorkspaceLocationsColumnHeaderCollection Columns => WorkspaceLocationsColumnHeaderCollection.CreateInstance(m_oTree.Columns);

        /// <summary>
        /// Appends a column for the profile attribute and fills it for every node whose profile is
        /// known. A column without a caption is named after its attribute.
        /// </summary>
        public void AddProfileColumn(GridColumn column, bool isSortingEnabled)
        {
            // A null or empty caption falls back to the caption EMMUtilities gives for the
            // attribute.
            string caption = string.IsNullOrEmpty(column.Caption) ? EMMUtilities.GetCaption(column.AttributeID) : column.Caption;
            ColumnHeader header = new ColumnHeader(caption)
            {
                Name = column.AttributeID.ToString(),
                Tag = column.AttributeID,
                SortingEnabled = isSortingEnabled
            };
            // A width of zero or less becomes 100 pixels.
            header.Width.Absolute = column.Width > 0 ? column.Width : 100;
            m_oTree.Columns.Add(header);

            // Read after Add, so it is the new last index, which matches the cell EnsureCells
            // appends to each node.
            int index = header.Index;
            foreach (Node node in AllNodes(m_oTree.Nodes))
            {
                // Padding comes first so Cells[index] exists. Nodes with no stored profile keep
                // that cell empty.
                EnsureCells(node);
                IWProfile profile;
                if (m_oNodeProfiles.TryGetValue(node, out profile))
                {
                    node.Cells[index].Text = GetProfileValue(profile, column.AttributeID);
                }
            }
            // The gear is repositioned after a column is added.
            UpdateGearLocation();
        }

        /// <summary>
        /// Removes the column at the collection index together with that cell of every node. The
        /// first column stays.
        /// </summary>
        public void RemoveProfileColumn(int index)
        {
            // Index 0 (the name column) and out-of-range indexes are ignored. With three columns,
            // 3 does nothing.
            if (index <= 0 || index >= m_oTree.Columns.Count)
            {
                return;
            }
            // Removing the same index from each node's cells keeps the later cells matched to
            // their shifted columns. Nodes too short to have that cell are skipped.
            m_oTree.Columns.RemoveAt(index);
            foreach (Node node in AllNodes(m_oTree.Nodes))
            {
                if (index < node.Cells.Count)
                {
                    node.Cells.RemoveAt(index);
                }
            }
        }

        public IWorkspaceLocationsColumnHeader ColumnAtDisplayIndex(int index)
        {
            return WorkspaceLocationsColumnHeader.CreateInstance(m_oTree.Columns.ColumnAtDisplayIndex(index));
        }

        /// <summary>
        /// Setting a column's display index leaves the others as they are; the tree renumbers them
        /// all in display order here and draws the header again.
        /// </summary>
        public void InvalidateDisplayIndexes()
        {
            // Works with ColumnAtDisplayIndex after a caller changes a column's DisplayIndex.
            m_oTree.Columns.InvalidateDisplayIndexes();
        }

        #endregion

        #region tree events

        private void AttachEvents()
        {
            // Returns early so a repeated call leaves each handler subscribed once.
            if (m_bEventsAttached)
            {
                return;
            }
            m_oTree.BeforeExpand += Tree_BeforeExpand;
            m_oTree.NodeDoubleClick += Tree_NodeDoubleClick;
            m_oTree.NodeMouseDown += Tree_NodeMouseDown;
            m_oTree.NodeMouseLeave += Tree_NodeMouseLeave;
            m_oTree.NodeMouseHover += Tree_NodeMouseHover;
            m_oTree.KeyUp += Tree_KeyUp;
            m_oTree.MouseClick += Tree_MouseClick;
            m_oTree.MouseDown += Tree_MouseDown;
            m_oTree.MouseMove += Tree_MouseMove;
            m_oTree.ColumnMoved += Tree_ColumnMoved;
            m_oTree.ColumnResized += Tree_ColumnResized;
            m_oTreeContextMenu.Opening += TreeContextMenu_Opening;
            // The Resize of this control, not of the tree, keeps the gear at the right edge.
            Resize += Control_Resize;
            m_bEventsAttached = true;
        }

        private void Tree_BeforeExpand(object sender, AdvTreeNodeCancelEventArgs e)
        {
            // Only the node is passed on; the cancel flag in e is not given to handlers.
            BeforeExpand?.Invoke(this, WorkspaceLocationsNode.CreateInstance(e.Node));
        }

        private void Tree_NodeDoubleClick(object sender, TreeNodeMouseEventArgs e)
        {
            NodeDoubleClick?.Invoke(this, WorkspaceLocationsNode.CreateInstance(e.Node));
        }

        private void Tree_NodeMouseDown(object sender, TreeNodeMouseEventArgs e)
        {
            NodeMouseDown?.Invoke(this, WorkspaceLocationsNode.CreateInstance(e.Node));
        }

        private void Tree_NodeMouseLeave(object sender, TreeNodeMouseEventArgs e)
        {
            NodeMouseLeave?.Invoke(this, WorkspaceLocationsNode.CreateInstance(e.Node));
        }

        private void Tree_NodeMouseHover(object sender, TreeNodeMouseEventArgs e)
        {
            NodeMouseHover?.Invoke(this, WorkspaceLocationsNode.CreateInstance(e.Node));
        }

        private void Tree_KeyUp(object sender, KeyEventArgs e)
        {
            TreeKeyUp?.Invoke(this, e);
        }

        private void Tree_MouseClick(object sender, MouseEventArgs e)
        {
            TreeMouseClick?.Invoke(this, e);
        }

        /// <summary>
        /// A left press on a node arms a drag; the drag starts once the mouse leaves the system
        /// drag rectangle around that point.
        /// </summary>
        private void Tree_MouseDown(object sender, MouseEventArgs e)
        {
            // Reset on every press, so a press on empty space or with another button disarms any
            // earlier drag.
            m_oDragBox = Rectangle.Empty;
            if (e.Button == MouseButtons.Left && m_oTree.GetNodeAt(e.X, e.Y) != null)
            {
                Size dragSize = SystemInformation.DragSize;
                // Centred on the press point. With a 4 by 4 DragSize at (100, 50), the box is (98,
                // 48) to (102, 52).
                m_oDragBox = new Rectangle(new Point(e.X - dragSize.Width / 2, e.Y - dragSize.Height / 2), dragSize);
            }
        }

        /// <summary>
        /// Drags a copy of the selected nodes as WorkspaceLocationsDragDropData, which the
        /// dialog's selected-locations list accepts.
        /// </summary>
        private void Tree_MouseMove(object sender, MouseEventArgs e)
        {
            // No drag starts while dragging is off, the left button is up, nothing is armed, or
            // the mouse is still inside the box.
            if (!m_oTree.DragDropEnabled || (e.Button & MouseButtons.Left) != MouseButtons.Left ||
                m_oDragBox == Rectangle.Empty || m_oDragBox.Contains(e.X, e.Y))
            {
                return;
            }
            // Disarmed before DoDragDrop, so one press starts at most one drag.
            m_oDragBox = Rectangle.Empty;
            if (m_oTree.SelectedNodes.Count == 0)
            {
                return;
            }

            // The selected nodes are gathered into a separate NodeCollection for the drag data.
            NodeCollection dragged = new NodeCollection();
            foreach (Node node in m_oTree.SelectedNodes)
            {
                dragged.Add(node);
            }
            WorkspaceLocationsDragDropData data = new WorkspaceLocationsDragDropData
            {
                SelectedNodes = WorkspaceLocationsNodeCollection.CreateInstance(dragged)
            };
            // DoDragDrop does not return until the drop ends. Copy is the only effect offered.
            m_oTree.DoDragDrop(new DataObject(data), DragDropEffects.Copy);
        }

        private void Tree_ColumnMoved(object sender, ColumnMovedEventArgs e)
        {
            // Only display indexes are passed on; the column's own index is not included.
            ColumnMoved?.Invoke(this, new WorkspaceLocationsColumnMovedEventArgs
            {
                OldColumnDisplayIndex = e.OldColumnDisplayIndex,
                NewColumnDisplayIndex = e.NewColumnDisplayIndex
            });
        }

        private void Tree_ColumnResized(object sender, EventArgs e)
        {
            ColumnResized?.Invoke(this, e);
        }

        /// <summary>
        /// The dialog fills the menu for the node under the mouse; with nothing in it the menu is
        /// not shown.
        /// </summary>
        private void TreeContextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            TreeContextMenuOpening?.Invoke(this, EventArgs.Empty);
            // Handlers fill the menu while the event runs. If it is still empty afterwards,
            // cancelling stops an empty menu from appearing.
            if (m_oTreeContextMenu.Items.Count == 0)
            {
                e.Cancel = true;
            }
        }

        private void Control_Resize(object sender, EventArgs e)
        {
            UpdateGearLocation();
        }

        private void GearButton_Click(object sender, EventArgs e)
        {
            ClickGearColumn();
        }

        private void ColumnChooser_PropertyAdded(object sender, WPropertiesSelectionChangedEventArgs e)
        {
            // Only the attribute is reported; no column is added here.
            ColumnAdded?.Invoke(this, e.AttributeID);
        }

        private void ColumnChooser_PropertyRemoved(object sender, WPropertiesSelectionChangedEventArgs e)
        {
            // Finds the first column tagged with the attribute and reports its collection index,
            // the value RemoveProfileColumn expects. If none matches, nothing is raised.
            foreach (ColumnHeader column in m_oTree.Columns)
            {
                if (column.Tag is WSProfileAttributeID && (WSProfileAttributeID)column.Tag == e.AttributeID)
                {
                    ColumnRemoved?.Invoke(this, column.Index);
                    return;
                }
            }
        }

        #endregion

        #region helpers

        private void CreateGroupNodes()
        {
            // Called by the constructor and DisposeAllNodesAndImages; each call replaces all three
            // fields with new nodes.
            m_oSuggestedLocationsNode = CreateGroupNode(SUGGESTED_LOCATIONS_NODE);
            m_oRecentLocationsNode = CreateGroupNode(RECENT_LOCATIONS_NODE);
            m_oBrowsedLocationNode = CreateGroupNode(BROWSED_LOCATION_NODE);
        }

        private static Node CreateGroupNode(string name)
        {
            // Not selectable, so clicks and SelectAllSelectableNodes never select a group heading.
            return new Node
            {
                Name = name,
                Selectable = false,
                ExpandVisibility = eNodeExpandVisibility.Auto
            };
        }

        private void AddGroupNode(Node group, string text)
        {
            // The text is updated on every call, but the Contains check adds the node to the tree
            // only once.
            group.Text = text;
            EnsureCells(group);
            if (!m_oTree.Nodes.Contains(group))
            {
                m_oTree.Nodes.Add(group);
            }
        }

        /// <summary>
        /// Gives the node one cell per column, so cell i always belongs to column i.
        /// </summary>
        private void EnsureCells(Node node)
        {
            // Only pads and never removes cells. RemoveProfileColumn takes extra cells off.
            while (node.Cells.Count < m_oTree.Columns.Count)
            {
                node.Cells.Add(new Cell(string.Empty));
            }
        }

        private static Node InnerNode(IWorkspaceLocationsNode node)
        {
            // Gives null for a null wrapper or one that is not a WorkspaceLocationsNode.
            return (node as WorkspaceLocationsNode)?.InnerNode as Node;
        }

        private static string GetProfileValue(IWProfile profile, object attribute)
        {
            // The name column's Tag is not an attribute ID, so it and a missing profile give an
            // empty string.
            if (profile == null || !(attribute is WSProfileAttributeID))
            {
                return string.Empty;
            }
            WSProfileAttributeID attributeID = (WSProfileAttributeID)attribute;
            object value = profile.GetAttributeValueByID(attributeID);
            // Dates show the short date only, as in the selected-locations list.
            if (attributeID == WSProfileAttributeID.WSProfileAttributeID_DocCreationDate
                || attributeID == WSProfileAttributeID.WSProfileAttributeID_DocAuthorDate
                || attributeID == WSProfileAttributeID.WSProfileAttributeID_DocRevisionDate
                || attributeID == WSProfileAttributeID.WSProfileAttributeID_DocAccessDate)
            {
                // "d" is the short date format string.
                return EMMUtilities.FormatValue(value, "d");
            }
            return EMMUtilities.FormatValue(value);
        }

        private void AddNodesAsXml(XElement parent, NodeCollection nodes)
        {
            foreach (Node node in nodes)
            {
                XElement element = new XElement("Node",
                    new XAttribute("Name", node.Name ?? string.Empty),
                    new XAttribute("Text", node.Text ?? string.Empty),
                    new XAttribute("Selectable", node.Selectable),
                    new XAttribute("Visible", node.Visible),
                    new XAttribute("Expanded", node.Expanded),
                    new XAttribute("Selected", m_oTree.SelectedNodes.Contains(node)));
                // Cell 0 is skipped because the name is already in Text. The loop stops at the
                // shorter of the cell count and the column count.
                for (int index = 1; index < node.Cells.Count && index < m_oTree.Columns.Count; index++)
                {
                    element.Add(new XElement("Cell", new XAttribute("Column", index), node.Cells[index].Text ?? string.Empty));
                }
                AddNodesAsXml(element, node.Nodes);
                parent.Add(element);
            }
        }

        /// <summary>
        /// Yields the node first, then its descendants, giving a depth-first pre-order walk.
        /// </summary>
        private static IEnumerable<Node> AllNodesIncluding(Node node)
        {
            yield return node;
            foreach (Node child in AllNodes(node.Nodes))
            {
                yield return child;
            }
        }

        /// <summary>
        /// Lazy, so the tree must not be changed while a caller is still enumerating it.
        /// </summary>
        private static IEnumerable<Node> AllNodes(NodeCollection nodes)
        {
            foreach (Node node in nodes)
            {
                foreach (Node inner in AllNodesIncluding(node))
                {
                    yield return inner;
                }
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Handlers come off first, so no tree event reaches this control while it is being
                // disposed.
                RemoveEvents();
                // The menu items belong to the dialog, so they are taken off before the menu goes.
                m_oTreeContextMenu.Items.Clear();
                // The menu was created in the constructor and belongs to this control, so it is
                // disposed here.
                m_oTreeContextMenu.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
