/*
 * Lets XAML turn a ListBox into a drag-and-drop reorder surface. A press on an allowed part of an
 * item records the start point, and a mouse move past the system drag distance starts a Move drag
 * of that item's data. A drop on another item builds a ReorderInfo and passes it to the bound
 * command. While dragging, DragEnter puts an InsertionAdorner on the list's adorner layer and
 * DragOver moves its line to the index under the pointer. Per-list state lives in attached
 * properties, but the adorner and its layer sit in static fields shared by every list using the
 * behavior.
 */
using teldeRa.AttachmentManager.Models;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using iwWPFControls;

namespace teldeRa.AttachmentManager.Views.Helpers;

/// <summary>
/// Provides a drag-and-drop interaction behavior for <see cref="ListBox"/> controls.
/// </summary>
public static class ListBoxDragDropBehavior
{
    /// <summary>
    /// Switching this on or off subscribes or unsubscribes all six list box handlers; only ListBox
    /// targets react.
    /// </summary>
    public static readonly DependencyProperty EnableDragDropProperty = DependencyProperty.RegisterAttached(
        "EnableDragDrop",
        typeof(bool),
        typeof(ListBoxDragDropBehavior),
        new UIPropertyMetadata(false, OnEnableDragDropChanged));

    /// <summary>
    /// Receives a ReorderInfo on a valid drop; CanExecute is asked with null, not with the
    /// ReorderInfo.
    /// </summary>
    public static readonly DependencyProperty DragDropCommandProperty = DependencyProperty.RegisterAttached(
        "DragDropCommand",
        typeof(ICommand),
        typeof(ListBoxDragDropBehavior),
        new PropertyMetadata(null));

    /// <summary>
    /// Name of an element inside an item that must be under the press for a drag to start; empty
    /// allows a press anywhere.
    /// </summary>
    public static readonly DependencyProperty DragHandleNameProperty = DependencyProperty.RegisterAttached(
        "DragHandleName",
        typeof(string),
        typeof(ListBoxDragDropBehavior),
        new UIPropertyMetadata(string.Empty));

    /// <summary>
    /// When set, drops and drag effects accept only data of this type; when null, any data is
    /// accepted.
    /// </summary>
    public static readonly DependencyProperty DragDataTypeProperty = DependencyProperty.RegisterAttached(
        "DragDataType",
        typeof(Type),
        typeof(ListBoxDragDropBehavior),
        new PropertyMetadata());

    /// <summary>
    /// Set on a valid press, and cleared by an invalid press or after each drop, so a mouse move
    /// only starts a drag after a valid press.
    /// </summary>
    public static readonly DependencyProperty IsDragSourceProperty = DependencyProperty.RegisterAttached(
        "IsDragSource",
        typeof(bool),
        typeof(ListBoxDragDropBehavior),
        new PropertyMetadata(false));

    /// <summary>
    /// Press position in window coordinates, compared with later mouse positions taken in the same
    /// space.
    /// </summary>
    private static readonly DependencyProperty DragStartPointProperty = DependencyProperty.RegisterAttached(
        "DragStartPoint",
        typeof(Point),
        typeof(ListBoxDragDropBehavior),
        new PropertyMetadata(default(Point)));

    /// <summary>
    /// Keeps the Closed handler so disabling can remove exactly the delegate that was added.
    /// </summary>
    private static readonly DependencyProperty WindowClosedHandlerProperty = DependencyProperty.RegisterAttached(
        "WindowClosedHandler",
        typeof(EventHandler),
        typeof(ListBoxDragDropBehavior),
        new PropertyMetadata(null));

    /// <summary>
    /// Shared by all list boxes, so only one insertion line exists at a time; it is created lazily
    /// on the first DragEnter.
    /// </summary>
    private static InsertionAdorner? _insertionAdorner;
    private static AdornerLayer? _layer;

