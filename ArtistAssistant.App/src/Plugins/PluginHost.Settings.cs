using System.IO;
using System.Text.Json;
using ArtistAssistant.App.Services;
using ArtistAssistant.App.Services.Feedback;
using ArtistAssistant.Core.Plugins;
using ArtistAssistant.Sdk;
using Microsoft.Extensions.Logging;
using Microsoft.UI.Dispatching;

namespace ArtistAssistant.App.Plugins;

public sealed partial class PluginHost
{
    // ---- settings & presence ----

    private async void OnSettingsChanged(object? sender, SettingsChangedEventArgs e)
    {
        if (!Started)
        {
            return;
        }

        // Only a change in the safe-mode flag acts here; any other settings change leaves running
        // plugins alone.
        if (e.Previous.Plugins.SafeMode != e.Current.Plugins.SafeMode)
        {
            if (e.Current.Plugins.SafeMode)
            {
                foreach (var p in Plugins.Where(p => p.IsEnabled))
                {
                    // Every enabled plugin is paused, including dormant ones, so all of them are
                    // marked as held back by safe mode.
                    await DeactivateAsync(p, PluginState.Paused);
                }
            }
            else
            {
                foreach (var p in Plugins.Where(p => p.IsEnabled && p.State == PluginState.Paused))
                {
                    // Paused is moved to Off first because ActivateAsync only accepts NotLoaded or
                    // Off.
                    p.State = PluginState.Off;
                    // Manual loading: a dormant plugin comes back dormant.
                    if (_settings.Current.Plugins.LoadOnStartup || p.IsCodeLoaded) await ActivateAsync(p); else p.State = PluginState.NotLoaded;
                }
            }
        }

        // Installed plugins move to the new folder — never staging — and a folder that
        // already has plugins in it is never written to. The move takes effect after a restart.
        if (e.Previous.Plugins.Folder != e.Current.Plugins.Folder)
        {
            // Files are copied, not moved, and the catalog keeps using the old folder until the
            // app restarts.
            await CopyPluginFolderAsync(_catalog.Folder, e.Current.Plugins.Folder);
            _restartBanner ??= _feedback.ShowBanner(BannerKind.RestartRequired);
        }
    }

    private async Task CopyPluginFolderAsync(string from, string to)
    {
        // The same folder named two ways, such as with a different case or a trailing separator,
        // counts as the same folder.
        if (string.IsNullOrWhiteSpace(to) || string.Equals(Path.GetFullPath(from), Path.GetFullPath(to), StringComparison.OrdinalIgnoreCase))
        {
            return;
        }

        // A destination that already has plugins is left alone, and so is a source with none.
        if (File.Exists(Path.Combine(to, "plugins.json")) || !File.Exists(Path.Combine(from, "plugins.json")))
        {
            return;
        }

        try
        {
            await Task.Run(() =>
            {
                foreach (var file in Directory.EnumerateFiles(from, "*", SearchOption.AllDirectories))
                {
                    var relative = Path.GetRelativePath(from, file);
                    // Unfinished installs sit in staging folders and would leave half a plugin
                    // behind.
                    if (relative.Contains(".staging-", StringComparison.Ordinal)) continue;

                    var destination = Path.Combine(to, relative);
                    Directory.CreateDirectory(Path.GetDirectoryName(destination)!);
                    // No overwrite: the destination was checked to hold no catalog, and any file
                    // already there makes the copy stop at that point.
                    File.Copy(file, destination);
                }
            });

            _logger.LogInformation("Copied installed plugins from {From} to {To}", from, to);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            // The old folder still works, so nothing is lost.
            _logger.LogError(ex, "Couldn't copy plugins to the new folder {To}", to);
        }
    }

    /// <summary>Runs the plugin's legacy migration.</summary>
    public Task<LegacyImportResult> ImportLegacyAsync(PluginRuntime p, IProgress<double>? progress = null,
        CancellationToken cancellationToken = default)
    {
        var context = p.Context;

        // Only a running or starting plugin with a live context can import; anything else returns
        // an empty result.
        if (context is null || !CanCall(p))
        {
            return Task.FromResult(LegacyImportResult.Nothing);
        }

        // A legacy migration can take a while, so it runs without a time limit.
        return context.RunLegacyImportAsync(progress, cancellationToken);
    }

    public bool HasLegacyImporter(PluginRuntime p) => p.Context?.Importer is not null;

    internal void RecordLegacyImport(PluginRuntime p)
    {
        _catalog.Update(p.Id, s => s.LegacyImportedAt = DateTimeOffset.Now);
        SyncFromCatalog();
    }

    private void SyncFromCatalog()
    {
        // Install may have replaced a record object; keep runtimes pointed at the live one.
        foreach (var runtime in _runtimes)
        {
            if (_catalog.Find(runtime.Id) is { } installed)
            {
                runtime.Installed = installed;
            }
        }

        RaiseChanged();
    }

    // ---- notification tray & topbar bell ----

    private void UpdateBadges()
    {
        _badges.PluginProblem = Plugins.Any(p => p.HasProblem);
        _badges.Attention = Plugins.Any(p => p.Attention && p.State == PluginState.Running);
    }

    private void RaiseChanged()
    {
        // Many changes in a row are merged into one Changed event that is posted to the UI queue.
        if (_changePending)
        {
            return;
        }

        // Activation finishes on whatever thread the plugin's ActivateAsync continues on;
        // subscribers build WinUI controls, and they are thread-affine.
        if (_dispatcher is null)
        {
            // Before AttachWindow there is no UI queue, so subscribers are called at once on the
            // caller's thread.
            Changed?.Invoke(this, EventArgs.Empty);
            return;
        }

        _changePending = true;
        _dispatcher.TryEnqueue(DispatcherQueuePriority.Normal, () =>
        {
            _changePending = false;
            Changed?.Invoke(this, EventArgs.Empty);
        });
    }

    private List<TrustedPublisher> LoadTrustedPublishers()
    {
        // The list of trusted publishers ships in the output directory beside the app.
        var path = Path.Combine(AppContext.BaseDirectory, "TrustedPublishers.json");

        try
        {
            return PluginSigning.ReadTrustedPublishers(File.ReadAllText(path));
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or JsonException)
        {
            _logger.LogError(ex, "TrustedPublishers.json unreadable: every plugin will count as unsigned");
            return [];
        }
    }
}
