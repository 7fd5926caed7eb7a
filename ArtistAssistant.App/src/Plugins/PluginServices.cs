using System.IO;
using ArtistAssistant.App.Controls;
using ArtistAssistant.App.Services;
using ArtistAssistant.App.Services.Feedback;
using ArtistAssistant.Core;
using ArtistAssistant.Core.Security;
using ArtistAssistant.Sdk;
using Microsoft.Extensions.Logging;
using Microsoft.UI.Dispatching;
using Microsoft.Windows.ApplicationModel.Resources;
using System.Text.Json;

namespace ArtistAssistant.App.Plugins;

/// The host-side implementations behind <see cref="IPluginContext"/>: the
/// services a plugin receives through <c>Initialize</c>. Storage, strings,
/// layout and dialogs are each plugin's, or defer to the shared services.
internal sealed class PluginServices(
    AppPaths paths,
    FeedbackService feedback,
    LayoutService layout,
    ILoggerFactory loggerFactory,
    Func<DispatcherQueue> dispatcher,
    Func<Microsoft.UI.WindowId> windowId,
    Action<string> navigate)
{
    /// <summary>
    /// The window-related values are read through delegates on every access, so callers get the
    /// dispatcher, window id and navigation that are current at that moment, not ones captured when
    /// this object was built.
    /// </summary>
    private readonly Func<DispatcherQueue> _dispatcher = dispatcher;
    private readonly Func<Microsoft.UI.WindowId> _windowId = windowId;
    private readonly Action<string> _navigate = navigate;
    private readonly Dictionary<string, PluginStrings> _strings = [];

    public AppPaths Paths { get; } = paths;
    public FeedbackService Feedback { get; } = feedback;
    public LayoutService Layout { get; } = layout;
    public ILoggerFactory LoggerFactory { get; } = loggerFactory;

    public DispatcherQueue Dispatcher => _dispatcher();
    public Microsoft.UI.WindowId WindowId => _windowId();

    public void Navigate(string key) => _navigate(key);

    public IAppWindow Window => App.GetService<IAppWindow>();

    /// The plugin's strings, loaded once from the PRI next to its
    /// assembly, named <c>{Assembly}.pri</c>, and registered for the
    /// assembly.
    public PluginStrings StringsFor(PluginRuntime runtime)
    {
        // Strings are cached per plugin id. A later call returns the same instance and does not
        // register the assembly a second time.
        if (_strings.TryGetValue(runtime.Id, out PluginStrings? existing))
            return existing;

        string assemblyName = runtime.Assembly.GetName().Name!;
        string priFile = Path.Combine(
            Path.GetDirectoryName(runtime.Assembly.Location)!,
            assemblyName + ".pri");
        PluginStrings strings = new(priFile, assemblyName);
        // The entry is cached before registration, so any repeated request for this id finds it.
        _strings[runtime.Id] = strings;
        PluginStringRegistry.Register(runtime.Assembly, strings);
        return strings;
    }
}

/// A plugin's storage subfolder: its private settings document, its
/// secret store, raw files.
internal sealed class PluginStorage(string folder) : IPluginStorage
{
    private static readonly JsonSerializerOptions Options = new() { WriteIndented = true };

    /// <summary>
    /// Building this path goes through DataFolder, so it also creates the folder.
    /// </summary>
    private string DataFile => Path.Combine(DataFolder, "data.json");

    /// <summary>
    /// A new store is built on every access, so no secret-store instance outlives a single Get or
    /// Set.
    /// </summary>
    private SecretStore Secrets => new(Path.Combine(DataFolder, "secrets.dat"));

    public string DataFolder
    {
        get
        {
            // Runs on every access; it does nothing when the folder already exists.
            Directory.CreateDirectory(folder);
            return folder;
        }
    }

    public string? GetSecret(string name) => Secrets.Get(name);

    public void SetSecret(string name, string? value) => Secrets.Set(name, value);

    /// A missing document, a null one or one that is not valid JSON
    /// yields the default settings rather than an exception.
    public T GetSettings<T>() where T : new()
    {
        try
        {
            // Only JsonException is caught. I/O failures while reading still propagate to the
            // caller.
            return File.Exists(DataFile)
                ? JsonSerializer.Deserialize<T>(File.ReadAllText(DataFile), Options) ?? new T()
                : new T();
        }
        catch (JsonException)
        {
            return new T();
        }
    }

