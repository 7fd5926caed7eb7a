/*
 * Lets a plugin add pages, widgets and commands to the host, and each Register returns an
 * IDisposable handle for that one registration. Pages also get navigation by key, badge counts, a
 * way to open settings, and a Navigated event whose arguments carry the page key and the parameter
 * passed to Navigate.
 */
using Microsoft.UI.Xaml;

namespace ArtistAssistant.Sdk;

public interface IPageRegistry
{
    IDisposable Register(PageRegistration page);
    void Navigate(string pageKey, object? parameter = null);
    void SetBadge(string pageKey, int count);
    void OpenSettings();
    event EventHandler<PageNavigatedEventArgs> Navigated;
}

public interface IWidgetRegistry
{
    IDisposable Register(WidgetRegistration widget);
}

public interface ICommandRegistry
{
    IDisposable Register(CommandRegistration command);
}

/// <summary>
/// Only Key, Title, IconGlyph and CreateView must be given; by default a page shows in navigation,
/// has no custom header, subtitle or background, isn't full-bleed and isn't the home page.
/// </summary>
public sealed record PageRegistration(
    string Key, string Title, string IconGlyph, Func<FrameworkElement> CreateView,
    string? IconPathData = null, bool ShowInNavigation = true,
    Func<FrameworkElement>? CreateHeaderView = null, Func<FrameworkElement>? CreateSubtitleView = null,
    global::Windows.UI.Color? Background = null, bool FullBleed = false, bool IsHome = false);

public sealed record WidgetRegistration(string Key, string Title, Func<FrameworkElement> CreateView);

public sealed record CommandRegistration(string Id, string Title, Func<Task> Execute, string? Gesture = null);

public sealed class PageNavigatedEventArgs(string pageKey, object? parameter) : EventArgs
{
    public string PageKey { get; } = pageKey;
    public object? Parameter { get; } = parameter;
}
