// Stand-in for the maker's forms library (iwForms): tracker pane browser control; shows the address it was given.
using System.Drawing;
using daldaTia.IWInterfaces;

namespace iwForms
{
    public class WTrackerPaneUserControl : WWorkPaneUserControl
    {
        public WTrackerPaneUserControl()
        {
            Name = "WTrackerPaneUserControl";
        }

        public static IWWorkPaneUserControl CreateTrackerPaneUserControl(int width, int height)
        {
            WWorkPaneUserControl control = WBrowserPreloaders.Instance?.TakePreloaded(EBrowserPreloaderTypes.TrackerPane);
            if (!(control is WTrackerPaneUserControl))
            {
                control?.Dispose();
                control = new WTrackerPaneUserControl();
            }
            control.Size = new Size(width, height);
            return control;
        }
    }
}
