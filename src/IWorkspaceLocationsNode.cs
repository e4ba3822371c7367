/*
 * Contract for one tree node: its children, name, text and Tag, whether it can be selected or
 * shown, how its expand indicator appears, and moves to its parent or to the neighbouring visible
 * nodes.
 */
namespace teldeRa
{
    /// <summary>
    /// A node of the workspace-locations tree.
    /// </summary>
    public interface IWorkspaceLocationsNode
    {
        IWorkspaceLocationsNodeCollection Nodes { get; }
        string Name { get; set; }
        object Tag { get; set; }
        bool Selectable { get; set; }
        bool Visible { get; set; }
        void Expand();
        string Text { get; set; }
        IWorkspaceLocationsNode Parent { get; }
        EWorkspaceLocationsNodeExpandVisibility ExpandVisibility { get; set; }
        IWorkspaceLocationsNode PrevVisibleNode { get; }
        void EnsureVisible();
        IWorkspaceLocationsNode NextVisibleNode { get; }
        int Index { get; }
    }
}
