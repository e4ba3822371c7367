/*
 * Indexed, read-only view of the tree's column headers, which can also be copied to an array.
 */
namespace teldeRa
{
    public interface IWorkspaceLocationsColumnHeaderCollection
    {
        IWorkspaceLocationsColumnHeader[] ToArray();
        IWorkspaceLocationsColumnHeader this[int index] { get; }
        int Count { get; }
    }
}
