using System.Text.Json;
using ArtistAssistant.App.Services;
using ArtistAssistant.App.Services.Feedback;
using ArtistAssistant.Core.Plugins;
using ArtistAssistant.Sdk;
using Microsoft.Extensions.Logging;

namespace ArtistAssistant.App.Plugins;

public sealed partial class PluginHost
{
    /// <summary>
    /// How long a plugin gets to finish <c>DeactivateAsync</c>: whenever it's turned off,
    /// and for each plugin at app exit. A plugin that blows it is abandoned where it
    /// stands; nothing in the app waits unboundedly on plugin code.
    /// </summary>
    public static readonly TimeSpan DeactivateBudget = TimeSpan.FromSeconds(3);

    /// <summary>What a plugin can't shadow: the host's own shortcuts
    /// (first registration owns a combination).</summary>
    private static readonly string[] HostGestures = ["Ctrl+K", "Ctrl+Shift+N", "Ctrl+Comma", "Alt+Left", "Ctrl+B", "F11", "Escape", "Ctrl+R"];

    /// <summary>
    /// Reverses activation: plugin code gets its deactivate and its registrations clear.
    /// Enable/disable, reloading and uninstall all run through here.
    /// </summary>
    public async Task DeactivateAsync(PluginRuntime p, PluginState after)
    {
        // Without parentheses this parses as Running or Loading, or (Crashed with an instance and
        // a context); a Running or Loading plugin with no Context reaches SafeDeactivate and its
        // instance! unchecked.
        if (p.State is PluginState.Running or PluginState.Loading or PluginState.Crashed && p.Instance is { } instance && p.Context is not null)
        {
            var running = SafeDeactivate(p, instance);

            // A plugin that runs past the budget keeps running in the background; its
            // registrations are still cleared and the new state applied.
            if (await Task.WhenAny(running, Task.Delay(DeactivateBudget)) != running)
            {
                _logger.LogWarning("Plugin {Id} took longer than {Seconds} s to deactivate", p.Id, DeactivateBudget.TotalSeconds);
            }
        }

        ClearRegistrations(p);
        p.State = after;
        p.Attention = false;

        // Failed and Crashed keep their error so the plugin manager can still show why;
        // user-chosen states start clean.
        if (after is PluginState.NotLoaded or PluginState.Off or PluginState.Paused)
        {
            p.Error = null;
            p.FailureReason = null;
        }

        UpdateBadges();
        RaiseChanged();
    }

    /// <summary>
    /// The app is exiting: every running plugin gets one deactivation, each within the
    /// budget — closing must not hang on plugin code.
    /// Plugins go in reverse dependency order: a plugin that depends on another is
    /// shut down first.
    /// </summary>
    public async Task ShutdownAsync()
    {
        // Same precedence as in DeactivateAsync: Running and Loading get in whatever their
        // instance, but the awaited code uses Instance! unchecked.
        var remaining = _runtimes.Where(r => r.Instance is not null && r.Context is not null
            && r.State is PluginState.Running or PluginState.Loading or PluginState.Crashed).ToList();

        while (remaining.Count > 0)
        {
            // Prefer one nothing else depends on; if every remaining plugin is
            // depended on (a cycle), just take the next one — exit must never hang
            // on bad input. O(n²) over at most a few dozen plugins, once, at exit.
            var next = remaining.FirstOrDefault(p => !remaining.Any(o => o != p
                && o.Manifest.Dependencies.Any(d => string.Equals(d.Id, p.Id, StringComparison.OrdinalIgnoreCase)))) ?? remaining[0];

            remaining.Remove(next);

            // Unlike DeactivateAsync, registrations and state are left as they are, since the
            // process is ending.
            var running = SafeDeactivate(next, next.Instance!);
            if (await Task.WhenAny(running, Task.Delay(DeactivateBudget)) != running)
            {
                _logger.LogWarning("Plugin {Id} took longer than {Seconds} s to deactivate at shutdown", next.Id, DeactivateBudget.TotalSeconds);
            }
        }
    }

