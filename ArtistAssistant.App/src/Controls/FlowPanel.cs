using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.Foundation;
using W = Microsoft.UI.Xaml;

namespace ArtistAssistant.App.Controls;

/// <summary>
/// Wrapping panel: lays visible children out left to right at their desired size and starts
/// a new row when the next child would exceed the available width. Rows are separated by
/// RowSpacing and positioned according to RowAlignment.
/// </summary>
public sealed class FlowPanel : Panel
{
    public static readonly DependencyProperty SpacingProperty = DependencyProperty.Register(
        nameof(Spacing), typeof(double), typeof(FlowPanel), new PropertyMetadata(8.0, (d, _) => ((FlowPanel)d).InvalidateMeasure()));
    public double Spacing { get => (double)GetValue(SpacingProperty); set => SetValue(SpacingProperty, value); }

    public static readonly DependencyProperty RowSpacingProperty = DependencyProperty.Register(
        nameof(RowSpacing), typeof(double), typeof(FlowPanel), new PropertyMetadata(8.0, (d, _) => ((FlowPanel)d).InvalidateMeasure()));
    public double RowSpacing { get => (double)GetValue(RowSpacingProperty); set => SetValue(RowSpacingProperty, value); }

    /// <summary>Horizontal position of each wrapped row: Left (default), Center, or Right.</summary>
    public static readonly DependencyProperty RowAlignmentProperty = DependencyProperty.Register(
        nameof(RowAlignment), typeof(HorizontalAlignment), typeof(FlowPanel),
        new PropertyMetadata(HorizontalAlignment.Left, (d, _) => ((FlowPanel)d).InvalidateArrange()));
    public HorizontalAlignment RowAlignment
    {
        get => (HorizontalAlignment)GetValue(RowAlignmentProperty);
        set => SetValue(RowAlignmentProperty, value);
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        double w = 0;
        double rowH = 0;
        double h = 0;
        double maxRowW = 0;
        bool first = true;
        foreach (var c in Children)
        {
            c.Measure(availableSize);
            var s = c.DesiredSize;
            // Children are measured before the Collapsed check so every child gets a Measure call,
            // but only visible children count toward row width and height.
            if (c.Visibility == W.Visibility.Collapsed) continue;
            double nw = first ? s.Width : w + Spacing + s.Width;
            // A row's first child is never wrapped, so a child wider than the available width
            // still gets a row of its own instead of an empty row above it.
            if (!first && nw > availableSize.Width)
            {
                // The new row's height starts from the wrapping child alone; the spacing is added
                // only between rows, never after the last one.
                h += rowH + RowSpacing;
                maxRowW = Math.Max(maxRowW, w);
                w = s.Width;
                rowH = s.Height;
            }
            else
            {
                w = nw;
                rowH = Math.Max(rowH, s.Height);
            }
            first = false;
        }
        h += rowH;
        maxRowW = Math.Max(maxRowW, w);
        // Report the widest row when width is unconstrained; otherwise clamp it to the available width.
        return new Size(double.IsInfinity(availableSize.Width) ? maxRowW : Math.Min(maxRowW, availableSize.Width), h);
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        // Pass 1: group children into rows by width (needed to know each row's total width before positioning).
        var rows = new List<(List<W.UIElement> items, double total, double height)>();
        var row = new List<W.UIElement>();
        double rowW = 0;
        double rowH = 0;
        foreach (var c in Children)
        {
            if (c.Visibility == W.Visibility.Collapsed) continue;
            var s = c.DesiredSize;
            // This wrapping rule has to stay identical to the one in MeasureOverride, or arrange
            // would group rows differently from the size that measure reported.
            double rw = row.Count == 0 ? s.Width : rowW + Spacing + s.Width;
            if (row.Count > 0 && rw > finalSize.Width)
            {
                rows.Add((row, rowW, rowH));
                row = [];
                rowW = s.Width;
                rowH = s.Height;
            }
            else
            {
                rowW = rw;
                rowH = Math.Max(rowH, s.Height);
            }
            row.Add(c);
        }
        if (row.Count > 0) rows.Add((row, rowW, rowH));

        // Pass 2: position each row (left/center/right shift) and arrange its children.
        double y = 0;
        foreach (var (items, total, height) in rows)
        {
            double x = RowAlignment switch
            {
                HorizontalAlignment.Center => Math.Max(0, (finalSize.Width - total) / 2),
                HorizontalAlignment.Right => Math.Max(0, finalSize.Width - total),
                _ => 0
            };
            foreach (var c in items)
            {
                // Clamping to the final width keeps an oversized child inside the panel. For
                // example, a 300-wide child in a 200-wide panel is arranged 200 wide.
                double w = Math.Min(c.DesiredSize.Width, finalSize.Width);
                // Shorter children are centered vertically within the row. For example, a 20-high
                // item in a 32-high row is placed at y + 6.
                c.Arrange(new Rect(x, y + (height - c.DesiredSize.Height) / 2, w, c.DesiredSize.Height));
                x += w + Spacing;
            }
            y += height + RowSpacing;
        }
        return finalSize;
    }
}
