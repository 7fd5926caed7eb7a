using ArtistAssistant.App.Services;
using ArtistAssistant.App.Services.Feedback;
using ArtistAssistant.Sdk;
using Microsoft.Extensions.Logging;

namespace ArtistAssistant.App.Plugins;

public sealed partial class PluginHost
{
    /// <summary>
    /// Loading counts, because a plugin calls back into the host from inside its own ActivateAsync.
    /// </summary>
    private static bool CanCall(PluginRuntime p) => p.State is PluginState.Loading or PluginState.Running;

    /// <summary>
    /// Runs one plugin callback under the boundary. A throw is contained — the plugin
    /// is marked <c>Crashed</c> — so one bad widget never takes its neighbours (or the
    /// page) down. Calls on a plugin that isn't running are skipped outright.
    /// </summary>
    internal void Guard(PluginRuntime p, string where, Action action)
    {
        if (!CanCall(p))
        {
            return;
        }

        try
        {
            action();
        }
        catch (Exception ex)
        {
            MarkCrashed(p, ex, where);
        }
    }

    /// <summary>The value-returning flavour: returns <c>default</c> when the plugin threw or wasn't running.</summary>
    internal T? Guard<T>(PluginRuntime p, string where, Func<T> action) where T : class
    {
        if (!CanCall(p))
        {
            return null;
        }

        try
        {
            return action();
        }
        catch (Exception ex)
        {
            MarkCrashed(p, ex, where);
            return null;
        }
    }

    /// <summary>
    /// And the awaited flavour, for the fire-and-forget paths (a row's primary action,
    /// a message's callback).
    /// </summary>
    internal async Task GuardAsync(PluginRuntime p, string where, Func<Task> action)
    {
        if (!CanCall(p))
        {
            return;
        }

        try
        {
            await action();
        }
        catch (Exception ex)
        {
            MarkCrashed(p, ex, where);
        }
    }

    /// <summary>
    /// Downgrades a plugin to <c>Crashed</c>. Anything it had on screen shows its reload
    /// affordance, and the user finds out in <see cref="Severity.Error"/>. A plugin that
    /// was still starting fails to start instead.
    /// Callable from any thread: a plugin's own background task can notice it faulted.
    /// </summary>
    public void MarkCrashed(PluginRuntime p, Exception ex, string where)
    {
        // State changes and Changed subscribers must run on the UI thread; a call from another
        // thread is queued there and handled later.
        if (_dispatcher is { } dispatcher && !dispatcher.HasThreadAccess)
        {
            dispatcher.TryEnqueue(() => MarkCrashed(p, ex, where));
            return;
        }

        _logger.LogError(ex, "Plugin {Id} stopped working ({Where})", p.Id, where);

        // A throw while the plugin is still starting counts as a failed start; ActivateAsync then
        // sees the state is no longer Loading and leaves it alone.
        if (p.State == PluginState.Loading)
        {
            ClearRegistrations(p);
            Fail(p, Loc.Get("Plugin_Reason_StartFailed"), ex);
        }
        else if (p.State == PluginState.Running)
        {
            p.State = PluginState.Crashed;
            p.Error = ex;
            p.FailureReason = null;

            // Whatever the plugin had on screen drops to the reload surface.
            foreach (var page in p.Pages)
            {
                page.View = page.HeaderView = page.SubtitleView = null;
            }

            foreach (var widget in p.Widgets)
            {
                // Detaches the controls themselves: clearing the registration isn't
                // enough while the page still shows them.
                widget.View = null;
            }

            _feedback.Notify(Severity.Error, Loc.Format("Notify_PluginCrashed_Title", p.Name),
                Loc.Get("Notify_PluginCrashed_Message"),
                new Sdk.FeedbackAction(Loc.Get("Notify_OpenPluginManager"), () => { _services?.Navigate("plugins"); return Task.CompletedTask; }),
                actionRoute: "page:plugins");
        }
        else
        {
            // A plugin that is already crashed, failed or off is left as it is, so repeated throws
            // give one notice, not many.
            return;
        }

        UpdateBadges();
        RaiseChanged();
    }

    /// <summary>
    /// The unhandled-exception handler calls this first. Returns true when the exception was
    /// attributable to a plugin's assembly and the plugin is now contained — the app
    /// carries on and the main window stays reachable.
    /// </summary>
    public bool TryContain(Exception exception)
    {
        // Removed runtimes are included, so an exception from a plugin that is being uninstalled
        // is still contained.
        if (PluginLoadContext.FindPlugin(exception) is { } id
            && _runtimes.FirstOrDefault(r => r.Id == id) is { } p)
        {
            MarkCrashed(p, exception, "unhandled exception");
            return true;
        }

        return false;
    }

    /// <summary>Internal hook for PluginContext to tell the host a category changed.</summary>
    internal void OnRegistrationsChanged(PluginRuntime p)
    {
        RaiseChanged();
    }

    /// <summary>
    /// A command's gesture is accepted only if the host and every other plugin haven't
    /// taken it. First registration owns it; the rest still work from the palette.
    /// Returns the normalized gesture, or null when it's refused.
    /// </summary>
    internal string? AcceptGesture(PluginRuntime p, string gesture)
    {
        if (!Gesture.TryNormalize(gesture, out var normalized))
        {
            _logger.LogWarning("Plugin {Id}: gesture '{Gesture}' isn't valid; command registered without it", p.Id, gesture);
            return null;
        }

        // Only running or crashed plugins' registered commands count; a disabled plugin's old
        // gesture is free to claim.
        var taken = HostGestures.Contains(normalized, StringComparer.OrdinalIgnoreCase)
                    || Plugins.SelectMany(r => r.Commands).Any(c => string.Equals(c.Gesture, normalized, StringComparison.OrdinalIgnoreCase));

        if (taken)
        {
            _logger.LogWarning("Plugin {Id}: gesture {Gesture} is taken; command registered without it", p.Id, normalized);
            return null;
        }

        return normalized;
    }

    internal void SetAttention(PluginRuntime p, bool value)
    {
        p.Attention = value;
        UpdateBadges();
    }

    /// <summary>Called by the plugin page host when the page is shown.</summary>
    public void ClearAttention(string pluginId)
    {
        if (Find(pluginId) is { Attention: true } p)
        {
            SetAttention(p, false);
        }
    }

}
