// Stand-in for the maker's application controls library (daldaTia.APP): list view of the selected filing locations.
using System.Windows.Forms;

namespace daldaTia.APP
{
    public class CustomListView : ListView
    {
        public CustomListView()
        {
            DoubleBuffered = true;
        }
    }
}
