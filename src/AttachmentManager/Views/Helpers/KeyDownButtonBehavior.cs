/*
 * Adds an attached property to a Button that hooks its KeyDown event. Tab, Home/End, Up/Down and
 * Left/Right are sent to handlers that either move focus among named controls in the parent window
 * or swallow the key. Each handler's bool result becomes e.Handled, so a false result lets WPF's
 * default keyboard navigation run. Controls are found by name through the parent window's
 * FindName. The group of move, rename and reset buttons is read from two named StackPanels inside
 * a named DockPanel, keeping only enabled buttons in panel and child order. The Up/Down and
 * Left/Right handlers never move focus themselves; they only block default movement at the edges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using iwWPFControls;

namespace teldeRa.AttachmentManager.Views.Helpers
{
    public static class KeyDownButtonBehavior
    {
        /// <summary>
        /// These must match the element names in the window's XAML exactly, because every lookup
        /// goes through FindName.
        /// </summary>
        private const string NavgationButtonsDockPanelName = "NavigationButtonsDockPanel";
        private const string NavigationTopPanelName = "NavigationTopPanel";
        private const string NavigationBottomPanelName = "NavigationBottomPanel";
        private const string ApplyButtonName = "ApplyButton";
        private const string CancelButtonName = "CancelButton";
        private const string CloseButtonName = "CloseButton";

        /// <summary>
        /// Setting this to true on a Button subscribes the key handler, and setting it to false
        /// removes the handler; other element types are ignored.
        /// </summary>
        public static readonly DependencyProperty EnabledProperty =
            DependencyProperty.RegisterAttached("Enabled", typeof(bool),
                typeof(KeyDownButtonBehavior), new UIPropertyMetadata(false, OnEnabledChanged));

        /// <summary>
        /// Group membership is checked by the button's Name, so an unnamed or renamed button never
        /// counts as part of the group.
        /// </summary>
        private static readonly List<string> _navigationRenameResetButtons = new List<string>()
        {
            {"MoveUpButton"},
            {"MoveDownButton"},
            {"MoveToTopButton"},
            {"MoveToBottomButton"},
            {"RenameButton"},
            {"ResetButton"},
        };

        public static bool GetEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(EnabledProperty);
        }

        public static void SetEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(EnabledProperty, value);
        }

        private static void OnEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Button button)
            {
                if ((bool)e.NewValue)
                {
                    button.KeyDown += OnKeyDown;
                }
                else
                {
                    button.KeyDown -= OnKeyDown;
                }
            }
        }

        private static void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (!(sender is Button button))
            {
                return;
            }

            // If the handler returns false, the key is left unhandled and default Tab or arrow
            // navigation takes place.
            e.Handled = KeyDownNavigationResetRenameButton(button, e.Key);
        }

        private static bool KeyDownNavigationResetRenameButton(Button button, Key key)
        {
            switch (key)
            {
                case Key.Tab:
                    return TabKey(button);
                case Key.Home:
                case Key.End:
                    return HomeOrEndKey(button, key);
                case Key.Up:
                case Key.Down:
                    return UpDownKey(button, key);
                case Key.Left:
                case Key.Right:
                    return LeftRightKey(button, key);
                default:
                    return false;
            }
        }

        private static bool IsNavigationResetRenameButton(Button button)
        {
            return _navigationRenameResetButtons.Contains(button.Name);
        }
        private static bool TabKey(Button btn)
        {
            if (!IsNavigationResetRenameButton(btn))
            {
                return false;
            }

            // Shift+Tab from a group button moves focus to the container of the selected item in
            // AttachmentsListBox. If there is no selection, the container has not been generated,
            // or it is disabled, the method returns false and the default Shift+Tab runs.
            if(Keyboard.Modifiers.HasFlag(ModifierKeys.Shift))
            {
                var listBox = GetControl<ListBox>(btn, "AttachmentsListBox");
                var selectedListBoxItem = listBox?.ItemContainerGenerator.ContainerFromItem(listBox.SelectedItem) as ListBoxItem;
                if (listBox != null && SetFocus(selectedListBoxItem))
                {
                    return true;
                }

                return false;
            }

            // Plain Tab jumps to Apply, or to Cancel when Apply is disabled. Both buttons must
            // exist in the window, otherwise the default Tab runs.
            var apply = GetControl<Button>(btn, ApplyButtonName);
            var cancel = GetControl<Button>(btn, CancelButtonName);

            if (apply == null || cancel == null)
            {
                return false;
            }

            return (SetFocus(apply) || SetFocus(cancel));
        }

        private static bool HomeOrEndKey(Button button, Key key)
        {
            if (!IsNavigationResetRenameButton(button))
            {
                return false;
            }

            // Home focuses the first enabled group button and End the last. Example: if the
            // enabled list is [MoveDownButton, RenameButton], Home goes to MoveDownButton and End
            // to RenameButton.
            var selectedButton = GetNavigationRenameResetButtons(button);
            if (selectedButton.Count == 0)
            {
                return false;
            }

            if (key == Key.End)
            {
                // If the named button cannot be found, SetFocus returns false and the key falls
                // through to default handling.
                return SetFocus(GetControl<Button>(button, selectedButton[selectedButton.Count - 1]));
            }
            else if (key == Key.Home)
            {
                return SetFocus(GetControl<Button>(button, selectedButton[0]));
            }
            else
            {
                return false;
            }
        }

        private static Window GetParentWindow(DependencyObject obj)
        {
            var window = Window.GetWindow(obj);
            if (window == null)
            {
                return null;
            }

            // The result of FindVisualParent<Window> is preferred, with Window.GetWindow as the
            // fallback. Null is returned when the element is not in any window.
            return obj.FindVisualParent<Window>() ?? window;
        }

        /// <summary>
        /// Returns default(T), which is null for controls, when there is no window or no element
        /// with that name of type T.
        /// </summary>
        private static T GetControl<T>(DependencyObject obj, string name)
        {
            var window = GetParentWindow(obj);
            if (window?.FindName(name) is T t)
            {
                return t;
            }

            return default(T);
        }

        /// <summary>
        /// Returns false for a null or disabled element so that callers can chain alternatives with
        /// ||. The result of Focus() is not checked, so true only means focus was requested.
        /// </summary>
        private static bool SetFocus(UIElement uiElement)
        {
            if (uiElement == null || !uiElement.IsEnabled)
            {
                return false;
            }

            uiElement.Focus();
            return true;
        }

        /// <summary>
        /// Only enabled buttons whose names are in the group list count, and only when they are
        /// direct children of the top or bottom StackPanel. An empty list is returned when the
        /// window or the DockPanel is missing.
        /// </summary>
        private static List<string> GetNavigationRenameResetButtons(DependencyObject obj)
        {
            var window = GetParentWindow(obj);
            if (window == null)
            {
                return new List<string>();
            }

            var buttons = new List<string>();

            var navigationButtonsDockPanel = window.FindName(NavgationButtonsDockPanelName) as DockPanel;
            if (navigationButtonsDockPanel == null)
            {
                return buttons;
            }

            foreach(var child in navigationButtonsDockPanel.Children)
            {
                if (!(child is StackPanel stackPanel))
                {
                    continue;
                }

                if (stackPanel.Name != NavigationTopPanelName && stackPanel.Name != NavigationBottomPanelName)
                {
                    continue;
                }

                foreach(var uiElement in stackPanel.Children)
                {
                    if (!(uiElement is Button uiElementButton))
                    {
                        continue;
                    }

                    if (!uiElementButton.IsEnabled)
                    {
                        continue;
                    }

                    if (IsNavigationResetRenameButton(uiElementButton))
                    {
                        buttons.Add(uiElementButton.Name);
                    }
                }
            }

            return buttons;
        }

        private static bool UpDownKey(Button button, Key key)
        {
            // Up/Down applies to the group buttons and also to Close, Apply and Cancel; any other
            // button gets default handling.
            var buttons = new List<string>();
            _navigationRenameResetButtons.ForEach(x => buttons.Add(x));
            buttons.Add(CloseButtonName);
            buttons.Add(ApplyButtonName);
            buttons.Add(CancelButtonName);

            if (!buttons.Contains(button.Name))
            {
                return false;
            }

            switch (key)
            {
                case Key.Up:
                    // Up is swallowed only on the first enabled group button, and Down only on the
                    // last, so default arrow movement cannot leave the group at its ends. Example:
                    // with enabled list [MoveUpButton, …, ResetButton], Up on MoveUpButton is
                    // swallowed, while Up on ResetButton moves normally.
                    return HandleUpDownKey(button, GetFirstButton(button));
                case Key.Down:
                    return HandleUpDownKey(button, GetLastButton(button));
                default:
                    return false;
            }
        }

        private static bool HandleUpDownKey(Button button, string firstOrLastButtonName)
        {
            // On Apply, Cancel and Close, Up and Down are always swallowed.
            if (button.Name == ApplyButtonName || button.Name == CancelButtonName || button.Name == CloseButtonName)
            {
                return true;
            }

            // An empty name means no enabled group buttons were found, so the key is left to
            // default handling.
            if (string.IsNullOrEmpty(firstOrLastButtonName))
            {
                return false;
            }

            return button.Name == firstOrLastButtonName;
        }

        private static string GetFirstButton(Button button)
        {
            var buttons = GetNavigationRenameResetButtons(button);
            if(buttons.Count <= 0)
            {
                return string.Empty;
            }

            return buttons[0];
        }

        private static string GetLastButton(Button button)
        {
            var buttons = GetNavigationRenameResetButtons(button);
            if (buttons.Count <= 0)
            {
                return string.Empty;
            }

            return buttons[buttons.Count - 1];
        }

        /// <summary>
        /// Left is blocked on Apply, Right is blocked on Cancel, and both are blocked on Close.
        /// Every other button and direction moves normally.
        /// </summary>
        private static bool LeftRightKey(Button button, Key key)
        {
            switch (button.Name)
            {
                case ApplyButtonName:
                    if (key == Key.Left)
                        return true;
                    break;
                case CancelButtonName:
                    if (key == Key.Right)
                        return true;
                    break;
                case CloseButtonName:
                    if (key == Key.Left || key == Key.Right)
                        return true;
                    break;
                default:
                    break;
            }

            return false;
        }
    }
}
