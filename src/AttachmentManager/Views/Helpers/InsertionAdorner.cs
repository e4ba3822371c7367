using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace teldeRa.AttachmentManager.Views.Helpers;

/// <summary>
/// Provides a visual adorner for indicating the insertion point in a ListBox during drag-and-drop operations.
/// </summary>
/// <remarks>An insertion adorner is used to visually represent where a dragged item will be inserted within a
/// ListBox.  This class is typically attached to a ListBox to enhance the user experience during drag-and-drop
/// reordering.</remarks>
public class InsertionAdorner : Adorner
{
    /// <summary>
    /// Extends the line this many pixels past the item's right edge.
    /// </summary>
    private const double DefaultAdditionalMargin = 6;
    private int _insertionIndex;

    public InsertionAdorner(ListBox adornedListBox) : base(adornedListBox)
    {
        // -1 means no line. Set before hit testing is disabled so the adorner never blocks drops
        // onto the list.
        InsertionIndex = -1;
        IsHitTestVisible = false;
    }

    public int InsertionIndex
    {
        get => _insertionIndex;
        set
        {
            // Redraws only when the index changes, because DragOver sets it on every pointer move.
            if (_insertionIndex == value)
            {
                return;
            }

            _insertionIndex = value;
            InvalidateVisual();
        }
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        ListBox listBox = (ListBox)AdornedElement;

        // Count is included: InsertionIndex equal to Items.Count means after the last item.
        if (InsertionIndex < 0 || listBox.Items.Count == 0)
        {
            return;
        }

        // For the end position there's no container at that index, so the line goes under the last
        // container instead: with 5 items, index 5 uses container 4 at its bottom edge.
        FrameworkElement? element = (InsertionIndex == listBox.Items.Count)
            ? listBox.ItemContainerGenerator.ContainerFromIndex(InsertionIndex - 1) as FrameworkElement
            : listBox.ItemContainerGenerator.ContainerFromIndex(InsertionIndex) as FrameworkElement;

        if (element == null)
        {
            return;
        }

        Point itemLocation = element.TransformToVisual(listBox)
                                    .Transform(new Point(0, 0));

        double insertionY = InsertionIndex == listBox.Items.Count
            ? itemLocation.Y + element.ActualHeight
            : itemLocation.Y;

        double lineEndX = element.ActualWidth + DefaultAdditionalMargin;

        drawingContext.DrawLine(Pen, new Point(0, insertionY), new Point(lineEndX, insertionY));
    }

    // Custom pen for rendering the insertion line
    private static readonly Pen Pen = InitializePen();

    private static Pen InitializePen()
    {
        Pen pen = new Pen(Brushes.Black, 1);
        // Frozen so one shared pen can be reused for every render.
        pen.Freeze();
        return pen;
    }
}