    /// <summary>
    /// Gets the value of the <see cref="EnableDragDropProperty"/> attached property.
    /// </summary>
    public static bool GetEnableDragDrop(DependencyObject obj) => (bool)obj.GetValue(EnableDragDropProperty);

    /// <summary>
    /// Sets the value of the <see cref="EnableDragDropProperty"/> attached property.
    /// </summary>
    public static void SetEnableDragDrop(DependencyObject obj, bool value) => obj.SetValue(EnableDragDropProperty, value);

    private static void OnEnableDragDropChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not ListBox listBox)
        {
            return;
        }

        // The window is looked up when the property changes; if the list is not in a window yet,
        // no Closed handler is hooked and closing will not disable the behavior.
        Window? window = Window.GetWindow(listBox);

        if ((bool)e.NewValue)
        {
            listBox.PreviewMouseLeftButtonDown += OnListBoxPreviewMouseLeftButtonDown;
            listBox.PreviewMouseMove += OnListBoxPreviewMouseMove;
            listBox.Drop += OnListBoxDrop;
            listBox.DragEnter += OnListBoxDragEnter;
            listBox.DragOver += OnListBoxDragOver;
            listBox.PreviewDragLeave += OnListBoxPreviewDragLeave;

            if (window != null)
            {
                // Closing the window sets the property to false, which re-enters this method and
                // unwires everything.
                EventHandler windowClosedHandler = (s, args) => SetEnableDragDrop(listBox, false);
                SetWindowClosedHandler(listBox, windowClosedHandler);
                window.Closed += windowClosedHandler;
            }
        }
        else
        {
            listBox.PreviewMouseLeftButtonDown -= OnListBoxPreviewMouseLeftButtonDown;
            listBox.PreviewMouseMove -= OnListBoxPreviewMouseMove;
            listBox.Drop -= OnListBoxDrop;
            listBox.DragEnter -= OnListBoxDragEnter;
            listBox.DragOver -= OnListBoxDragOver;
            listBox.PreviewDragLeave -= OnListBoxPreviewDragLeave;

            var handler = GetWindowClosedHandler(listBox);
            if (window != null && handler != null)
            {
                window.Closed -= handler;
            }

            listBox.ClearValue(WindowClosedHandlerProperty);
            // Dropping the shared reference makes the next DragEnter build a new adorner on
            // whichever list it enters.
            _insertionAdorner = null;
        }
    }

    public static ICommand GetDragDropCommand(DependencyObject obj) => (ICommand)obj.GetValue(DragDropCommandProperty);

    public static void SetDragDropCommand(DependencyObject obj, ICommand value) => obj.SetValue(DragDropCommandProperty, value);

    public static string GetDragHandleName(DependencyObject obj) => (string)obj.GetValue(DragHandleNameProperty);

    public static void SetDragHandleName(DependencyObject obj, string value) => obj.SetValue(DragHandleNameProperty, value);

    public static Type? GetDragDataType(DependencyObject obj) => (Type)obj.GetValue(DragDataTypeProperty);

    public static void SetDragDataType(DependencyObject obj, Type value) => obj.SetValue(DragDataTypeProperty, value);

    public static bool GetIsDragSource(DependencyObject obj) => (bool)obj.GetValue(IsDragSourceProperty);

    public static void SetIsDragSource(DependencyObject obj, bool value) => obj.SetValue(IsDragSourceProperty, value);

    private static Point GetDragStartPoint(DependencyObject obj) => (Point)obj.GetValue(DragStartPointProperty);

    private static void SetDragStartPoint(DependencyObject obj, Point value) => obj.SetValue(DragStartPointProperty, value);

    private static EventHandler? GetWindowClosedHandler(DependencyObject obj) => (EventHandler)obj.GetValue(WindowClosedHandlerProperty);

    private static void SetWindowClosedHandler(DependencyObject obj, EventHandler value) => obj.SetValue(WindowClosedHandlerProperty, value);

    private static void OnListBoxPreviewMouseLeftButtonDown(object? sender, MouseButtonEventArgs e)
    {
        if (sender is not ListBox listBox)
        {
            return;
        }

        string dragHandleName = GetDragHandleName(listBox);
        // With a handle name, the press counts only if the clicked element or one of its visual
        // parents has that name.
        bool isValidDragHandle = string.IsNullOrEmpty(dragHandleName) ||
                                 (((e.OriginalSource as FrameworkElement)?.FindVisualParentByName(dragHandleName)) != null);

        if (!isValidDragHandle)
        {
            SetIsDragSource(listBox, false);
            return;
        }

        SetDragStartPoint(listBox, e.GetPosition(null));
        SetIsDragSource(listBox, true);
    }

    private static void OnListBoxPreviewMouseMove(object? sender, MouseEventArgs e)
    {
        if (sender is not ListBox listBox || e.LeftButton != MouseButtonState.Pressed)
        {
            return;
        }

        if (!GetIsDragSource(listBox))
        {
            return;
        }

        Point dragStartPoint = GetDragStartPoint(listBox);
        Point position = e.GetPosition(null);

        // The drag starts only once the move exceeds the system minimum on at least one axis. For
        // example, with both minimums at 4, a move from (100,50) to (103,52) stays a click, while
        // a move to (100,56) starts a drag.
        if (Math.Abs(position.X - dragStartPoint.X) <= SystemParameters.MinimumHorizontalDragDistance &&
            Math.Abs(position.Y - dragStartPoint.Y) <= SystemParameters.MinimumVerticalDragDistance)
        {
            return;
        }

        // The item under the pointer, not the list's selection, is what gets dragged.
        ListBoxItem? listBoxItem = (e.OriginalSource as DependencyObject)?.FindVisualParent<ListBoxItem>();
        if (listBoxItem == null)
        {
            return;
        }

        object? draggedItem = listBox.ItemContainerGenerator.ItemFromContainer(listBoxItem);
        if (draggedItem != null)
        {
            // DoDragDrop is queued on the dispatcher instead of run inside this mouse handler; the
            // item's data object is the payload and only Move is offered.
            listBox.Dispatcher.BeginInvoke(new Action(() => 
            {
                DragDrop.DoDragDrop(listBoxItem, draggedItem, DragDropEffects.Move);
            }));
        }
    }

    private static void OnListBoxDrop(object? sender, DragEventArgs e)
    {
        if (sender is not ListBox listBox)
        {
            return;
        }

        Type? dataType = GetDragDataType(listBox);

        // Without a data type any drop is accepted; with one, a drop lacking that type just resets
        // the drag state.
        bool isValidDrop = dataType == null || e.Data.GetDataPresent(dataType);

        if (!isValidDrop)
        {
            ResetDragSource(listBox);
            return;
        }

        // With no data type, the data is read in the first format the data object lists, or null
        // if it lists none.
        object? sourceData = dataType != null
            ? e.Data.GetData(dataType)
            : e.Data.GetFormats() is { Length: > 0 } formats ? e.Data.GetData(formats[0]) : null;

        Point position = e.GetPosition(listBox);

        // Hit-tests at the drop point and climbs to the enclosing item; dropping on empty list
        // space yields no container and cancels.
        ListBoxItem? targetContainer =
            VisualTreeHelper.HitTest(listBox, position).VisualHit.FindVisualParent<ListBoxItem>();

        if (targetContainer == null)
        {
            ResetDragSource(listBox);
            return;
        }

        object? targetData = listBox.ItemContainerGenerator.ItemFromContainer(targetContainer);

        // Reference equality, so dropping an item on itself does nothing.
        if (targetData == null || sourceData == targetData)
        {
            ResetDragSource(listBox);
            return;
        }

        Point targetPosition = e.GetPosition(targetContainer);
        // Uses the same half rule as GetInsertionIndex: a drop at Y 30 on an item 40 high is in
        // the lower half, so the source goes after the target.
        bool insertAfter = targetPosition.Y > targetContainer.ActualHeight / 2;

        ICommand? command = GetDragDropCommand(listBox);
        if (command == null || !command.CanExecute(null))
        {
            ResetDragSource(listBox);
            return;
        }

        var reorderInfo = new ReorderInfo
        {
            SourceItem = sourceData,
            TargetItem = targetData,
            InsertAfter = insertAfter
        };

        command.Execute(reorderInfo);
        ResetDragSource(listBox);
    }

    /// <summary>
    /// Every drop path ends here, so the next drag needs a fresh press and the line is hidden.
    /// </summary>
    private static void ResetDragSource(ListBox listBox)
    {
        SetIsDragSource(listBox, false);
        HideInsertionAdorner();
    }

    private static void OnListBoxDragEnter(object? sender, DragEventArgs e)
    {
        if (sender is not ListBox listBox)
        {
            return;
        }

        // A later DragEnter reuses the existing adorner, even one created for another list box,
        // and just shows it again.
        if (_insertionAdorner != null)
        {
            _insertionAdorner.Visibility = Visibility.Visible;
            return;
        }

        // No adorner layer means no insertion line, and DragOver then skips the adorner.
        _layer = AdornerLayer.GetAdornerLayer(listBox);
        if (_layer == null)
        {
            return;
        }

        _insertionAdorner = new InsertionAdorner(listBox);
        _layer.Add(_insertionAdorner);
    }

    private static void OnListBoxDragOver(object? sender, DragEventArgs e)
    {
        if (sender is not ListBox listBox)
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;
            return;
        }

        // The effect follows GetDragEffect, so a wrong data type shows the no-drop cursor; Handled
        // stops default DragOver processing.
        e.Effects = GetDragEffect(listBox, e.Data);
        // The line is updated only if DragEnter created the adorner.
        if (_insertionAdorner != null)
        {
            _insertionAdorner.InsertionIndex = GetInsertionIndex(listBox, e.GetPosition);
        }
        e.Handled = true;
    }

    private static DragDropEffects GetDragEffect(ListBox listBox, IDataObject data)
    {
        Type? dragDataType = GetDragDataType(listBox);
        if (dragDataType != null)
        {
            return data.GetDataPresent(dragDataType)
                ? DragDropEffects.Move
                : DragDropEffects.None;
        }

        // With no data type configured, any non-null data allows a move.
        return data != null ? DragDropEffects.Move : DragDropEffects.None;
    }

    /// <summary>
    /// Returns the gap index under the pointer, or -1 when the pointer is off every item: the
    /// item's index in its upper half, index + 1 in its lower half. An item at index 2 that is 20
    /// high, with the pointer at Y 14, gives 3. Over the last item's lower half this equals
    /// Items.Count, which InsertionAdorner draws below the last item. Both positions come from the
    /// same drag event through getPosition.
    /// </summary>
    private static int GetInsertionIndex(ListBox listBox, Func<IInputElement, Point> getPosition)
    {
        var position = getPosition(listBox);
        var hitTestResult = VisualTreeHelper.HitTest(listBox, position);
        var targetItem = hitTestResult?.VisualHit.FindVisualParent<ListBoxItem>();
        if (targetItem == null)
        {
            return -1;
        }

        var index = listBox.ItemContainerGenerator.IndexFromContainer(targetItem);

        var targetItemPosition = getPosition(targetItem);
        var halfOfTargetItemHeight = targetItem.ActualHeight / 2;
        return targetItemPosition.Y > halfOfTargetItemHeight
            ? index + 1
            : index;
    }

    private static void OnListBoxPreviewDragLeave(object? sender, DragEventArgs e)
    {
        HideInsertionAdorner();
    }

    /// <summary>
    /// Collapses rather than removes the adorner, so DragEnter can show it again; without a layer
    /// nothing was ever added.
    /// </summary>
    private static void HideInsertionAdorner()
    {
        if (_insertionAdorner == null || _layer == null)
        {
            return;
        }

        _insertionAdorner.Visibility = Visibility.Collapsed;
    }
}
