/*
 * Lays out visible children in equal-width columns: MeasureOverride works out the column count and
 * cell width, measures each child at that width, and stores the tallest height of each row in
 * _rows. ArrangeOverride recomputes the columns from the final width and places children row by
 * row with those stored heights. Collapsed children are arranged into an empty rect.
 */
using Microsoft.UI.Xaml;

namespace ArtistAssistant.App.Controls;

/// Uniform grid that places as many columns of at least MinItemWidth as
/// the available width allows and reports its column count.
public sealed partial class CardGridPanel : Microsoft.UI.Xaml.Controls.Panel
{
    private double _minItemWidth = 280;

    public double MinItemWidth
    {
        get => _minItemWidth;
        set { if (_minItemWidth == value) return; _minItemWidth = value; InvalidateMeasure(); }
    }

    public double Spacing { get; set; } = 12;

    /// Columns placed by the last measure pass.
    public int Columns { get; private set; } = 1;

    private readonly List<double> _rows = new();

    /// <summary>
    /// A fresh list of visible children on each call, so measure and arrange skip collapsed items
    /// alike.
    /// </summary>
    private List<UIElement> Shown => Children.Where(c => c.Visibility == Visibility.Visible).ToList();

    private (int Cols, double Cell) Fit(double width)
    {
        // Width 600, Spacing 12, MinItemWidth 280: floor(612 / 292) = 2 columns; width 200 gives
        // 0, raised to 1.
        var cols = Math.Max(1, (int)Math.Floor((width + Spacing) / (MinItemWidth + Spacing)));
        // Cells share what is left after the gaps: (600 - 12) / 2 = 294. One column takes the full
        // width, even below MinItemWidth.
        var cell = Math.Max(0, (width - Spacing * (cols - 1)) / cols);
        return (cols, cell);
    }

    protected override Windows.Foundation.Size MeasureOverride(Windows.Foundation.Size availableSize)
    {
        // With unbounded width the panel sizes to a single MinItemWidth column.
        var width = double.IsInfinity(availableSize.Width) ? MinItemWidth : availableSize.Width;
        var (cols, cell) = Fit(width);
        Columns = cols;
        _rows.Clear();
        var shown = Shown;
        for (var i = 0; i < shown.Count; i += cols)
        {
            double h = 0;
            for (var j = i; j < Math.Min(i + cols, shown.Count); j++)
            {
                // Each child gets the cell width and unbounded height; the row's height is its
                // tallest child.
                shown[j].Measure(new Windows.Foundation.Size(cell, double.PositiveInfinity));
                h = Math.Max(h, shown[j].DesiredSize.Height);
            }
            _rows.Add(h);
        }
        // Rows of 100 and 120 with Spacing 12 give 232: gaps only between rows.
        var total = _rows.Sum() + Spacing * Math.Max(0, _rows.Count - 1);
        return new Windows.Foundation.Size(width, total);
    }

    protected override Windows.Foundation.Size ArrangeOverride(Windows.Foundation.Size finalSize)
    {
        var (cols, cell) = Fit(finalSize.Width);
        var shown = Shown;
        double y = 0;
        for (var i = 0; i < shown.Count; i += cols)
        {
            var row = i / cols;
            // Rows past those recorded by the last measure get zero height.
            var rowH = row < _rows.Count ? _rows[row] : 0;
            for (var j = i; j < Math.Min(i + cols, shown.Count); j++)
            {
                var x = (j - i) * (cell + Spacing);
                shown[j].Arrange(new Windows.Foundation.Rect(x, y, cell, rowH));
            }
            // Spacing is added after every row, giving the gap before the next one.
            y += rowH + Spacing;
        }
        foreach (var c in Children.Where(c => c.Visibility != Visibility.Visible))
            c.Arrange(new Windows.Foundation.Rect(0, 0, 0, 0));
        return finalSize;
    }
}
