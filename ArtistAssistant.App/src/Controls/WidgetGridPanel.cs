/*
 * Lays out children in a grid of equal-width columns with a fixed gap between them, filling rows
 * in child order, with each row as tall as its tallest child. Measure works out the column width
 * from the available width and adds up the row heights. Arrange reuses the DesiredSize values from
 * that pass, so it relies on measure having run first. Changing Columns invalidates measure, which
 * triggers a new layout.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System;
using ArtistAssistant.Sdk;

namespace ArtistAssistant.App.Controls;

public sealed class WidgetGridPanel : Panel
{
    public const double Gap = 12;

    public static readonly DependencyProperty ColumnsProperty =
        DependencyProperty.Register(nameof(Columns), typeof(int), typeof(WidgetGridPanel), new PropertyMetadata(3, (d, _) => ((WidgetGridPanel)d).InvalidateMeasure()));

    public int Columns { get => (int)GetValue(ColumnsProperty); set => SetValue(ColumnsProperty, value); }

    /// <summary>
    /// Picks a column count for a breakpoint: 1 for Compact, 2 for Medium, and otherwise 4 at 1500
    /// or wider, 3 below that. It does not set Columns itself.
    /// </summary>
    public static int ColumnsFor(Breakpoint breakpoint, double width) => breakpoint switch
    {
        Breakpoint.Compact => 1,
        Breakpoint.Medium => 2,
        _ => width >= 1500 ? 4 : 3
    };

    /// <summary>
    /// Takes the gaps out of the width and then divides by the column count. For example, width 900
    /// with 3 columns gives (900 - 24) / 3 = 292. The result never drops below 0, and the divisor
    /// is at least 1.
    /// </summary>
    private double ColumnWidth(double width) => Math.Max(0, (width - Gap * (Columns - 1)) / Math.Max(1, Columns));

    protected override Windows.Foundation.Size MeasureOverride(Windows.Foundation.Size availableSize)
    {
        // An unconstrained width falls back to 900 so that the column width stays finite.
        var width = double.IsInfinity(availableSize.Width) ? 900 : availableSize.Width;
        var columnWidth = ColumnWidth(width);
        double y = 0, rowHeight = 0;
        for (var i = 0; i < Children.Count; i++)
        {
            Children[i].Measure(new Windows.Foundation.Size(columnWidth, double.PositiveInfinity));
            rowHeight = Math.Max(rowHeight, Children[i].DesiredSize.Height);
            // A row closes after every Columns children or at the last child, so a final partial
            // row is still counted.
            if ((i + 1) % Columns == 0 || i == Children.Count - 1)
            {
                // The gap is added only once y is non-zero, so it falls between rows and not
                // before the first one.
                y += rowHeight + (y > 0 ? Gap : 0);
                rowHeight = 0;
            }
        }
        return new Windows.Foundation.Size(width, y);
    }

    protected override Windows.Foundation.Size ArrangeOverride(Windows.Foundation.Size finalSize)
    {
        var columnWidth = ColumnWidth(finalSize.Width);
        double y = 0;
        for (var start = 0; start < Children.Count; start += Columns)
        {
            var count = Math.Min(Columns, Children.Count - start);
            double rowHeight = 0;
            // Every child in the row is stretched to the row's tallest desired height.
            for (var i = 0; i < count; i++) rowHeight = Math.Max(rowHeight, Children[start + i].DesiredSize.Height);
            for (var i = 0; i < count; i++)
                Children[start + i].Arrange(new Windows.Foundation.Rect(i * (columnWidth + Gap), y, columnWidth, rowHeight));
            y += rowHeight + Gap;
        }
        return finalSize;
    }
}
