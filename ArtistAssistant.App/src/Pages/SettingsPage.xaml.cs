using ArtistAssistant.App.Services;using ArtistAssistant.App.Plugins;using ArtistAssistant.App.Services.Feedback;using Velopack;using Microsoft.UI.Xaml;using Microsoft.UI.Xaml.Controls;using Microsoft.UI.Xaml.Input;using Microsoft.Windows.Storage.Pickers;using System;
using System.Runtime.InteropServices;
using ArtistAssistant.Sdk;
using Microsoft.Win32;
using WinRT.Interop;
// The Settings page, bound to SettingsViewModel (MVVM).

namespace ArtistAssistant.App.Pages;

public sealed partial class SettingsPage : Page
{
    public SettingsPage()
    {
        // Assigned before InitializeComponent so the x:Bind paths in the markup never read a null
        // ViewModel.
        ViewModel = App.GetService<SettingsViewModel>();
        InitializeComponent();
        InitNavOrder();
    }

    public SettingsViewModel ViewModel { get; }

    /// <summary>Anchors the view on the About group. When the group is not loaded yet,
    /// it is scrolled into view once it is.</summary>
    public void BringAboutIntoView()
    {
        if (AboutGroup.IsLoaded)
            AboutGroup.StartBringIntoView(new BringIntoViewOptions { AnimationDesired = false });
        else
            AboutGroup.Loaded += (_, _) =>
                AboutGroup.StartBringIntoView(new BringIntoViewOptions { AnimationDesired = false });
    }

    // ----- Reorder the navigation menu ---------------------------------------------------
    // Lists the plugin items that live in the menu with up/down buttons. Moving one asks
    // the main window to move it in the menu and refreshes this list.

    private PluginHost? _navOrderHost;
    private void InitNavOrder()
    {
        // Subscribe while the page is on screen to pick up plugins that load later, and
        // drop the handler on leave instead of leaking it into the host.
        Loaded += (_, _) =>
        {
            // Every Loaded is paired with an Unloaded that removes the handler, so a page shown
            // again after leaving holds one subscription, not two.
            _navOrderHost = App.GetService<PluginHost>();
            _navOrderHost.Changed += OnNavOrderPluginsChanged;
            BuildNavOrder();
        };
        Unloaded += (_, _) =>
        {
            if (_navOrderHost is not null) _navOrderHost.Changed -= OnNavOrderPluginsChanged;
        };
    }

    /// <summary>
    /// Rebuilding touches UI elements, so it is queued on this page's dispatcher; this holds even
    /// if Changed is raised on another thread. A plugin change rebuilds without moving focus.
    /// </summary>
    private void OnNavOrderPluginsChanged(object? sender, EventArgs e) =>
        DispatcherQueue.TryEnqueue(() => BuildNavOrder());