    /// Written to a temp file and moved into place, so a crash or power
    /// loss mid-write cannot leave the plugin's settings half-written
    /// and unreadable on the next start.
    public void SaveSettings<T>(T value)
    {
        // The temp file sits in the same folder as the target, so the move below stays on one
        // volume.
        File.WriteAllText(
            DataFile + ".tmp",
            JsonSerializer.Serialize(value, Options));

        // overwrite: true replaces the previous document in a single move.
        File.Move(DataFile + ".tmp", DataFile, overwrite: true);
    }
}

/// A plugin's localized text, read from the PRI next to its assembly.
/// Resources are looked up under the <c>{Assembly}/Resources</c> subtree,
/// falling back to <c>Resources</c>.
internal sealed class PluginStrings : IPluginStrings
{
    private readonly ResourceMap? _map;

    /// A missing PRI leaves every lookup on its bracketed-key fallback
    /// (a plugin that declares no strings ships none); a PRI that fails
    /// to load is treated the same — a plugin's text never takes the
    /// host down.
    public PluginStrings(string priFile, string assemblyName)
    {
        if (!File.Exists(priFile))
            return;

        try
        {
            ResourceManager manager = new(priFile);
            // The assembly-specific subtree is tried before the shared "Resources" one. The first
            // subtree that loads wins.
            foreach (string qualifier in (string[])[$"{assemblyName}/Resources", "Resources"])
            {
                try
                {
                    _map = manager.MainResourceMap.GetSubtree(qualifier);
                    // If neither qualifier yields a subtree, _map stays null and every lookup
                    // falls back to the bracketed key.
                    break;
                }
                catch (Exception)
                {
                    // Not built for this qualifier; try the next.
                }
            }
        }
        catch (Exception)
        {
            _map = null;
        }
    }

    /// <summary>
    /// A key with no value, or no map at all, comes back bracketed. For example, "Title" yields
    /// "[Title]".
    /// </summary>
    public string Get(string key) =>
        _map?.TryGetValue(key)?.ValueAsString ?? "[" + key + "]";
}

/// A plugin asset, resolved to its file URI under the plugin's folder.
internal sealed class PluginAssets(string libFolder) : IPluginAssets
{
    /// <summary>
    /// Forward slashes become the platform separator. For example, "icons/a.png" resolves to
    /// libFolder\icons\a.png.
    /// </summary>
    public Uri GetUri(string relativePath) =>
        new(Path.Combine(libFolder, relativePath.Replace('/', Path.DirectorySeparatorChar)));
}

internal sealed class PluginLayout : ILayout, IDisposable
{
    private readonly LayoutService _layout;
    private readonly IThemeService _theme;
    private readonly ISettingsService _settings;

    /// Kept as fields, not anonymous lambdas: the delegates that
    /// subscribe must be the ones that unsubscribe, or a disposed plugin
    /// keeps the host calling into its dead context.
    private readonly EventHandler<Breakpoint> _breakpointRelay;
    private readonly EventHandler _densityRelay;

    public PluginLayout(
        LayoutService layout,
        IThemeService theme,
        ISettingsService settings,
        Action<string, Action> guard)
    {
        _layout = layout;
        _theme = theme;
        _settings = settings;

        // Each relay runs through the guard under its own label, so a failing plugin handler is
        // reported against that event.
        _breakpointRelay = (_, bp) => guard("Layout.Changed", () => Changed?.Invoke(this, bp));
        _densityRelay = (_, _) => guard("Layout.DensityChanged", () => DensityChanged?.Invoke(this, EventArgs.Empty));

        layout.Changed += _breakpointRelay;
        theme.DensityChanged += _densityRelay;
    }

    public Breakpoint Current => _layout.Current;

    public double WindowWidth => _layout.WindowWidth;

    public LayoutDensity Density =>
        _settings.Current.Appearance.Density == Core.Settings.Density.Compact
            ? LayoutDensity.Compact
            : LayoutDensity.Comfortable;

    public double PageMargin => PageLayout.HorizontalPadding(_layout.Current);

    public event EventHandler<Breakpoint>? Changed;
    public event EventHandler? DensityChanged;

    public void Dispose()
    {
        _layout.Changed -= _breakpointRelay;
        _theme.DensityChanged -= _densityRelay;
    }
}

