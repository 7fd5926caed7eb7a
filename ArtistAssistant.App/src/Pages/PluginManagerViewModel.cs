using System.Collections.ObjectModel;
using ArtistAssistant.App.Plugins;
using ArtistAssistant.App.Services;
using ArtistAssistant.App.Services.Feedback;
using ArtistAssistant.App.Services.Store;
using ArtistAssistant.Sdk;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace ArtistAssistant.App.Pages;

/// <summary>
/// Backs the Manage-extensions page: the installed-plugin list plus the
/// selected plugin's detail pane. Wraps the host's FROZEN <see cref="PluginHost.Plugins"/>
/// snapshot rather than replacing it — rows are matched by <see cref="PluginRuntime.Id"/>
/// so an existing row re-uses its view-model.
/// </summary>
public sealed partial class PluginManagerViewModel : ObservableObject
{
    private readonly PluginHost _host;
    private readonly InstallFlow _install;
    private readonly FeedbackService _feedback;
    private readonly ILauncher _launcher;
    private readonly INavigationService _navigation;
    private readonly LayoutService _layout;
    private readonly StoreService _store;

    public ObservableCollection<PluginRowViewModel> Rows { get; } = new();

    public PluginManagerViewModel(
        PluginHost host, InstallFlow install, FeedbackService feedback,
        ILauncher launcher, INavigationService navigation, LayoutService layout,
        StoreService store)
    {
        _host = host;
        _install = install;
        _feedback = feedback;
        _launcher = launcher;
        _navigation = navigation;
        _layout = layout;
        _store = store;
        Sync();
    }

    [ObservableProperty] public partial PluginRowViewModel? Selected { get; set; }

    /// <summary>
    /// Whether the detail pane is opened over the list: only on the narrow tiers
    /// (below Expanded), where selecting a row raises this.
    /// </summary>
    [ObservableProperty] public partial bool IsDetailOpen { get; set; }

    /// <summary>
    /// Whether any plugin is installed — drives which drop-zone copy the page shows:
    /// the big empty-state version only while the list is empty, the compact strip
    /// once there are rows to manage.
    /// </summary>
    public bool HasPlugins => Rows.Count > 0;

    /// <summary>
    /// "Installed (2)" — the list header, formatted from the .resw's {0} substitution.
    /// </summary>
    public string InstalledHeader => Loc.Format("PluginManager_Installed", Rows.Count);

    /// <summary>
    /// The drop-zone's headline — the compact strip's title while plugins exist; the
    /// empty-state title over the 200px dropzone when there are none.
    /// </summary>
    public string DropTitle => Loc.Get(HasPlugins ? "PluginManager_DropTitle" : "PluginManager_DropTitleEmpty/Text");

    /// <summary>
    /// The drop-zone's height — the compact strip (96px) when there are plugins,
    /// the onboarding block (200px) when the list is empty.
    /// </summary>
    public double DropZoneHeight => HasPlugins ? 96 : 200;

    /// <summary>The host's plugin folder — shown as a subtitle on the drop zone.</summary>
    public string PluginFolder => _host.Catalog.Folder;

    /// <summary>
    /// Rebuilds <see cref="Rows"/> from the frozen <see cref="PluginHost.Plugins"/>
    /// snapshot, re-using rows matched by id and refreshing every row.
    /// Re-selects the previously-selected plugin when it's still installed.
    /// </summary>
    public void Sync()
    {
        var plugins = _host.Plugins;

        // Drop rows for plugins that are gone.
        foreach (var gone in Rows.Where(r => plugins.All(p => p.Id != r.Runtime.Id)).ToList())
        {
            Rows.Remove(gone);
        }

        // Merge: keep an existing row, add a row for a new plugin, then refresh it.
        for (var i = 0; i < plugins.Count; i++)
        {
            var snapshot = plugins[i];
            var existing = Rows.FirstOrDefault(r => r.Runtime.Id == snapshot.Id);
            if (existing is null)
            {
                existing = new PluginRowViewModel(snapshot, _host, _layout, _store);
                // Inserting at i keeps Rows in the snapshot's order. The clamp keeps the index
                // within Insert's 0..Count range; for example, with Rows empty and i = 0 it
                // inserts at 0.
                Rows.Insert(Math.Min(i, Rows.Count), existing);
            }
            else
            {
                // The row object is kept and only its Runtime is swapped, so Selected and
                // IsSelected still point at the same instance for that plugin.
                existing.Runtime = snapshot;
                if (Rows.IndexOf(existing) != i)
                {
                    // Move needs an existing index, so the target is clamped to Count - 1 rather
                    // than Count as in Insert. Moving rather than removing and re-adding keeps the
                    // row instance.
                    Rows.Move(Rows.IndexOf(existing), Math.Min(i, Rows.Count - 1));
                }
            }
            existing.Refresh();
        }

        // Re-select by identity: keep the chosen plugin if it's still installed; drop a
        // stale selection otherwise. On the wide tiers (Expanded and up) pick a default
        // when nothing is selected. IsSelected (each row's selection border) tracks the
        // same identity and is set on every row.
        if (Selected is not null && !Rows.Contains(Selected))
        {
            Selected = null;
        }

        // The default selection is only picked on Expanded and up; on narrower tiers nothing is
        // selected until a row is chosen.
        if (Selected is null && Rows.Count > 0 && _layout.Current >= Breakpoint.Expanded)
        {
            Selected = Rows[0];
        }

        // OnSelectedChanged only runs when Selected actually changes. New rows, or an unchanged
        // selection after a tier change, still need their borders set here.
        foreach (var row in Rows)
        {
            row.IsSelected = ReferenceEquals(row, Selected) && _layout.Current >= Breakpoint.Expanded;
        }

        // These computed properties depend on Rows.Count and raise no change notification of their
        // own.
        OnPropertyChanged(nameof(HasPlugins));
        OnPropertyChanged(nameof(InstalledHeader));
        OnPropertyChanged(nameof(DropTitle));
        OnPropertyChanged(nameof(DropZoneHeight));
        Selected?.Refresh();
    }

