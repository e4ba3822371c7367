/*
 * Contract for one column header of the workspace-locations tree: caption, image, absolute width,
 * position among displayed columns, sort state and a free Tag object.
 */
using System.Drawing;

namespace teldeRa
{
    public interface IWorkspaceLocationsColumnHeader
    {
        Image Image { get; set; }
        string Text { get; set; }
        int AbsoluteWidth { get; set; }
        int DisplayIndex { get; set; }
        object Tag { get; set; }
        bool SortingEnabled { get; set; }
        EWorkspaceLocationsSortDirection SortDirection { get; set; }
    }
}
