/*
 * Contract for the children of a node or of the tree root: indexed read, a membership test, add,
 * removal by value or by index, sorting, and a copy as an array.
 */
namespace teldeRa
{
    public interface IWorkspaceLocationsNodeCollection
    {
        IWorkspaceLocationsNode[] ToArray();
        IWorkspaceLocationsNode this[int index] { get; }
        int Count { get; }
        void RemoveAt(int index);
        bool Contains(IWorkspaceLocationsNode value);
        void Remove(IWorkspaceLocationsNode value);
        void Add(IWorkspaceLocationsNode value);
        void Sort();
    }
}