    private async Task SafeDeactivate(PluginRuntime p, IPlugin instance)
    {
        try
        {
            await instance.DeactivateAsync();
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Plugin {Id} threw while deactivating", p.Id);
        }
    }

    private void ClearRegistrations(PluginRuntime p)
    {
        // Context is cleared first so that callbacks still in flight through the old context find
        // no context to use.
        p.Context?.Close();
        p.Context = null;

        p.Pages.Clear();
        p.Widgets.Clear();
        p.Commands.Clear();
        p.SettingItems.Clear();
    }

    private void Fail(PluginRuntime p, string reason, Exception? error)
    {
        p.State = PluginState.Failed;
        p.FailureReason = reason;
        p.Error = error;
        _logger.LogWarning(error, "Plugin {Id} failed to load: {Reason}", p.Id, reason);
    }

    // ---- enable / disable / reload ----

    public async Task SetEnabledAsync(PluginRuntime p, bool enabled)
    {
        if (p.IsEnabled == enabled)
        {
            return;
        }

        // The enabled flag is saved before the plugin starts, so a plugin that fails to start
        // still stays enabled for the next launch.
        _catalog.Update(p.Id, s => s.Enabled = enabled);

        if (enabled)
        {
            await ActivateAsync(p);
        }
        else
        {
            await DeactivateAsync(p, PluginState.Off);
        }
    }

    /// <summary>
    /// Reloading restarts the code but keeps the assembly loaded — that's what
    /// "Reload plugin" means until an update needs a real restart.
    /// </summary>
    public async Task ReloadAsync(PluginRuntime p)
    {
        if (!p.IsEnabled || p.IsRemoved)
        {
            return;
        }

        // Off is a state ActivateAsync accepts, so the activation right after this goes through.
        await DeactivateAsync(p, PluginState.Off);
        await ActivateAsync(p);
    }

    /// <summary>
    /// Reloads every enabled plugin that isn't dormant or paused, each inside the same
    /// deactivate-then-activate envelope, so a plugin that won't stop in time still
    /// gets forgotten rather than hung. Returns how many were reloaded.
    /// </summary>
    public async Task<int> ReloadAllAsync()
    {
        // The list is taken before the loop, so reloads that change the plugin set do not disturb
        // it; the count includes plugins that fail to come back.
        var targets = Plugins.Where(p => p.IsEnabled && p.State is not (PluginState.NotLoaded or PluginState.Paused)).ToList();
        foreach (var p in targets)
        {
            await ReloadAsync(p);
        }

        return targets.Count;
    }

    /// <summary>Runs a plugin that's summoned but still dormant (manual loading).</summary>
    public async Task EnsureLoadedAsync(PluginRuntime p)
    {
        if (p.State == PluginState.NotLoaded)
        {
            await ActivateAsync(p);
        }
    }

    // ---- install / uninstall ----

    /// <summary>
    /// Installs a verified package and returns the runtime, and whether it's waiting
    /// for a restart.
    ///
    /// If the plugin's code is already loaded and the new package ships a different
    /// version, the files on disk change but the old code stays loaded until the next
    /// restart. So it keeps working as it is, we say "restart to finish updating", and
    /// the first activation after the restart picks up the new version.
    /// </summary>
    public async Task<InstallOutcome> InstallAsync(InstallPlan plan, IProgress<double>? progress, CancellationToken cancellationToken,
        string? source = null)
    {
        var existing = _runtimes.FirstOrDefault(r => r.Id == plan.Package.Manifest.Id);
        // Tells the catalog whether the running plugin's files are locked by loaded code.
        var codeLoaded = existing?.IsCodeLoaded == true;

        var installed = await _catalog.InstallAsync(plan, codeLoaded, progress, cancellationToken, source);

        PluginRuntime runtime;
        if (existing is null)
        {
            runtime = new PluginRuntime(installed);
            _runtimes.Add(runtime);
        }
        else
        {
            runtime = existing;
            runtime.Installed = installed;
        }

        // Loaded code can't be swapped in place; a different version on disk means the old code
        // keeps running until the app restarts.
        var restart = codeLoaded && runtime.LoadedVersion != installed.Manifest.Version;

        if (restart)
        {
            runtime.RestartPending = true;
            _feedback.SetPluginsAwaitingRestart([.. _runtimes.Where(r => r.RestartPending && !r.IsRemoved).Select(r => r.Name)]);

            // A dormant plugin would otherwise load the old loaded code with the new manifest; it
            // is started here so it keeps working until the restart.
            if (runtime.IsEnabled && runtime.State == PluginState.NotLoaded)
            {
                await ActivateAsync(runtime);
            }
        }
        else if (runtime.IsEnabled)
        {
            // Paused and Off stay as they are; ActivateAsync itself refuses Paused.
            if (runtime.State is PluginState.Running or PluginState.Failed or PluginState.Crashed)
            {
                await DeactivateAsync(runtime, PluginState.Off);
            }

            await ActivateAsync(runtime);
        }

        UpdateBadges();
        RaiseChanged();
        return new InstallOutcome(runtime, restart);
    }

