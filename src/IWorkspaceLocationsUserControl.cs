/*
 * Everything the filing dialog needs from the workspace-locations tree: placing the control, three
 * fixed group nodes (suggested, recent, browsed), creating and selecting nodes, profile columns,
 * the context menu and tooltip, and change notifications. Nodes and columns reach callers only
 * through the IWorkspaceLocations* interfaces, so callers never deal with the control's own node
 * or header types. Node events pass the affected node itself as the event argument.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using daldaTia.IWInterfaces;
using pelveVioEMMCommon;

namespace teldeRa
{
    /// <summary>
    /// The workspace-locations tree of the filing dialog: nodes, profile columns, the gear column
    /// chooser, its context menu and tooltip, behind one interface so the dialog never touches the
    /// tree control itself.
    /// </summary>
    public interface IWorkspaceLocationsUserControl
    {
        Control AsControl();
        void AddToControls(Control.ControlCollection controls);
        void Initialize();
        void InitializeGearControl();
        void UpdateGearLocation();
        void ClickGearColumn();
        void FocusTree();
        void SelectTree();
        void RefreshTree();
        void SuspendTreeLayout();
        void ResumeTreeLayout();
        void DisposeAllNodesAndImages();
        void RemoveEvents();
        string GetTreeAsXml();

        IWorkspaceLocationsNodeCollection Nodes { get; }
        IWorkspaceLocationsNode SelectedNode { get; set; }
        IWorkspaceLocationsNodeCollection SelectedNodes { get; }
        IWorkspaceLocationsNode MouseOverNode { get; }
        IWorkspaceLocationsNode SuggestedLocationsNode { get; }
        IWorkspaceLocationsNode RecentLocationsNode { get; }
        IWorkspaceLocationsNode BrowsedLocationNode { get; }
        void AddSuggestedLocationsNode(string text);
        void AddRecentLocationsNode(string text);
        void AddBrowsedLocationNode(string text);
        /// <summary>
        /// Called with only text, the node has no Tag, hasSubFolders 0, is selectable and uses
        /// imageIndex -1. hasSubFolders is an int, not a bool.
        /// </summary>
        IWorkspaceLocationsNode CreateNode(string text, object tag = null, int hasSubFolders = 0, bool selectable = true, int imageIndex = -1);
        void SelectNode(IWorkspaceLocationsNode node);
        void SelectAllSelectableNodes();
        void PopulateProfileColumns(IWorkspaceLocationsNode node, IWProfile profile);

        /// <summary>
        /// MultiSelect, DragDropEnabled and AllowUserToReorderColumns are write-only, so callers
        /// cannot read these settings back through this interface.
        /// </summary>
        bool MultiSelect { set; }
        bool DragDropEnabled { set; }
        bool AllowUserToReorderColumns { set; }

        void SetTreeImageList(ImageList imageList);
        void SetTreeContextMenuImageList(ImageList imageList);
        void SetTreeContextMenuImageScalingSize(Size size);
        void ClearTreeContextMenu();
        void AddToTreeContextMenu(ToolStripMenuItem item);
        void SetTreeTooltip(ToolTip toolTip, string text);

        IWorkspaceLocationsColumnHeader FirstColumnHeader { get; }
        IWorkspaceLocationsColumnHeaderCollection Columns { get; }
        void AddProfileColumn(GridColumn column, bool isSortingEnabled);
        void RemoveProfileColumn(int index);
        /// <summary>
        /// This looks up a column by display order, which is not the same as Columns[index] once
        /// columns have been reordered. Each header's DisplayIndex holds its display position.
        /// </summary>
        IWorkspaceLocationsColumnHeader ColumnAtDisplayIndex(int index);
        void InvalidateDisplayIndexes();

        event EventHandler<IWorkspaceLocationsNode> BeforeExpand;
        event EventHandler<IWorkspaceLocationsNode> NodeDoubleClick;
        event EventHandler<IWorkspaceLocationsNode> NodeMouseDown;
        event EventHandler<IWorkspaceLocationsNode> NodeMouseLeave;
        event EventHandler<IWorkspaceLocationsNode> NodeMouseHover;
        event KeyEventHandler TreeKeyUp;
        event MouseEventHandler TreeMouseClick;
        event EventHandler TreeContextMenuOpening;
        event EventHandler<WorkspaceLocationsColumnMovedEventArgs> ColumnMoved;
        event EventHandler ColumnResized;
        /// <summary>
        /// Column events carry different payloads: ColumnMoved its own args type, ColumnAdded a
        /// WSProfileAttributeID, and ColumnRemoved an int.
        /// </summary>
        event EventHandler<WSProfileAttributeID> ColumnAdded;
        event EventHandler<int> ColumnRemoved;
    }
}
