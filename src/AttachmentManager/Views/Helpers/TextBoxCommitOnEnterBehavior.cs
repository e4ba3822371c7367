/*
 * Adds an attached property for daldaTiaTextBox from iwWPFControls. When it is enabled, Return
 * moves focus from the text box to the ListBoxItem that contains it. This ends editing on Enter
 * and leaves keyboard focus on the item, reversing what ListBoxItemEnterBehavior does.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using iwWPFControls;

namespace teldeRa.AttachmentManager.Views.Helpers
{
    public static class TextBoxCommitOnEnterBehavior
    {
        public static readonly DependencyProperty CommitOnEnterProperty =
            DependencyProperty.RegisterAttached("CommitOnEnter", typeof(bool),
                typeof(TextBoxCommitOnEnterBehavior), new UIPropertyMetadata(false, OnCommitOnEnterChanged));

        public static bool GetCommitOnEnter(DependencyObject obj)
        {
            return (bool)obj.GetValue(CommitOnEnterProperty);
        }

        public static void SetCommitOnEnter(DependencyObject obj, bool value)
        {
            obj.SetValue(CommitOnEnterProperty, value);
        }

        private static void OnCommitOnEnterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Elements of any other type, including a plain WPF TextBox, are ignored.
            if (!(d is iwWPFControls.TextBox.daldaTiaTextBox textBox))
                return;

            // The casts attach the handler to the KeyDown event declared on UIElement.
            if ((bool)e.NewValue)
            {
                ((UIElement)textBox).KeyDown += OnTextBoxKeyDown;
            }
            else
            {
                ((UIElement)textBox).KeyDown -= OnTextBoxKeyDown;
            }
        }

        private static void OnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
                return;

            if (!(sender is iwWPFControls.TextBox.daldaTiaTextBox textBox))
                return;

            // If the text box is not inside a ListBoxItem, focus does not move, but Return is
            // still marked handled.
            var listBoxItem = textBox.FindVisualParent<ListBoxItem>();
            listBoxItem?.Focus();
            e.Handled = true;
        }
    }
}
