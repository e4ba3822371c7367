/*
 * Provides two attached properties for ListBox. SelectItemOnFocus selects the first item when the
 * list gets focus and nothing is selected. KeepFocusOnItemMove listens to the ItemsSource's
 * CollectionChanged while the list is loaded. After a Move it puts keyboard focus on the moved
 * item's container, so focus follows an item as it is reordered. The subscription is tied to
 * Loaded and Unloaded, so a list that leaves the visual tree stops listening.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Specialized;
using System.Windows.Threading;

using iwWPFControls;

namespace teldeRa.AttachmentManager.Views.Helpers
{
    public static class ListBoxFocusBehavior
    {
        public static readonly DependencyProperty SelectItemOnFocusProperty =
            DependencyProperty.RegisterAttached("SelectItemOnFocus", typeof(bool),
                typeof(ListBoxFocusBehavior), new UIPropertyMetadata(false, OnSelectItemOnFocusChanged));

        public static bool GetSelectItemOnFocus(DependencyObject obj)
        {
            return (bool)obj.GetValue(SelectItemOnFocusProperty);
        }

        public static void SetSelectItemOnFocus(DependencyObject obj, bool value)
        {
            obj.SetValue(SelectItemOnFocusProperty, value);
        }

        public static readonly DependencyProperty KeepFocusOnItemMoveProperty =
            DependencyProperty.RegisterAttached("KeepFocusOnItemMove", typeof(bool),
                typeof(ListBoxFocusBehavior), new PropertyMetadata(false, OnKeepFocusOnMoveChanged));

        public static bool GetKeepFocusOnItemMove(DependencyObject obj)
        {
            return (bool)obj.GetValue(KeepFocusOnItemMoveProperty);
        }

        public static void SetKeepFocusOnItemMove(DependencyObject obj, bool value)
        {
            obj.SetValue(KeepFocusOnItemMoveProperty, value);
        }

        private static void OnSelectItemOnFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ListBox listBox))
                return;

            if ((bool)e.NewValue)
            {
                // GotFocus is a bubbling routed event, so this also fires when an item inside the
                // list receives focus.
                listBox.GotFocus += OnListBoxGotFocus;
            }
            else
            {
                listBox.GotFocus -= OnListBoxGotFocus;
            }
        }

        private static void OnListBoxGotFocus(object sender, RoutedEventArgs e)
        {
            if (!(sender is ListBox listBox))
                return;

            // An existing selection and an empty list are left alone. Example: with 3 items and
            // SelectedIndex -1, the index becomes 0.
            if (listBox.Items.Count == 0 || listBox.SelectedIndex >= 0)
            {
                return;
            }

            listBox.SelectedIndex = 0;
        }

        private static void OnKeepFocusOnMoveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ListBox listBox))
                return;

            if ((bool)e.NewValue)
            {
                // ItemsSource is read when the list loads, so the subscription stays with that
                // collection until Unloaded.
                listBox.Loaded += OnListBoxLoaded;
                listBox.Unloaded += OnListBoxUnloaded;
            }
            else
            {
                listBox.Loaded -= OnListBoxLoaded;
                listBox.Unloaded -= OnListBoxUnloaded;
                // Turning the property off while the list is loaded also detaches from the current
                // collection.
                UnsubscribeCollectionChanged(listBox);
            }
        }

        private static void OnListBoxLoaded(object sender, RoutedEventArgs e)
        {
            if (!(sender is ListBox listBox))
                return;

            SubscribeCollectionChanged(listBox);
        }

        private static void OnListBoxUnloaded(object sender, RoutedEventArgs e)
        {
            if (!(sender is ListBox listBox))
                return;

            UnsubscribeCollectionChanged(listBox);
        }

        private static void SubscribeCollectionChanged(ListBox listBox)
        {
            // A source without change notification, such as a plain List, is ignored, so moves in
            // it never move focus.
            if (listBox.ItemsSource is INotifyCollectionChanged notifyCollection)
            {
                notifyCollection.CollectionChanged += OnCollectionChanged;
            }
        }

        private static void UnsubscribeCollectionChanged(ListBox listBox)
        {
            if (listBox.ItemsSource is INotifyCollectionChanged notifyCollection)
            {
                notifyCollection.CollectionChanged -= OnCollectionChanged;
            }
        }

        private static void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Check if the event is raised by a move operation
            if (e.Action != NotifyCollectionChangedAction.Move || e.NewItems.Count == 0)
            {
                return;
            }

            // The handler is shared by every subscribed list, so it acts only on a ListBox that
            // currently holds keyboard focus, itself or in one of its items.
            var focusedItem = Keyboard.FocusedElement;
            var listBox = focusedItem as ListBox
                ?? (focusedItem is ListBoxItem focusedContainer
                    ? ItemsControl.ItemsControlFromItemContainer(focusedContainer) as ListBox
                    : null);
            if (listBox == null)
            {
                return;
            }

            // For a Move action, NewItems carries the moved item, and only the first one is used.
            var movedItem = e.NewItems[0];

            // This step is deferred at Input priority so that the ListBox has regenerated its
            // containers after the move. UpdateLayout forces layout so that ContainerFromItem can
            // find the container. If no container exists, for example because it was virtualized
            // away, focus does not change.
            listBox.Dispatcher.BeginInvoke(new Action(() =>
            {
                listBox.UpdateLayout();
                if (listBox.ItemContainerGenerator.ContainerFromItem(movedItem) is ListBoxItem container)
                {
                    Keyboard.Focus(container);
                }

            }), DispatcherPriority.Input);

        }
    }
}
