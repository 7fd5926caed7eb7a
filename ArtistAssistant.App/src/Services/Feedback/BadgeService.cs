using ArtistAssistant.Core.Notifications;

namespace ArtistAssistant.App.Services.Feedback;

/// <summary>The taskbar's overlay badge and the tray icon's badge. These two are deliberately
/// DIFFERENT representations: `Taskbar` has a null icon when there is nothing to show (clear the overlay);
/// `Tray` is always meaningful.
/// Derived entirely from existing services via events (nothing polled): the plugin-problem / safe-mode /
/// Do-Not-Disturb flags and the unread count. Pure derivation — the actual overlay/tray APIs live in the host.</summary>
public sealed record TaskbarBadge(string? IconFile, string Description);
public sealed record TrayBadge(string IconFile, string Tooltip);

public sealed class BadgeService
{
    private readonly ISettingsService _settings;
    private readonly NotificationStore _store;

    // Flags only the app knows/sets (plugin health, an "accessible change" cue).
    private bool _pluginProblem;
    private bool _attention;

    public BadgeService(ISettingsService settings, NotificationStore store)
    {
        _settings = settings;
        _store = store;
        _settings.Changed += (_, e) =>
        {
            // Only a change to one of these two flags changes either badge, so other settings
            // changes raise nothing.
            if (e.Previous.Notifications.DoNotDisturb != e.Current.Notifications.DoNotDisturb || e.Previous.Plugins.SafeMode != e.Current.Plugins.SafeMode)
                Raise();
        };
        // Any store change re-raises, since the unread count is read from the store on every get.
        _store.Changed += (_, _) => Raise();
    }

    /// <summary>Raised whenever any badge condition changes; the host recomputes both
    /// `Taskbar` and `Tray` and applies them.</summary>
    public event EventHandler? Changed;

    /// <summary>
    /// Setting the same value is a no-op, so the host recomputes only on a real flip.
    /// </summary>
    public bool PluginProblem { get => _pluginProblem; set { if (_pluginProblem != value) { _pluginProblem = value; Raise(); } } }
    public bool Attention { get => _attention; set { if (_attention != value) { _attention = value; Raise(); } } }

    public int Unread => _store.UnreadCount;
    public bool DoNotDisturb => _settings.Current.Notifications.DoNotDisturb;
    public bool SafeMode => _settings.Current.Plugins.SafeMode;

    /// <summary>`IconFile` is the overlay icon's file name; null = clear the overlay; `Description` doubles as
    /// the overlay's screen-reader announcement.</summary>
    public TaskbarBadge Taskbar
    {
        get
        {
            // Order is priority: a plugin problem outranks safe mode, which outranks unread and
            // attention.
            if (PluginProblem)
                return new TaskbarBadge("overlay-error.ico", Loc.Get("Badge_PluginProblem"));
            if (SafeMode)
                return new TaskbarBadge("overlay-warning.ico", Loc.Get("Badge_SafeMode"));
            // Do-Not-Disturb hides unread and attention on the taskbar but leaves errors and safe
            // mode visible. Counts above 9 share one icon, e.g. 12 unread gives
            // "overlay-count-9plus.ico".
            if (!DoNotDisturb && Unread > 0)
                return new TaskbarBadge(Unread > 9 ? "overlay-count-9plus.ico" : $"overlay-count-{Unread}.ico", Loc.Format("Badge_UnreadCount", Unread));
            if (!DoNotDisturb && Attention)
                return new TaskbarBadge("overlay-dot.ico", Loc.Get("Badge_NewActivity"));
            // Nothing to show: a null icon tells the host to clear the overlay.
            return new TaskbarBadge(null, "");
        }
    }

    public TrayBadge Tray
    {
        get
        {
            string app = Loc.Get("App_Name");
            if (PluginProblem)
                return new TrayBadge("tray-error.ico", app + " · " + Loc.Get("Badge_PluginProblem"));
            if (SafeMode)
                return new TrayBadge("tray-warning.ico", app + " · " + Loc.Get("Badge_SafeMode"));
            // Unlike the taskbar, the tray shows Do-Not-Disturb itself, ahead of any unread count,
            // and it has no attention state.
            if (DoNotDisturb)
                return new TrayBadge("tray-dnd.ico", app + " · " + Loc.Get("Badge_DoNotDisturb"));
            if (Unread > 0)
                return new TrayBadge("tray-unread.ico", app + " · " + Loc.Format("Badge_TrayUnread", Unread));
            // With no condition set the tray still has an icon and tooltip, just the app name.
            return new TrayBadge("tray-normal.ico", app);
        }
    }

    private void Raise() => Changed?.Invoke(this, EventArgs.Empty);
}
