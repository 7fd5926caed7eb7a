using ArtistAssistant.App.Pages;
using ArtistAssistant.App.Plugins;
using ArtistAssistant.App.Services.Store;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;

namespace ArtistAssistant.App.Services;

/// <summary>Turns page keys into pages in the main window's frame. Every page is handed its own key
/// (or the caller's parameter) as the navigation parameter.</summary>
public sealed class NavigationService(IMotion motion) : INavigationService
{
    private readonly Stack<string> _history = new();
    private Frame? _frame;

    public string CurrentKey { get; private set; } = "";
    public bool CanGoBack => _frame?.CanGoBack ?? false;
    public event EventHandler<string>? Navigated;

    public void Attach(Frame frame)
    {
        _frame = frame;
        // A back navigation made on the frame itself (a page's own Frame.GoBack) moves the history too.
        frame.Navigated += (_, e) =>
        {
            if (e.NavigationMode != NavigationMode.Back || _history.Count == 0) return;
            CurrentKey = _history.Pop();
            Navigated?.Invoke(this, CurrentKey);
        };
    }

    /// <summary>The page a key opens, or null for a key no page answers to.</summary>
    public static Type? PageFor(string key) => key switch
    {
        PageKeys.Home => typeof(HomePage),
        PageKeys.PluginManager => typeof(PluginManagerPage),
        PageKeys.Settings => typeof(SettingsPage),
        _ when PluginKeys.IsPluginSettings(key) => typeof(PluginSettingsPage),
        _ when PluginKeys.IsPluginPage(key) => typeof(PluginHostPage),
        _ when StoreKeys.IsDetails(key) => typeof(StoreDetailPage),
        _ => null,
    };

    public bool Navigate(string key, object parameter = null!)
    {
        if (_frame is null || PageFor(key) is not { } page) return false;
        if (key == CurrentKey) return true;
        if (!_frame.Navigate(page, parameter ?? key, motion.PageTransition)) return false;
        if (CurrentKey.Length > 0) _history.Push(CurrentKey);
        CurrentKey = key;
        Navigated?.Invoke(this, key);
        return true;
    }

    public void GoBack()
    {
        if (_frame is not { CanGoBack: true } || _history.Count == 0) return;
        _frame.GoBack();
    }
}
