/*
 * Makes Enter or Space on a ListBoxItem put the item into editing. The item is selected and a
 * TextBox inside it is made enabled, writable and focused. FocusTextBoxName picks the TextBox by
 * name, and without a match the first TextBox found under the item is used.
 * TextBoxCommitOnEnterBehavior moves focus back from the TextBox to the item.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using iwWPFControls;


namespace teldeRa.AttachmentManager.Views.Helpers
{
    public static class ListBoxItemEnterBehavior
    {
        public static readonly DependencyProperty FocusTextBoxOnEnterProperty =
            DependencyProperty.RegisterAttached("FocusTextBoxOnEnter", typeof(bool),
                typeof(ListBoxItemEnterBehavior), new UIPropertyMetadata(false, OnFocusTextBoxOnEnterChanged));

        public static bool GetFocusTextBoxOnEnter(DependencyObject obj)
        {
            return (bool)obj.GetValue(FocusTextBoxOnEnterProperty);
        }

        public static void SetFocusTextBoxOnEnter(DependencyObject obj, bool value)
        {
            obj.SetValue(FocusTextBoxOnEnterProperty, value);
        }

        private static void OnFocusTextBoxOnEnterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ListBoxItem listBoxItem))
                return;

            if ((bool)e.NewValue)
            {
                listBoxItem.KeyDown += OnListBoxItemKeyDown;
            }
            else
            {
                listBoxItem.KeyDown -= OnListBoxItemKeyDown;
            }
        }

        /// <summary>
        /// The empty default means the handler skips the name lookup and falls back to searching
        /// for any TextBox.
        /// </summary>
        public static readonly DependencyProperty FocusTextBoxNameProperty =
            DependencyProperty.RegisterAttached("FocusTextBoxName", typeof(string), typeof(ListBoxItemEnterBehavior),
                new PropertyMetadata(string.Empty));

        public static string GetFocusTextBoxName(DependencyObject obj)
        {
            return (string)obj.GetValue(FocusTextBoxNameProperty);
        }

        public static void SetFocusTextBoxName(DependencyObject obj, string value)
        {
            obj.SetValue(FocusTextBoxNameProperty, value);
        }

        private static void OnListBoxItemKeyDown(object sender, KeyEventArgs e)
        {
            // Only Return and Space start editing; all other keys pass through unhandled.
            if (e.Key != Key.Return && e.Key != Key.Space)
                return;

            if (!(sender is ListBoxItem listBoxItem))
                return;

            var textBoxName = GetFocusTextBoxName(listBoxItem);
            TextBox textBoxToFocus = null;
            if (!string.IsNullOrEmpty(textBoxName))
            {
                textBoxToFocus = listBoxItem.FindVisualChildByName(textBoxName) as TextBox;
            }

            // If the name is not found, or it names something that is not a TextBox, the handler
            // falls back to the first TextBox under the item.
            if (textBoxToFocus == null)
            {
                textBoxToFocus = listBoxItem.FindVisualChild<TextBox>();
            }

            // When no TextBox is found, the item is not selected and the key stays unhandled.
            if (textBoxToFocus == null)
                return;

            // Select the ListBoxItem
            listBoxItem.IsSelected = true;

            // Set focus to TextBox within the ListBoxItem
            textBoxToFocus.IsEnabled = true;
            // Nothing here resets these flags, so the TextBox remains enabled and editable after
            // focus leaves it.
            textBoxToFocus.IsReadOnly = false;
            textBoxToFocus.Focus();
            // Marking the key handled stops the Return or Space from being processed further up
            // the tree.
            e.Handled = true;
        }
    }
}
