// Stand-in for the maker's list/tree control library (daldaTia.AdvTree): a details-view ListView.
using System.Windows.Forms;

namespace daldaTia.AdvTree
{
    public class AdvTreeList : ListView
    {
        public AdvTreeList()
        {
            View = View.Details;
            FullRowSelect = true;
            HideSelection = false;
        }
    }
}
