/*
 * Draws a severity badge as a Grid sized Size by Size: a disc filled from the brush that
 * SeverityMap names for the severity, with a centered mark over it. Changing either dependency
 * property rebuilds all children. The constructor builds once, so the defaults of Info and 20 show
 * without any property being set.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Automation.Peers;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Shapes;

namespace ArtistAssistant.App.Controls;

/// A severity mark in the shared idiom: a tinted disc carrying a letter glyph (W/E) or a Fluent
/// glyph (info/success), in the severity's foreground role.
public sealed class SeverityIcon : Grid
{
    public static readonly DependencyProperty SeverityProperty =
        DependencyProperty.Register(nameof(Severity), typeof(Sdk.Severity), typeof(SeverityIcon),
            new PropertyMetadata(Sdk.Severity.Info, (d, _) => ((SeverityIcon)d).Rebuild()));

    public static readonly DependencyProperty SizeProperty =
        DependencyProperty.Register(nameof(Size), typeof(double), typeof(SeverityIcon),
            new PropertyMetadata(20.0, (d, _) => ((SeverityIcon)d).Rebuild()));

    public SeverityIcon()
    {
        VerticalAlignment = VerticalAlignment.Top;
        // Raw keeps the icon out of the control and content views of the automation tree, so tools
        // reading those views skip it.
        AutomationProperties.SetAccessibilityView(this, AccessibilityView.Raw);
        Rebuild();
    }

    public Sdk.Severity Severity
    {
        get => (Sdk.Severity)GetValue(SeverityProperty);
        set => SetValue(SeverityProperty, value);
    }

    public double Size
    {
        get => (double)GetValue(SizeProperty);
        set => SetValue(SizeProperty, value);
    }

    private void Rebuild()
    {
        Children.Clear();
        // Equal width and height keep the ellipse a circle.
        Width = Size;
        Height = Size;

        var res = Application.Current.Resources;
        var (bubbleKey, _, _, mark) = Services.Feedback.SeverityMap.Tokens(Severity);

        Children.Add(new Ellipse { Fill = (Brush)res[bubbleKey] });

        var glyphBrush = (Brush)res["AASeverityGlyphBrush"];
        // A single ASCII character is drawn as text at 62 percent of Size, anything else as a
        // FontIcon at 50 percent; at Size 48 that is 30 and 24.
        if (mark.Length == 1 && char.IsAscii(mark[0]))
        {
            // The bilingual W/E glyph of the standard — text, not a Fluent icon.
            Children.Add(new TextBlock
            {
                Text = mark,
                FontSize = Math.Round(Size * 0.62),
                FontWeight = Microsoft.UI.Text.FontWeights.ExtraBold,
                Foreground = glyphBrush,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                TextLineBounds = TextLineBounds.Tight,
            });
        }
        else
        {
            Children.Add(new FontIcon
            {
                Glyph = mark,
                FontSize = Math.Round(Size * 0.5),
                FontWeight = Microsoft.UI.Text.FontWeights.Bold,
                Foreground = glyphBrush,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
            });
        }
    }
}
