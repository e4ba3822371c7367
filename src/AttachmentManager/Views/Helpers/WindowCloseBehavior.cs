/*
 * Provides an attached property that lets a binding close a Window by setting the value to true.
 * Setting it to false does nothing. The callback runs only when the value changes, so it must go
 * from false to true for each close request.
 */
using System.Windows;

using iwWPFControls;

namespace teldeRa.AttachmentManager.Views.Helpers
{
    public static class WindowCloseBehavior
    {
        public static readonly DependencyProperty CloseOnRequestProperty =
            DependencyProperty.RegisterAttached("CloseOnRequest", typeof(bool),
                typeof(WindowCloseBehavior), new PropertyMetadata(false, OnCloseOnRequestChanged));

        public static bool GetCloseOnRequest(DependencyObject obj)
        {
            return (bool)obj.GetValue(CloseOnRequestProperty);
        }

        public static void SetCloseOnRequest(DependencyObject obj, bool value)
        {
            obj.SetValue(CloseOnRequestProperty, value);
        }

        private static void OnCloseOnRequestChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is Window window))
                return;

            // A window that is already closed will not be closed again through this path unless
            // the value first drops back to false.
            if ((bool)e.NewValue)
            {
                window.Close();
            }
        }
    }
}
