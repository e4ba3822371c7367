/*
 * Three-valued setting, Auto, Visible or Hidden, with Auto first and so the default.
 */
namespace teldeRa
{
    public enum EWorkspaceLocationsNodeExpandVisibility
    {
        Auto,
        Visible,
        Hidden
    }
}
