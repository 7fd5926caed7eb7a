namespace ArtistAssistant.Core.Settings;

/// <summary>The whole file. Every section has defaults for what is missing, so a version
/// this host doesn't know yet just reads the parts it knows.</summary>
public sealed class AppSettings
{
    public const int CurrentSchemaVersion = 2;

    /// <summary>
    /// A freshly constructed instance records the current schema version, 2.
    /// </summary>
    public int SchemaVersion { get; set; } = CurrentSchemaVersion;
    public AppearanceSettings Appearance { get; set; } = new();
    public NotificationSettings Notifications { get; set; } = new();
    public PluginHostSettings Plugins { get; set; } = new();
    public StartupSettings Startup { get; set; } = new();
    public AdvancedSettings Advanced { get; set; } = new();
    public WindowSettings Window { get; set; } = new();
    public HomeSettings Home { get; set; } = new();
    public UpdateSettings Updates { get; set; } = new();
    public StoreSettings Store { get; set; } = new();
    public UpgradeSettings Upgrade { get; set; } = new();

    /// <summary>Put the app back the way it shipped. The window position stays — the
    /// place you chose for a small window isn't a preference — and so does the mute.</summary>
    public void ResetToDefaults()
    {
        // The mute is read before Notifications is replaced, because the new section would
        // otherwise drop it.
        var muted = Notifications.DoNotDisturb;
        Appearance = new AppearanceSettings();
        Notifications = new NotificationSettings { DoNotDisturb = muted };
        // Startup is changed in place rather than replaced, so StartWithWindows, Language,
        // TrayNoticeShown and FirstRunCompleted survive a reset. Plugins, Advanced, Window, Home,
        // Updates, Store and Upgrade are not touched.
        Startup.CloseAction = CloseAction.MinimizeToTray;
        Startup.OpenOn = StartPage.Home;
    }

    /// <summary>Adopt a restored file wholesale, except what it doesn't own: the window
    /// position (it's this PC's) and the plugin folder (also this PC's — a backup from one
    /// machine can point anywhere on another, and honouring it would take the whole host
    /// down at next start).</summary>
    public void RestoreFrom(AppSettings backup)
    {
        var b = SettingsStore.Clone(backup);

        Appearance = b.Appearance;
        Notifications = b.Notifications;
        // Advanced comes back from the backup even though a reset leaves it alone.
        Advanced = b.Advanced;
        Home = b.Home;

        // This must be read before Plugins is reassigned, because afterwards Plugins.Folder is the
        // backup's. A null folder is kept as null, which still means next to the executable.
        var folder = Plugins.Folder;
        Plugins = b.Plugins;
        Plugins.Folder = folder;

        // These four fields are copied one by one, so TrayNoticeShown and FirstRunCompleted stay
        // as they are on this install. Window, Updates, Store, Upgrade and SchemaVersion are not
        // restored.
        Startup.StartWithWindows = b.Startup.StartWithWindows;
        Startup.CloseAction = b.Startup.CloseAction;
        Startup.OpenOn = b.Startup.OpenOn;
        Startup.Language = b.Startup.Language;
    }
}

public sealed class AppearanceSettings
{
    public WindowMaterial Material { get; set; }
    public AccentColor Accent { get; set; }
    public Density Density { get; set; }
    public AnimationPreference Animations { get; set; }
}

public sealed class NotificationSettings
{
    /// <summary>The one control Activity must leave on. A quiet evening stays quiet.</summary>
    public bool DoNotDisturb { get; set; }

    /// <summary>The in-window pop-up. Off, a plugin's notices go straight to the tray —
    /// a window you don't need you don't get told about.</summary>
    public bool InAppPopups { get; set; } = true;

    /// <summary>The Windows toast. Off, notices only accumulate in Notifications.</summary>
    public bool WindowsNotifications { get; set; } = true;

    public bool Sound { get; set; }
}

