// Stand-in for the maker's WPF controls library (iwWPFControls.Buttons): the product's push button.
namespace iwWPFControls.Buttons
{
    public class daldaTiaButton : System.Windows.Controls.Button
    {
    }
}