    // Once a move runs out of room (the first item's up button / the last one's down
    // button greys out) the arrow vanishes under the user's cursor, which is where focus
    // lands: give it to the surviving button so the next press keeps working, and say
    // where the item ended up (focus is otherwise silent for assistive tech).
    private void BuildNavOrder(string? focusId = null, int focusDirection = 0)
    {
        NavOrderList.Children.Clear();
        var main = (Application.Current as App)?.MainWindow;
        var menu = main?.PluginsInMenu() ?? Array.Empty<MainWindow.MenuPlugin>();
        // Reordering needs at least two entries, so the card and list stay hidden for zero or one.
        // A missing main window yields an empty list and hides them too.
        NavOrderCard.Visibility = NavOrderList.Visibility = menu.Count > 1
            ? Visibility.Visible : Visibility.Collapsed;
        if (main == null || menu.Count < 2) return;

        for (var i = 0; i < menu.Count; i++)
        {
            var plugin = menu[i];
            var row = new Grid { ColumnSpacing = 12 };
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var icon = main.MenuIcon(plugin);
            icon.VerticalAlignment = VerticalAlignment.Center;
            icon.Foreground = (Microsoft.UI.Xaml.Media.Brush)Application.Current.Resources["AATextSecondaryBrush"];
            row.Children.Add(icon);

            var name = new TextBlock { Text = plugin.Name, TextTrimming = TextTrimming.CharacterEllipsis, VerticalAlignment = VerticalAlignment.Center };
            Grid.SetColumn(name, 1);
            row.Children.Add(name);

            var up = MoveButton("\uE70E", Loc.Format("NavOrder_MoveUp", plugin.Name), "navorder-up:" + plugin.Id, i > 0, plugin, -1);
            Grid.SetColumn(up, 2);
            row.Children.Add(up);

            var down = MoveButton("\uE70D", Loc.Format("NavOrder_MoveDown", plugin.Name), "navorder-down:" + plugin.Id, i < menu.Count - 1, plugin, 1);
            Grid.SetColumn(down, 3);
            row.Children.Add(down);

            // Same card treatment as the other rows on this page, with padding tuned so the
            // taller 32px move buttons still centre on a 48px (touch-sized) row.
            var card = new Microsoft.UI.Xaml.Controls.Border
            {
                MinHeight = 48,
                Padding = new Thickness(16, 6, 12, 6),
                CornerRadius = new CornerRadius(4),
                BorderThickness = new Thickness(1),
                Background = (Microsoft.UI.Xaml.Media.Brush)Application.Current.Resources["AACardFillBrush"],
                BorderBrush = (Microsoft.UI.Xaml.Media.Brush)Application.Current.Resources["AAStrokeCardBrush"],
                Child = row
            };
            Microsoft.UI.Xaml.Automation.AutomationProperties.SetAutomationId(card, "navorder:" + plugin.Id);
            NavOrderList.Children.Add(card);

            if (string.Equals(plugin.Id, focusId, StringComparison.OrdinalIgnoreCase))
            {
                // Example: moving the second of three up puts it first, where its up button is
                // disabled, so focus goes to its down button instead.
                var target = focusDirection < 0 ? (up.IsEnabled ? up : down)
                                                : (down.IsEnabled ? down : up);
                // Position is one-based: an item now first of four is announced with 1 and 4.
                var place = Loc.Format("NavOrder_Moved", plugin.Name, i + 1, menu.Count);
                // Deferred so the focus call runs after the rebuilt rows are in the visual tree.
                DispatcherQueue.TryEnqueue(() =>
                {
                    target.Focus(FocusState.Keyboard);
                    Microsoft.UI.Xaml.Automation.Peers.FrameworkElementAutomationPeer
                        .FromElement(target)?.RaiseNotificationEvent(
                            Microsoft.UI.Xaml.Automation.Peers.AutomationNotificationKind.ActionCompleted,
                            Microsoft.UI.Xaml.Automation.Peers.AutomationNotificationProcessing.MostRecent,
                            place, "ArtistAssistant.NavOrder");
                });
            }
        }
    }

    private Button MoveButton(string glyph, string label, string automationId, bool enabled, MainWindow.MenuPlugin plugin, int direction)
    {
        var button = new Button
        {
            Style = (Style)Application.Current.Resources["AAIconButtonStyle"],
            Width = 36, Height = 32,
            Content = new FontIcon { Glyph = glyph, FontSize = 14 },
            IsEnabled = enabled
        };
        Microsoft.UI.Xaml.Automation.AutomationProperties.SetName(button, label);
        Microsoft.UI.Xaml.Automation.AutomationProperties.SetAutomationId(button, automationId);
        ToolTipService.SetToolTip(button, label);
        button.Click += (_, _) =>
        {
            (Application.Current as App)?.MainWindow?.MovePluginInMenu(plugin.Id, direction);
            // The list is always rebuilt, passing the moved id and direction so focus and the
            // announcement follow the item to its new row. If there is no main window, the move is
            // skipped and the order stays the same.
            BuildNavOrder(plugin.Id, direction);
        };
        return button;
    }

    protected override void OnNavigatedFrom(Microsoft.UI.Xaml.Navigation.NavigationEventArgs e)
    {
        base.OnNavigatedFrom(e);
        // The view model is disposed each time the page is navigated away from.
        ViewModel.Dispose();
    }

    private async void OnChangePluginFolderClick(object sender, RoutedEventArgs e)
    {
        // The picker needs an owning window, so without the main window nothing happens.
        if (App.GetService<MainWindow>() is not { } window) return;
        var picker = new FolderPicker(window.AppWindow.Id);
        var folder = await picker.PickSingleFolderAsync();
        // Null means the user cancelled; the current folder is kept.
        if (folder is not null)
            ViewModel.SetPluginFolder(folder.Path);
    }

    private async void OnResetClick(object sender, RoutedEventArgs e)
    {
        var feedback = App.GetService<IFeedbackService>();
        var choice = await feedback.ShowDialogAsync(new DialogSpec(Loc.Get("ResetDialog_Title"), Loc.Get("ResetDialog_Body"),
        [
            new DialogButton("cancel", Loc.Get("Dialog_Cancel")),
            new DialogButton("reset", Loc.Get("ResetDialog_Confirm"), DialogButtonKind.Danger)
        ]));
        // Any answer other than "reset", including dismissing the dialog, leaves every setting
        // unchanged and shows no toast.
        if (choice.ButtonId != "reset") return;
        ViewModel.ResetToDefaults();
        feedback.Toast(Severity.Success, Loc.Get("Toast_SettingsReset"));
    }
}