public sealed class PluginHostSettings
{
    /// <summary>Where plugins are installed. Null means next to the executable.</summary>
    public string? Folder { get; set; }

    /// <summary>Safe mode: nothing loads, and there is a page that says so and turns it off.</summary>
    public bool SafeMode { get; set; }

    /// <summary>Load plugins when the app starts. Off, they can still be loaded by hand.</summary>
    public bool LoadOnStartup { get; set; } = true;

    public bool AllowUnsigned { get; set; }

    /// <summary>The bundled plugins the user chose not to wear on first run. Remembered, so
    /// it is only ever asked once.</summary>
    public List<string> DeclinedBundled { get; set; } = [];

    /// <summary>The shared bottom bar's order as the user left it — every plugin's id plus
    /// <see cref="IconRail.HomeId"/>, home first. Empty until
    /// the user first drags; never retroactively pinned over a later-added plugin.</summary>
    public List<string> NavOrder { get; set; } = [];
}

public sealed class StartupSettings
{
    public bool StartWithWindows { get; set; }
    public CloseAction CloseAction { get; set; }
    public StartPage OpenOn { get; set; }

    /// <summary>The one-time note that the app is still running, shown the first time it
    /// goes to the tray. Remembered, so it's told once and not again.</summary>
    public bool TrayNoticeShown { get; set; }

    /// <summary>Whether the welcome has been worked through. It reappears if it was left
    /// half way — the bundled plugins it offers are the reason for the app to exist.</summary>
    public bool FirstRunCompleted { get; set; }

    /// <summary>The language to use.</summary>
    public string Language { get; set; } = "en";
}

public sealed class AdvancedSettings
{
    public bool DeveloperMode { get; set; }
}

/// <summary>The last window size and where it was. A null <see cref="Bounds"/> means the default size,
/// centred; outside every screen means it's ignored and the window is centred instead.</summary>
public sealed class WindowSettings
{
    public WindowRect? Bounds { get; set; }
    public bool IsMaximized { get; set; }

    /// <summary>The page last open in the main window.</summary>
    public string? LastPage { get; set; }
}

/// <summary>A window's restore position and size, in screen pixels.</summary>
public sealed record WindowRect(int X, int Y, int Width, int Height);

/// <summary>The home screen's widgets: the order the user left them in, and the ones taken off.</summary>
public sealed class HomeSettings
{
    public List<string> WidgetOrder { get; set; } = [];
    public List<string> HiddenWidgets { get; set; } = [];
}

public sealed class UpdateSettings
{
    /// <summary>Take pre-releases from the beta channel.</summary>
    public bool Beta { get; set; }
    public DateTimeOffset? LastCheck { get; set; }

    /// <summary>The version that ran last, so the first run of a new one can say what changed.</summary>
    public string? LastRunVersion { get; set; }
}

public sealed class StoreSettings
{
    /// <summary>Updates already told about, as "id@version", so each is told once.</summary>
    public List<string> NotifiedUpdates { get; set; } = [];

    /// <summary>Plugins whose store install or update finishes at the next start.</summary>
    public List<string> FinishAfterRestart { get; set; } = [];

    /// <summary>The plugin manager's view as the user left it.</summary>
    public string LastView { get; set; } = "";
    public DateTimeOffset? LastBackgroundCheck { get; set; }
}

/// <summary>The 5.x upgrade's progress; <see cref="UpgradePlan"/> moves it along.</summary>
public sealed class UpgradeSettings
{
    public UpgradeState State { get; set; }
    public List<string> Selected { get; set; } = [];
    public Dictionary<string, string> Names { get; set; } = [];
    public Dictionary<string, UpgradeToolStep> Steps { get; set; } = [];
    public Dictionary<string, string> Summaries { get; set; } = [];
    public bool? StartWithWindows { get; set; }
    public bool StartWithWindowsDone { get; set; }
    public UpgradeRemoveStep Remove5 { get; set; }
    public bool FiveXInstalled { get; set; }
}
