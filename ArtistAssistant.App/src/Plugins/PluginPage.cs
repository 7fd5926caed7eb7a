using Microsoft.UI.Xaml;
using ArtistAssistant.Sdk;

namespace ArtistAssistant.App.Plugins;

/// <summary>
/// A plugin's full page, by its host key and view.
/// </summary>
public sealed class PluginPage
{
    /// <summary>
    /// The host key is fixed at construction; a later change to the owner's identifier does not
    /// update it.
    /// </summary>
    public PluginPage(PluginRuntime owner, PageRegistration registration)
    {
        Owner = owner;
        Registration = registration;
        HostKey = PluginKeys.Page(owner.Id, registration.Key);
    }

    /// <summary>Plugin the page belongs to.</summary>
    public PluginRuntime Owner { get; }

    /// <summary>The plugin's registration.</summary>
    public PageRegistration Registration { get; }

    /// <summary>Key the page is addressed and restored by in <c>ShellNavigation</c>.</summary>
    public string HostKey { get; }

    /// <summary>
    /// Count shown as the page's badge.
    /// </summary>
    public int Badge { get; internal set; }

    /// <summary>
    /// The page's view, built the first time it is shown.
    /// </summary>
    internal FrameworkElement? View { get; set; }

    /// <summary>
    /// The page's header.
    /// </summary>
    internal FrameworkElement? HeaderView { get; set; }

    /// <summary>
    /// The page's subtitle.
    /// </summary>
    internal FrameworkElement? SubtitleView { get; set; }

    /// <summary>
    /// Parameter <see cref="View"/> was last realised with.
    /// </summary>
    internal object? LastParameter { get; set; }
}
