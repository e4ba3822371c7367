/*
 * Three-valued setting whose default, zero, is None rather than a sort order.
 */
namespace teldeRa
{
    public enum EWorkspaceLocationsSortDirection
    {
        None,
        Ascending,
        Descending
    }
}