    public async Task UninstallAsync(PluginRuntime p)
    {
        // Deactivated first so the plugin's code stops before its files are marked for removal.
        await DeactivateAsync(p, PluginState.Off);
        _catalog.MarkPendingRemoval(p.Id);

        // Removing a plugin that shipped with the app is remembered, or the next launch
        // would quietly put it straight back — that would read as the app ignoring you.
        // Undo (UndoUninstallAsync) clears it again.
        if (IsBundled(p.Id))
        {
            _settings.Update(s =>
            {
                if (!s.Plugins.DeclinedBundled.Contains(p.Id)) s.Plugins.DeclinedBundled.Add(p.Id);
            });
        }

        UpdateBadges();
        RaiseChanged();
    }

    /// <summary>Undoes an uninstall while the removal is still pending.</summary>
    public async Task UndoUninstallAsync(PluginRuntime p)
    {
        _catalog.UndoRemoval(p.Id);

        // Removing an id that is not in the list is harmless, so this runs for plugins that are
        // not bundled too.
        _settings.Update(s => s.Plugins.DeclinedBundled.Remove(p.Id));

        if (p.IsEnabled)
        {
            await ActivateAsync(p);
        }

        RaiseChanged();
    }

    // ---- per-plugin settings ----

    public void SetShowInNavigation(PluginRuntime p, bool show)
    {
        _catalog.Update(p.Id, s => s.ShowInNavigation = show);
        RaiseChanged();
    }

    public void SetNotifications(PluginRuntime p, bool on)
    {
        _catalog.Update(p.Id, s =>
        {
            s.NotificationsEnabled = on;
            if (on)
            {
                // Turning notifications on also gives back the permission, so the switch can never
                // be on while the permission is revoked.
                s.RevokedPermissions.Remove("notifications");
            }
        });
    }

    public async Task RevokePermissionAsync(PluginRuntime p, string permission)
    {
        _catalog.Update(p.Id, s =>
        {
            if (!s.RevokedPermissions.Contains(permission))
            {
                s.RevokedPermissions.Add(permission);
            }

            if (permission == "notifications")
            {
                s.NotificationsEnabled = false;
            }
        });

        // The home-page part is decided at registration time, so pulling the
        // permission means tearing the widgets down until the user gives it back.
        if (permission == "homeWidget")
        {
            p.Widgets.Clear();
            RaiseChanged();
        }

        await Task.CompletedTask;
    }

    public async Task GrantPermissionAsync(PluginRuntime p, string permission)
    {
        _catalog.Update(p.Id, s =>
        {
            s.RevokedPermissions.Remove(permission);

            if (permission == "notifications")
            {
                s.NotificationsEnabled = true;
            }
        });

        // Widgets are only built while the plugin registers, so getting them back needs a reload;
        // a plugin that isn't running picks them up on its next start.
        if (permission == "homeWidget" && p.State == PluginState.Running)
        {
            await ReloadAsync(p);
        }
    }
}
