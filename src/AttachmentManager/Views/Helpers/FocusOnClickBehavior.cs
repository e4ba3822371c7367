using iwWPFControls;
using System.Windows;
using System.Windows.Controls;

namespace teldeRa.AttachmentManager.Views.Helpers;

/// <summary>
/// Provides a behavior that focuses a specified control when a button is clicked.
/// </summary>
public static class FocusOnClickBehavior
{
    /// <summary>
    /// Only Buttons are wired; for other elements the value is stored with no effect.
    /// </summary>
    public static readonly DependencyProperty EnabledProperty = DependencyProperty.RegisterAttached("Enabled",
        typeof(bool), typeof(FocusOnClickBehavior), new UIPropertyMetadata(false, OnEnabledChanged));

    /// <summary>
    /// Name of a control searched for inside the item container, not in the window's name scope.
    /// </summary>
    public static readonly DependencyProperty TargetNameProperty = DependencyProperty.RegisterAttached("TargetName",
        typeof(string), typeof(FocusOnClickBehavior));

    /// <summary>
    /// Used only when the button isn't inside a ListBoxItem. The selected item of this ListBox,
    /// found through the window's name scope, supplies the container.
    /// </summary>
    public static readonly DependencyProperty TargetListBoxNameProperty = DependencyProperty.RegisterAttached("TargetListBoxName",
        typeof(string), typeof(FocusOnClickBehavior));

    public static bool GetEnabled(DependencyObject obj) => (bool)obj.GetValue(EnabledProperty);
    public static void SetEnabled(DependencyObject obj, bool value) => obj.SetValue(EnabledProperty, value);

    private static void OnEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not Button button)
        {
            return;
        }

        if ((bool)e.NewValue)
        {
            button.Click += OnButtonClick;
        }
        else
        {
            button.Click -= OnButtonClick;
        }
    }

    /// <summary>
    /// Gets the name of the target control to focus.
    /// </summary>
    public static string? GetTargetName(DependencyObject obj) => (string)obj.GetValue(TargetNameProperty);

    /// <summary>
    /// Sets the name of the target control to focus.
    /// </summary>
    public static void SetTargetName(DependencyObject obj, string value) => obj.SetValue(TargetNameProperty, value);

    /// <summary>
    /// Gets the name of the target ListBox.
    /// </summary>
    public static string? GetTargetListBoxName(DependencyObject obj) => (string?)obj.GetValue(TargetListBoxNameProperty);

    /// <summary>
    /// Sets the name of the target ListBox.
    /// </summary>
    public static void SetTargetListBoxName(DependencyObject obj, string value) => obj.SetValue(TargetListBoxNameProperty, value);

    private static void OnButtonClick(object sender, RoutedEventArgs e)
    {
        Button button = (Button)sender;
        string? targetName = GetTargetName(button);
        if (string.IsNullOrEmpty(targetName))
        {
            return;
        }

        // Attempt to find the ListBoxItem containing the button
        var selectedItemContainer = (button as DependencyObject).FindVisualParent<ListBoxItem>() as DependencyObject;

        // If not found directly, search within the specified TargetListBoxName
        if (selectedItemContainer == null)
        {
            string? listBoxName = GetTargetListBoxName(button);
            if (string.IsNullOrEmpty(listBoxName))
            {
                return;
            }

            var window = Window.GetWindow(button);
            ListBox? targetListBox = window?.FindName(listBoxName) as ListBox;

            if (targetListBox == null || targetListBox.SelectedItem == null)
            {
                return;
            }

            // Returns null when the selected item's container isn't realized, for instance when
            // virtualized off screen, and then nothing is focused.
            selectedItemContainer =
                targetListBox.ItemContainerGenerator.ContainerFromItem(targetListBox.SelectedItem) as DependencyObject;
        }

        if (selectedItemContainer == null)
        {
            return;
        }

        var targetControl = selectedItemContainer.FindVisualChildByName(targetName) as Control;
        // Only Control elements can be focused here; other matches are ignored.
        targetControl?.Focus();
    }
}
