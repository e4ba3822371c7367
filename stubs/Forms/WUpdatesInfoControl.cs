// Stand-in for the maker's forms library (iwForms): the "updates installed" info bar shown in a task pane.
using System.Windows.Forms;
using daldaTia.IWInterfaces;

namespace iwForms
{
    public class WUpdatesInfoControl : UserControl, IWUpdatesInfoControl
    {
        private WUpdatesInfoControl()
        {
            var label = new Label
            {
                Name = "labelUpdatesInstalled",
                Text = "Updates have been installed.",
                Dock = DockStyle.Fill,
                Padding = new Padding(6)
            };
            Controls.Add(label);
            Name = "WUpdatesInfoControl";
        }

        public static IWUpdatesInfoControl CreateInstance()
        {
            return new WUpdatesInfoControl();
        }

        public UserControl AsControl()
        {
            return this;
        }
    }
}
