// Stand-in for the maker's WPF controls library (iwWPFControls.TextBox): text box that can find its visual ancestors.
using System.Windows;
using System.Windows.Media;

namespace iwWPFControls.TextBox
{
    public class daldaTiaTextBox : System.Windows.Controls.TextBox
    {
        public T FindVisualParent<T>() where T : DependencyObject
        {
            DependencyObject current = VisualTreeHelper.GetParent(this);
            while (current != null)
            {
                if (current is T match)
                    return match;
                current = VisualTreeHelper.GetParent(current);
            }
            return null;
        }
    }
}