    /// <summary>
    /// A row was clicked/focused (the code-behind calls this). Opens the detail pane over
    /// the list on the narrow tiers; on Expanded and up the pane is already showing.
    /// </summary>
    public void Select(PluginRowViewModel row)
    {
        Selected = row;
        // On Expanded and up this resets IsDetailOpen to false, since the pane is already beside
        // the list.
        IsDetailOpen = _layout.Current < Breakpoint.Expanded;
    }

    partial void OnSelectedChanged(PluginRowViewModel? value)
    {
        foreach (var row in Rows)
        {
            row.IsSelected = ReferenceEquals(row, value) && _layout.Current >= Breakpoint.Expanded;
        }
    }

    /// <summary>Back from the opened detail pane.</summary>
    [RelayCommand]
    private void CloseDetails() => IsDetailOpen = false;

    /// <summary>
    /// Reveals the plugin folder in the file manager, creating it first if the host
    /// hasn't written there yet (nothing installed).
    /// </summary>
    [RelayCommand]
    private void OpenFolder()
    {
        // CreateDirectory does nothing when the folder already exists.
        Directory.CreateDirectory(PluginFolder);
        _launcher.OpenFolder(PluginFolder);
    }

    /// <summary>The "+ File" button — opens the picker and runs the full install flow.</summary>
    [RelayCommand]
    private Task InstallFromFile() => _install.PickAndInstallAsync();

    /// <summary>
    /// The "paste a path" route — installs whatever file the user typed the path of,
    /// through the same flow as picker / drop.
    /// </summary>
    public Task InstallFile(string path) => _install.InstallAsync(path);

    /// <summary>The detail pane's primary action — opens the selected plugin's Settings page.</summary>
    [RelayCommand]
    private void OpenSettings()
    {
        if (Selected is not null)
        {
            _navigation.Navigate(PluginKeys.Settings(Selected.Runtime.Id), null);
        }
    }

    /// <summary>Reactivates the selected plugin without an app restart.</summary>
    [RelayCommand]
    private Task Reload() => Selected is null ? Task.CompletedTask : _host.ReloadAsync(Selected.Runtime);

    /// <summary>
    /// The detail pane's "View in store" bridge: jumps to the Store with that plugin's
    /// details open.
    /// </summary>
    [RelayCommand]
    private void ViewInStore()
    {
        if (Selected is not null)
        {
            _store.ShowDetails(Selected.Runtime.Id);
        }
    }

    /// <summary>
    /// Uninstall the selected plugin — confirmed first (two buttons), then a toast
    /// offers to undo it.
    /// </summary>
    [RelayCommand]
    private async Task Uninstall()
    {
        if (Selected is null)
        {
            return;
        }

        // The plugin is captured before the await, so the uninstall and its undo apply to the
        // plugin named in the dialog even if Selected changes meanwhile.
        var target = Selected.Runtime;
        var confirm = await _feedback.ShowDialogAsync(new DialogSpec(
            Loc.Format("Dialog_Uninstall_Title", target.Name),
            Loc.Get("Dialog_Uninstall_Body"),
            [
                new DialogButton("cancel", Loc.Get("Dialog_Cancel")),
                new DialogButton("uninstall", Loc.Get("Dialog_Uninstall_Confirm"), DialogButtonKind.Danger),
            ]));
        // Any result other than the uninstall button leaves the plugin installed.
        if (confirm.ButtonId != "uninstall")
        {
            return;
        }

        // The pane is closed before the selected plugin is removed.
        IsDetailOpen = false;
        await _host.UninstallAsync(target);
        _feedback.Toast(Severity.Success, Loc.Format("Toast_PluginUninstalled_Title", target.Name),
            action: new FeedbackAction(Loc.Get("Toast_Undo"), () => _host.UndoUninstallAsync(target)));
    }
}
