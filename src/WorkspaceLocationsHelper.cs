/*
 * Wraps DevComponents AdvTree column headers, nodes and their collections behind
 * IWorkspaceLocations* interfaces, so callers work without AdvTree types. Each wrapper holds one
 * AdvTree object and forwards properties to it, translating the sort and expand enums in both
 * directions. CreateInstance returns null for null input, while the private constructors throw.
 * Accessors, indexers and ToArray build new wrappers on every call, so node wrappers compare equal
 * by the wrapped node, and collections unwrap nodes through InnerNode before passing them to
 * AdvTree. The file also defines the event arguments for a moved column and the drag-and-drop
 * payload.
 */
using DevComponents.AdvTree;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace teldeRa
{
    /// <summary>
    /// Event data for a column reorder, giving its display index before and after the move.
    /// </summary>
    public class WorkspaceLocationsColumnMovedEventArgs : EventArgs
    {
        public int OldColumnDisplayIndex { get; set; }

        public int NewColumnDisplayIndex { get; set; }
    }

    /// <summary>
    /// Drag-and-drop payload carrying the nodes selected when the drag began.
    /// </summary>
    public class WorkspaceLocationsDragDropData
    {
        public IWorkspaceLocationsNodeCollection SelectedNodes { get; set; }
    }

    #region interface wrapper
    /// <summary>
    /// Forwards each property to one AdvTree column header.
    /// </summary>
    public class WorkspaceLocationsColumnHeader : IWorkspaceLocationsColumnHeader
    {
        private DevComponents.AdvTree.ColumnHeader Header { get; set; }

        /// <summary>
        /// Private so callers go through CreateInstance, which turns null into null instead of
        /// throwing.
        /// </summary>
        private WorkspaceLocationsColumnHeader(DevComponents.AdvTree.ColumnHeader header)
        {
            Header = header ?? throw new ArgumentNullException(nameof(header));
        }

        public static IWorkspaceLocationsColumnHeader CreateInstance(DevComponents.AdvTree.ColumnHeader header)
        {
            if (null != header)
                return new WorkspaceLocationsColumnHeader(header);
            return null;
        }
        public Image Image { get => Header.Image; set => Header.Image = value; }
        public string Text { get => Header.Text; set => Header.Text = value; }
        /// <summary>
        /// Reads and writes only the absolute part of the header width.
        /// </summary>
        public int AbsoluteWidth { get => Header.Width.Absolute; set => Header.Width.Absolute = value; }
        public int DisplayIndex { get => Header.DisplayIndex; set => Header.DisplayIndex = value; }

        public object Tag { get => Header.Tag; set => Header.Tag = value; }

        public bool SortingEnabled { get => Header.SortingEnabled; set => Header.SortingEnabled = value; }

        /// <summary>
        /// Ascending and descending map one to one; any other AdvTree value reads as None, and any
        /// other value written sets None.
        /// </summary>
        public EWorkspaceLocationsSortDirection SortDirection
        {
            get
            {
                EWorkspaceLocationsSortDirection eWPLDirection = EWorkspaceLocationsSortDirection.None;
                switch (Header.SortDirection)
                {
                    case DevComponents.AdvTree.eSortDirection.Ascending:
                        eWPLDirection = EWorkspaceLocationsSortDirection.Ascending;
                        break;
                    case DevComponents.AdvTree.eSortDirection.Descending:
                        eWPLDirection = EWorkspaceLocationsSortDirection.Descending;
                        break;
                    default:
                        break;
                }
                return eWPLDirection;
            }
            set
            {
                switch (value)
                {
                    case EWorkspaceLocationsSortDirection.Ascending:
                        Header.SortDirection = DevComponents.AdvTree.eSortDirection.Ascending;
                        break;
                    case EWorkspaceLocationsSortDirection.Descending:
                        Header.SortDirection = DevComponents.AdvTree.eSortDirection.Descending;
                        break;
                    default:
                        Header.SortDirection = DevComponents.AdvTree.eSortDirection.None;
                        break;
                }

            }
        }
    }

    /// <summary>
    /// Read-only view over an AdvTree header collection.
    /// </summary>
    public class WorkspaceLocationsColumnHeaderCollection : IWorkspaceLocationsColumnHeaderCollection
    {
        private DevComponents.AdvTree.ColumnHeaderCollection HeaderCollection { get; set; }

        private WorkspaceLocationsColumnHeaderCollection(DevComponents.AdvTree.ColumnHeaderCollection collection)
        {
            HeaderCollection = collection ?? throw new ArgumentNullException(nameof(collection));
        }

        public static IWorkspaceLocationsColumnHeaderCollection CreateInstance(DevComponents.AdvTree.ColumnHeaderCollection collection)
        {
            if (null != collection)
                return new WorkspaceLocationsColumnHeaderCollection(collection);
            return null;
        }

        /// <summary>
        /// Builds new header wrappers in collection order on each call, enumerating through IList.
        /// </summary>
        public IWorkspaceLocationsColumnHeader[] ToArray()
        {
            List<IWorkspaceLocationsColumnHeader> headers = new List<IWorkspaceLocationsColumnHeader>();
            foreach (DevComponents.AdvTree.ColumnHeader header in HeaderCollection as System.Collections.IList)
            {
                headers.Add(WorkspaceLocationsColumnHeader.CreateInstance(header));
            }
            return headers.ToArray();
        }
        /// <summary>
        /// A new wrapper on each access; index checks are left to AdvTree.
        /// </summary>
        public IWorkspaceLocationsColumnHeader this[int index] => WorkspaceLocationsColumnHeader.CreateInstance(HeaderCollection[index]);
        public int Count => HeaderCollection.Count;
    }

    /// <summary>
    ///  wrap around DevComponents.AdvTree.Node
    /// </summary>
    public class WorkspaceLocationsNode : IWorkspaceLocationsNode
    {
        /// <summary>
        /// The wrapped AdvTree node; never null, because the constructor rejects null.
        /// </summary>
        private DevComponents.AdvTree.Node Node { get; set; }

        private WorkspaceLocationsNode(DevComponents.AdvTree.Node node)
        {
            Node = node ?? throw new ArgumentNullException(nameof(node));
        }

        public static IWorkspaceLocationsNode CreateInstance(DevComponents.AdvTree.Node node)
        {
            if (node != null)
                return new WorkspaceLocationsNode(node);
            return null;
        }

        /// <summary>
        /// Used by the collection wrapper to unwrap nodes and by Equals and GetHashCode.
        /// </summary>
        internal Object InnerNode { get => Node; }
        /// <summary>
        /// A new collection wrapper on each access.
        /// </summary>
        public IWorkspaceLocationsNodeCollection Nodes { get => WorkspaceLocationsNodeCollection.CreateInstance(Node.Nodes); }
        public string Name { get => Node.Name; set => Node.Name = value; }
        public object Tag { get => Node.Tag; set => Node.Tag = value; }
        public bool Selectable { get => Node.Selectable; set => Node.Selectable = value; }
        public bool Visible { get => Node.Visible; set => Node.Visible = value; }

        public void Expand()
        {
            Node.Expand();
        }

        public string Text { get => Node.Text; set => Node.Text = value; }
        /// <summary>
        /// Null for a root node, because CreateInstance returns null for a null parent.
        /// </summary>
        public IWorkspaceLocationsNode Parent => WorkspaceLocationsNode.CreateInstance(Node.Parent);

        /// <summary>
        /// Visible and Hidden map one to one; anything else reads as Auto and writing anything else
        /// sets Auto.
        /// </summary>
        public EWorkspaceLocationsNodeExpandVisibility ExpandVisibility
        {
            get
            {
                EWorkspaceLocationsNodeExpandVisibility expVisible = EWorkspaceLocationsNodeExpandVisibility.Auto;
                switch (Node.ExpandVisibility)
                {
                    case DevComponents.AdvTree.eNodeExpandVisibility.Visible:
                        expVisible = EWorkspaceLocationsNodeExpandVisibility.Visible;
                        break;
                    case DevComponents.AdvTree.eNodeExpandVisibility.Hidden:
                        expVisible = EWorkspaceLocationsNodeExpandVisibility.Hidden;
                        break;
                    default:
                        break;
                }
                return expVisible;
            }
            set
            {
                switch (value)
                {
                    case EWorkspaceLocationsNodeExpandVisibility.Visible:
                        Node.ExpandVisibility = DevComponents.AdvTree.eNodeExpandVisibility.Visible;
                        break;
                    case EWorkspaceLocationsNodeExpandVisibility.Hidden:
                        Node.ExpandVisibility = DevComponents.AdvTree.eNodeExpandVisibility.Hidden;
                        break;
                    default:
                        Node.ExpandVisibility = DevComponents.AdvTree.eNodeExpandVisibility.Auto;
                        break;
                }
            }
        }

        /// <summary>
        /// Null when there is no earlier visible node; NextVisibleNode likewise at the end.
        /// </summary>
        public IWorkspaceLocationsNode PrevVisibleNode => WorkspaceLocationsNode.CreateInstance(Node.PrevVisibleNode);
        public void EnsureVisible()
        {
            Node.EnsureVisible();
        }

        public IWorkspaceLocationsNode NextVisibleNode => WorkspaceLocationsNode.CreateInstance(Node.NextVisibleNode);
        public int Index => Node.Index;

        /// <summary>
        /// Two wrappers built by separate accessor calls for the same AdvTree node compare equal;
        /// GetHashCode uses the same node, so the two agree.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is WorkspaceLocationsNode w)) return false;
            return InnerNode.Equals(w.InnerNode);
        }

        public override int GetHashCode()
        {
            return InnerNode.GetHashCode();
        }

    }

    /// <summary>
    /// Mutable view over an AdvTree node collection; changes go straight to the tree.
    /// </summary>
    public class WorkspaceLocationsNodeCollection : IWorkspaceLocationsNodeCollection
    {
        private DevComponents.AdvTree.NodeCollection NodeCollection { get; set; }

        private WorkspaceLocationsNodeCollection(DevComponents.AdvTree.NodeCollection collection)
        {
            NodeCollection = collection ?? throw new ArgumentNullException(nameof(collection));
        }

        public static IWorkspaceLocationsNodeCollection CreateInstance(DevComponents.AdvTree.NodeCollection collection)
        {
            if (collection != null)
                return new WorkspaceLocationsNodeCollection(collection);
            return null;
        }

        public IWorkspaceLocationsNode[] ToArray()
        {
            List<IWorkspaceLocationsNode> nodes = new List<IWorkspaceLocationsNode>();
            foreach (var node in NodeCollection as System.Collections.IList)
            {
                // An element that is not an AdvTree node becomes a null entry, because the cast
                // yields null.
                nodes.Add(WorkspaceLocationsNode.CreateInstance(node as DevComponents.AdvTree.Node));
            }
            return nodes.ToArray();
        }
        public IWorkspaceLocationsNode this[int index] => WorkspaceLocationsNode.CreateInstance(NodeCollection[index]);    // EMM_1523 for proper cast operator
        public int Count => NodeCollection.Count;
        public void RemoveAt(int index)
        {
            NodeCollection.RemoveAt(index);
        }

        public bool Contains(IWorkspaceLocationsNode value)
        {
            // Unwraps the node; a value that is not a WorkspaceLocationsNode reaches AdvTree as
            // null.
            return NodeCollection.Contains((value as WorkspaceLocationsNode)?.InnerNode as DevComponents.AdvTree.Node);
        }

        public void Remove(IWorkspaceLocationsNode value)
        {
            NodeCollection.Remove((value as WorkspaceLocationsNode)?.InnerNode as DevComponents.AdvTree.Node);
        }

        public void Add(IWorkspaceLocationsNode value)
        {
            NodeCollection.Add((value as WorkspaceLocationsNode)?.InnerNode as DevComponents.AdvTree.Node);
        }

        public void Sort()
        {
            // Sorting order is whatever AdvTree applies to its nodes.
            NodeCollection.Sort();
        }
    }
    #endregion wrapper
}
