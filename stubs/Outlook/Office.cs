// Stand-in for Office core (Microsoft.Office.Core), stdole and the VSTO namespaces the add-in only imports.
namespace Microsoft.Office.Core
{
    // Exactly these three members: EMMUIAutomation.MockRibbonControl implements the interface.
    public interface IRibbonControl
    {
        string Id { get; }
        object Context { get; }
        string Tag { get; }
    }

    // The add-in object Office asks for its ribbon XML, once for each kind of window.
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    // What the ribbon's onLoad callback receives: invalidating makes Office ask the control's callbacks again.
    public interface IRibbonUI
    {
        void Invalidate();
        void InvalidateControl(string ControlID);
    }

    public enum MsoCTPDockPosition
    {
        msoCTPDockPositionLeft = 0,
        msoCTPDockPositionTop = 1,
        msoCTPDockPositionRight = 2,
        msoCTPDockPositionBottom = 3,
        msoCTPDockPositionFloating = 4
    }

    public enum MsoCTPDockPositionRestrict
    {
        msoCTPDockPositionRestrictNone = 0,
        msoCTPDockPositionRestrictNoChange = 1,
        msoCTPDockPositionRestrictNoHorizontal = 2,
        msoCTPDockPositionRestrictNoVertical = 3
    }
}

namespace stdole
{
    public interface IPictureDisp
    {
    }

    public interface StdPicture : IPictureDisp
    {
    }

    // A picture made from an image, as the conversion of a bitmap to a COM picture gives.
    public class StdPictureClass : StdPicture
    {
        public StdPictureClass(System.Drawing.Image image)
        {
            Image = image;
        }

        public System.Drawing.Image Image { get; private set; }
    }
}

namespace Microsoft.Office.Tools.Common
{
    internal static class NamespaceMarker
    {
    }
}

namespace Microsoft.Office.Tools.Outlook
{
    internal static class NamespaceMarker
    {
    }
}

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    internal static class NamespaceMarker
    {
    }
}
