using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.UI.Xaml;
using ArtistAssistant.App.Plugins;
using ArtistAssistant.App.Services;
using ArtistAssistant.App.Services.Store;

namespace ArtistAssistant.App.Pages;

/// <summary>
/// The Home view's model: shows either the empty state, the all-off state or
/// the plugins' widgets.
/// </summary>
public sealed partial class HomeViewModel : ObservableObject
{
    private readonly INavigationService _navigation;
    private readonly PluginHost _host;
    private readonly InstallFlow _install;
    private readonly ISettingsService _settings;
    private readonly StoreService _store;

    // three mutually exclusive states, computed in Refresh, not toggled

    [ObservableProperty] public partial Visibility ShowEmpty { get; set; }

    [ObservableProperty] public partial Visibility ShowOff { get; set; }

    [ObservableProperty] public partial Visibility ShowWidgets { get; set; }

    [ObservableProperty] public partial string OffMessage { get; set; }

    [ObservableProperty] public partial string OffActionLabel { get; set; }

    public HomeViewModel(INavigationService navigation, PluginHost host, InstallFlow install,
        ISettingsService settings, StoreService store)
    {
        _navigation = navigation;
        _host = host;
        _install = install;
        _settings = settings;
        _store = store;
        // ShowEmpty is left at its default here; the states only become consistent once Refresh
        // runs.
        ShowOff = Visibility.Collapsed;
        ShowWidgets = Visibility.Collapsed;
        OffMessage = "";
        OffActionLabel = "";
    }

    /// <summary>
    /// Recomputes which of the three states shows. Off covers both "every
    /// plugin is disabled or paused" and safe mode's all off.
    /// </summary>
    public void Refresh()
    {
        // The three flags partition the plugin list: an empty list shows only the empty state, a
        // non-empty list with every plugin Disabled or Paused shows only the off state, anything
        // else shows widgets.
        var plugins = _host.Plugins;
        var none = plugins.Count == 0;
        // All() is true on an empty list, so the !none guard keeps zero plugins from counting as
        // all off.
        var allOff = !none && plugins.All(p => p.State is PluginState.Off or PluginState.Paused);

        ShowEmpty = none ? Visibility.Visible : Visibility.Collapsed;
        ShowOff = allOff ? Visibility.Visible : Visibility.Collapsed;
        ShowWidgets = !none && !allOff ? Visibility.Visible : Visibility.Collapsed;

        // Safe mode's off is not a thing the user did, so its remedy is to
        // leave safe mode; the button names that, plainly.
        OffMessage = Loc.Get(_host.SafeMode ? "Home_OffSafeMode" : "Home_OffAll");
        // The label follows SafeMode, as OffAction does, so the button text always names what the
        // click will do.
        OffActionLabel = Loc.Get(_host.SafeMode ? "Home_TurnOffSafeMode" : "Home_OpenPluginManager/Content");
    }

    // --- commands ---

    [RelayCommand]
    private void OpenPluginManager() => _navigation.Navigate("plugins");

    [RelayCommand]
    private Task InstallFromFile() => _install.PickAndInstallAsync();

    // Browse shows the storefront's browse view without navigating away from Home.
    [RelayCommand]
    private void BrowsePlugins() => _store.ShowView("browse");

    [RelayCommand]
    private void OffAction()
    {
        // Leaving safe mode is a settings update, not a navigation; Home stays put and the user
        // remains on this screen.
        if (_host.SafeMode)
        {
            _settings.Update(s => s.Plugins.SafeMode = false);
            return;
        }
        _navigation.Navigate("plugins");
    }
}
