/*
 * Gives any element breakpoint-driven padding through the Padding attached property. Setting it
 * computes a Thickness from the mode and LayoutService's current breakpoint, then writes it to the
 * element's Padding, or to its Margin when the element has no Padding. When LayoutService exists,
 * each element is hooked once per property and re-applies on every breakpoint Changed event while
 * it is loaded. IsPageTitle runs through the same Track path.
 */
using Microsoft.UI.Xaml;

namespace ArtistAssistant.App.Controls;

/// Attached properties that give any page or settings-section host the shared horizontal padding
/// scale + title rhythm.
public static class PageLayout
{
    /// <summary>
    /// Defaults to None, which PaddingFor maps to a zero Thickness. Any change runs
    /// OnPaddingChanged, and the target must be a FrameworkElement or the cast there throws.
    /// </summary>
    public static readonly DependencyProperty PaddingProperty =
        DependencyProperty.RegisterAttached("Padding", typeof(PagePadding), typeof(PageLayout),
            new PropertyMetadata(PagePadding.None, OnPaddingChanged));

    public static PagePadding GetPadding(DependencyObject o) => (PagePadding)o.GetValue(PaddingProperty);
    public static void SetPadding(DependencyObject o, PagePadding value) => o.SetValue(PaddingProperty, value);

    public static readonly DependencyProperty IsPageTitleProperty =
        DependencyProperty.RegisterAttached("IsPageTitle", typeof(bool), typeof(PageLayout),
            new PropertyMetadata(false, OnIsPageTitleChanged));

    public static bool GetIsPageTitle(DependencyObject o) => (bool)o.GetValue(IsPageTitleProperty);
    public static void SetIsPageTitle(DependencyObject o, bool value) => o.SetValue(IsPageTitleProperty, value);

    /// Horizontal padding per breakpoint.
    public static double HorizontalPadding(Sdk.Breakpoint bp) => bp switch
    {
        Sdk.Breakpoint.Compact => 16,
        Sdk.Breakpoint.Medium => 28,
        _ => 40,
    };

    /// <summary>
    /// Sides come from HorizontalPadding. The top is 16 on Compact and 24 otherwise, except Body,
    /// which uses 14 or 18. For example, Page on Compact gives 16,16,16,32 and Body on Medium gives
    /// 28,18,28,28.
    /// </summary>
    public static Thickness PaddingFor(PagePadding mode, Sdk.Breakpoint bp)
    {
        double h = HorizontalPadding(bp);
        int titleTop = bp == Sdk.Breakpoint.Compact ? 16 : 24;
        return mode switch
        {
            PagePadding.Page => new Thickness(h, titleTop, h, 32),
            PagePadding.Header => new Thickness(h, titleTop, h, 0),
            PagePadding.Body => new Thickness(h, bp == Sdk.Breakpoint.Compact ? 14 : 18, h, 28),
            _ => new Thickness(0),
        };
    }

    /// <summary>
    /// Records which properties each element is already hooked for; the weak keys let an element be
    /// collected without being removed here.
    /// </summary>
    private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<FrameworkElement, HashSet<string>> Tracked = new();

    private static void OnPaddingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        => Track((FrameworkElement)d, nameof(PaddingProperty), el => Apply(el, GetPadding(el)));

    private static void OnIsPageTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        => Track((FrameworkElement)d, nameof(IsPageTitleProperty), _ => { });

    private static void Apply(FrameworkElement el, PagePadding mode)
    {
        // With no LayoutService the padding is computed for Expanded, so a host built before the
        // service exists gets 40 on each side.
        Thickness t = PaddingFor(mode, Services.LayoutService.Instance?.Current ?? Sdk.Breakpoint.Expanded);
        // StackPanel, Grid, Border and Control expose Padding; any other FrameworkElement gets the
        // value as Margin instead.
        switch (el)
        {
            case Microsoft.UI.Xaml.Controls.StackPanel s: s.Padding = t; break;
            case Microsoft.UI.Xaml.Controls.Grid g: g.Padding = t; break;
            case Microsoft.UI.Xaml.Controls.Border b: b.Padding = t; break;
            case Microsoft.UI.Xaml.Controls.Control c: c.Padding = t; break;
            default: el.Margin = t; break;
        }
    }

    private static void Track(FrameworkElement el, string property, Action<FrameworkElement> apply)
    {
        apply(el); // always apply immediately — even outside MainWindow

        var layout = Services.LayoutService.Instance;
        if (layout is null) return; // only hook up when LayoutService is available

        // Add returns false on a repeat, so a second change of the same property on the same
        // element re-applies above but attaches no further handlers.
        if (!Tracked.GetOrCreateValue(el).Add(property)) return;
        void Reapply(object? s, Sdk.Breakpoint bp) => apply(el);
        el.Loaded += (_, _) =>
        {
            // Removing before adding keeps a single subscription when an element is loaded more
            // than once, and the apply picks up any breakpoint change made while it was unloaded.
            layout.Changed -= Reapply;
            layout.Changed += Reapply;
            apply(el);
        };
        el.Unloaded += (_, _) => layout.Changed -= Reapply;
    }
}
