// Stand-in for the maker's WPF controls library (iwWPFControls): visual-tree search helpers.
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace iwWPFControls
{
    public static class VisualTreeExtensions
    {
        // The element itself counts, then its ancestors; content elements (e.g. a Run) climb through the logical tree.
        public static T FindVisualParent<T>(this DependencyObject child) where T : DependencyObject
        {
            DependencyObject current = child;
            while (current != null)
            {
                if (current is T match)
                {
                    return match;
                }
                current = GetParent(current);
            }
            return null;
        }

        public static FrameworkElement FindVisualParentByName(this FrameworkElement child, string name)
        {
            DependencyObject current = child;
            while (current != null)
            {
                if (current is FrameworkElement element && element.Name == name)
                {
                    return element;
                }
                current = GetParent(current);
            }
            return null;
        }

        // Depth-first over the descendants, the element itself excluded.
        public static T FindVisualChild<T>(this DependencyObject parent) where T : DependencyObject
        {
            if (!IsVisual(parent))
            {
                return null;
            }
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T match)
                {
                    return match;
                }
                T found = child.FindVisualChild<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public static FrameworkElement FindVisualChildByName(this DependencyObject parent, string name)
        {
            if (!IsVisual(parent))
            {
                return null;
            }
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is FrameworkElement element && element.Name == name)
                {
                    return element;
                }
                FrameworkElement found = child.FindVisualChildByName(name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private static bool IsVisual(DependencyObject d)
        {
            return d is Visual || d is Visual3D;
        }

        private static DependencyObject GetParent(DependencyObject d)
        {
            if (IsVisual(d))
            {
                return VisualTreeHelper.GetParent(d);
            }
            if (d is FrameworkContentElement contentElement)
            {
                return contentElement.Parent;
            }
            return LogicalTreeHelper.GetParent(d);
        }
    }
}