/// One dialog session, from request to choice to close.
/// <see cref="Attach"/> hands in the session, and
/// <see cref="SetChoices"/>/<see cref="Close"/> then drive it while it
/// is open. The plugin's CanClose gate is consulted through the guard
/// before a choice or a dismissal closes the dialog.
internal sealed class PluginDialog : IPluginDialog
{
    /// <summary>
    /// Settles exactly once, from Watch, when the session completes.
    /// </summary>
    private readonly TaskCompletionSource<int> _result = new();

    private PluginDialogRequest _request;
    private readonly Action<string, Action> _guard;
    private DialogSession? _session;

    public PluginDialog(PluginDialogRequest request, Action<string, Action> guard)
    {
        _request = request;
        _guard = guard;
    }

    public Task<int> Result => _result.Task;

    public bool IsOpen => _session is { IsClosed: false };

    /// The host's spec for the session's current choices; the first
    /// button that is not a normal one is the suggested one.
    internal DialogSpec Spec(
        IReadOnlyList<DialogChoice> choices)
    {
        // Each button's id is its choice index as an invariant-culture string, so the third choice
        // gets "2". Watch parses it back into Result.
        List<DialogButton> buttons = [.. choices
            .Select((choice, index) => new DialogButton(
                index.ToString(global::System.Globalization.CultureInfo.InvariantCulture),
                choice.Label,
                choice.Kind switch
                {
                    DialogChoiceKind.Primary => DialogButtonKind.Primary,
                    DialogChoiceKind.Danger => DialogButtonKind.Danger,
                    _ => DialogButtonKind.Normal,
                },
                ClosesDialog: false,
                () => Choose(index)))];

        // Null when every button is Normal, and then nothing is suggested.
        string? suggested = buttons.FirstOrDefault(b => b.Kind != DialogButtonKind.Normal)?.Id;

        // A dismissal is checked as choice -1 through the same gate as the buttons.
        return new DialogSpec(
            _request.Title,
            Body: null,
            Buttons: buttons,
            Content: _request.Content,
            FocusButtonId: suggested,
            Width: _request.Width,
            OnEscape: () => Allows(-1),
            FocusContent: _request.FocusContent);
    }

    /// Binds the session to drive, whose outcome settles
    /// <see cref="Result"/>.
    internal void Attach(DialogSession session)
    {
        _session = session;
        // Not awaited; Watch settles Result whenever the session completes.
        _ = Watch(session);
    }

    private async Task Watch(DialogSession session)
    {
        DialogResult outcome = await session.Completion;

        // A null or non-numeric button id, as when the dialog closes without a choice, yields -1.
        _result.TrySetResult(
            int.TryParse(outcome.ButtonId, global::System.Globalization.NumberStyles.Integer,
                    global::System.Globalization.CultureInfo.InvariantCulture, out int index)
                ? index
                : -1);
    }

    /// A choice closes the session only if the plugin's gate allows it;
    /// a refusal keeps it open.
    private void Choose(int index)
    {
        if (Allows(index))
            _session?.Close(index.ToString(global::System.Globalization.CultureInfo.InvariantCulture));
    }

    /// Without a CanClose gate every close is allowed.
    private bool Allows(int index)
    {
        if (_request.CanClose is not { } gate)
            return true;

        // Starts as true, so if the guard does not run the gate to completion, the close is
        // allowed.
        bool allowed = true;
        _guard("dialog CanClose", () => allowed = gate(index));

        return allowed;
    }

    public void SetChoices(IReadOnlyList<DialogChoice> choices)
    {
        ArgumentNullException.ThrowIfNull(choices);

        // Ignored before Attach and after the session has closed.
        if (_session is { IsClosed: false } session)
            session.Update(Spec(choices));
    }

    /// Ignored once the session is gone or closed; a negative result
    /// closes without a choice.
    public void Close(int result)
    {
        if (_session is not { IsClosed: false } session)
            return;

        // A null button id closes without a choice, and Result then becomes -1.
        session.Close(result < 0
            ? null
            : result.ToString(global::System.Globalization.CultureInfo.InvariantCulture));
    }
}

/// What the host decided about an offered package: the installed
/// runtime and whether a restart is required.
public sealed record InstallOutcome(PluginRuntime Runtime, bool RestartRequired);
