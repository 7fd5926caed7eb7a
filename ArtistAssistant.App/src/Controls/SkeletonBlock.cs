using Microsoft.UI.Composition;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Automation.Peers;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Hosting;

namespace ArtistAssistant.App.Controls;

/// Placeholder for content that has not arrived yet: a neutral block pulsing gently while it
/// waits. The pulse is the same breath the validation dot uses (Motion.PulseLoop). Silence is a
/// truthful answer only when there is no action to wait on; here there is, so the frame holds
/// the space instead.
public static class SkeletonBlock
{
    /// A block with skeleton fill and corner radius; the caller pins width/height.
    public static Border Block(double height, string fillKey = "AASkeletonFillBrush", double radius = 8d)
    {
        var block = new Border
        {
            Height = height,
            Background = (Microsoft.UI.Xaml.Media.Brush)Microsoft.UI.Xaml.Application.Current.Resources[fillKey],
            CornerRadius = new Microsoft.UI.Xaml.CornerRadius(radius),
        };
        AutomationProperties.SetAccessibilityView(block, AccessibilityView.Raw); // decoration: not an actionable element
        // The pulse starts on Loaded, after the element has a composition visual in the tree; each
        // reload starts it again.
        block.Loaded += (_, _) => Pulse(block);
        return block;
    }

    /// The behavior pulse as a composition opacity loop.
    public static void Pulse(UIElement element)
    {
        var visual = ElementCompositionPreview.GetElementVisual(element);
        var compositor = visual.Compositor;
        var animation = compositor.CreateScalarKeyFrameAnimation();
        // Opacity dips from full to 0.45 at the midpoint and returns, so the loop has no jump at
        // its seam.
        animation.InsertKeyFrame(0f, 1f);
        animation.InsertKeyFrame(0.5f, 0.45f);
        animation.InsertKeyFrame(1f, 1f);
        animation.Duration = Services.Motion.PulseLoop;
        // The loop runs forever; it is never stopped here and lasts as long as the visual.
        animation.IterationBehavior = AnimationIterationBehavior.Forever;
        visual.StartAnimation("Opacity", animation);
    }

    /// The page skeleton: three bars on the skeleton fill, the last one shorter.
    public static FrameworkElement PageSkeleton()
        => Lines(height: 56, radius: 8, fill: "AASkeletonFillBrush", widths: [1.0, 1.0, 0.70]);

    /// The widget skeleton: three bars on the keycap fill, matching the widgets' own surfaces.
    public static FrameworkElement WidgetSkeleton()
        => Lines(height: 14, radius: 4, fill: "AAKeycapFillBrush", widths: [0.6, 0.85, 0.4]);

    private static FrameworkElement Lines(double height, double radius, string fill, params double[] widths)
    {
        var stack = new StackPanel { Spacing = 10 };
        // The container carries the loading name for assistive tech, since each block is Raw.
        AutomationProperties.SetName(stack, Services.Loc.Get("Plugin_Loading"));
        foreach (double fraction in widths)
        {
            var row = new Grid();
            // The bar takes `fraction` of the row's width, e.g. 0.70 leaves 0.30 empty.
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new Microsoft.UI.Xaml.GridLength(fraction, Microsoft.UI.Xaml.GridUnitType.Star) });
            // The tiny addition keeps the second column's star weight above zero when fraction is
            // 1.0.
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new Microsoft.UI.Xaml.GridLength(1 - fraction + 0.0001, Microsoft.UI.Xaml.GridUnitType.Star) });
            row.Children.Add(Block(height, fill, radius));
            stack.Children.Add(row);
        }
        return stack;
    }
}
