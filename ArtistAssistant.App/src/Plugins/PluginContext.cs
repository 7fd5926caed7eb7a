/*
 * Gives one loaded plugin its whole API surface. The constructor derives identity, storage,
 * strings, assets, a logger and the stored setting values from the runtime record, and the class
 * implements every registry and service interface itself, handing out this through the interface
 * properties. Registrations go into lists on the shared runtime and are announced to the host, and
 * each returns a handle that undoes it. Every call into plugin code (handlers, timers, validators,
 * actions, window content) runs behind the host's guard. The IsOpen flag is the shared gate: once
 * Close clears it, registrations, enqueues and setting additions become no-ops, and the tracked
 * info bars, timers, relays and windows are released.
 */
using System.Runtime.InteropServices;
using System.Text.Json;
using ArtistAssistant.App.Controls;
using ArtistAssistant.App.Services;
using ArtistAssistant.App.Services.Feedback;
using ArtistAssistant.Core.Legacy;
using ArtistAssistant.Core.Plugins;
using ArtistAssistant.Sdk;
using Microsoft.Extensions.Logging;
using Microsoft.UI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using WinRT.Interop;

namespace ArtistAssistant.App.Plugins;

/// <summary>One live activation of one plugin: the surface the plugin is handed, and the bookkeeping that lets
/// everything it registered be dropped when it's torn down.</summary>
internal sealed class PluginContext : IPluginContext, IPageRegistry, IWidgetRegistry, ICommandRegistry,
    IPluginSettingsBuilder, IFeedback, INotifier, IFilePickers, ILegacyData, IPluginWindows
{
    /// <summary>The folder under the plugin's data folder that 5.x data is copied into, so the plugin never reads
    /// the live files.</summary>
    private const string LegacyTempFolder = ".legacy-5x";
    /// <summary>
    /// The shared record for this activation. Registrations add to and remove from the page,
    /// widget, command and setting lists kept on it.
    /// </summary>
    private readonly PluginRuntime _runtime;
    /// <summary>
    /// Supplies Guard and GuardAsync, which wrap every call into plugin code, and
    /// OnRegistrationsChanged, which is signalled after each change to the runtime's lists.
    /// </summary>
    private readonly PluginHost _host;
    /// <summary>
    /// Timers started through the dispatcher and not yet disposed. Close stops each one, and a
    /// TimerHandle removes its own timer when it is disposed.
    /// </summary>
    private readonly List<DispatcherQueueTimer> _timers = new();
    /// <summary>
    /// Stored values keyed by setting key, held as raw JSON so each Get&lt;T&gt; deserializes to
    /// the type asked for. The map is loaded once in the constructor and rewritten whole to
    /// settings.json on each SetValue.
    /// </summary>
    private Dictionary<string, JsonElement> _settingValues;
    /// <summary>
    /// These three are created on first use of Layout, Motion and Dispatcher. Close disposes the
    /// layout view and the motion relay only if they were ever created.
    /// </summary>
    private PluginLayout _layoutView;
    private MotionPreference _motion;
    private GuardedDispatcher _dispatcher;

    public PluginContext(PluginRuntime runtime, PluginHost host, PluginServices services)
    {
        _runtime = runtime;
        _host = host;
        Services = services;

        var installed = runtime.Installed;
        // The version actually loaded wins; the manifest's version is used only when LoadedVersion
        // is null.
        Info = new PluginInfo(installed.Id, installed.Name, runtime.LoadedVersion ?? installed.Manifest.Version,
            installed.Manifest.Author, installed.IsSigned, installed.Manifest.Permissions);
        // The per-plugin data folder is the engine's plugin data root joined with the plugin id.
        // settings.json and the legacy temp folder both live under it.
        Storage = new PluginStorage(Path.Combine(services.Paths.PluginDataFolder, installed.Id));
        Strings = services.StringsFor(runtime);
        // Assets resolve relative to the folder that holds the plugin's assembly.
        Assets = new PluginAssets(Path.GetDirectoryName(runtime.Assembly.Location));
        Logger = services.LoggerFactory.CreateLogger("Plugin." + installed.Id);
        // This has to come after Storage and Logger. SettingsFile reads Storage.DataFolder, and an
        // unreadable file is logged through Logger.
        _settingValues = ReadSettingValues();
    }

    /// <summary>The engine services the plugin's calls are routed to.</summary>
    internal PluginServices Services { get; }

    /// <summary>
    /// Starts true and only Close clears it; nothing sets it back. Every gate in this class reads
    /// this flag.
    /// </summary>
    internal bool IsOpen { get; private set; } = true;
    public PluginInfo Info { get; }
    public IPluginStorage Storage { get; }
    public IPluginStrings Strings { get; }
    public IPluginAssets Assets { get; }
    public IPageRegistry Pages => this;
    public IWidgetRegistry Widgets => this;
    public ICommandRegistry Commands => this;
    public IPluginSettingsBuilder Settings => this;
    public IFeedback Feedback => this;
    public INotifier Notifier => this;
    public IFilePickers Files => this;
    /// <summary>
    /// The lambda hands the layout helper a way to fence plugin callbacks under a label of its own
    /// choosing.
    /// </summary>
    public ILayout Layout => _layoutView ??= new PluginLayout(Services.Layout, App.GetService<IThemeService>(),
        App.GetService<ISettingsService>(), (what, action) => _host.Guard(_runtime, what, action));
    public IMotionPreference Motion => _motion ??= new MotionPreference(App.GetService<IMotion>(),
        action => _host.Guard(_runtime, "Motion.Changed", action));
    public ILogger Logger { get; }
    /// <summary>
    /// After Close this still returns the wrapper, but every enqueue it attempts is refused.
    /// </summary>
    public IUiDispatcher Dispatcher => _dispatcher ??= new GuardedDispatcher(this);

    /// <summary>Tears the activation down: info bars, timers, relays, and windows it opened all go with it.</summary>
    internal void Close()
    {
        // The flag is cleared first, so any Registration disposed from here on skips its removal
        // and any new enqueue through the dispatcher is refused.
        IsOpen = false;
        foreach (var infoBar in _infoBars)
        {
            infoBar.Dispose();
        }
        _infoBars.Clear();
        foreach (var timer in _timers)
        {
            timer.Stop();
        }
        _timers.Clear();
        // The null-conditionals matter: the relay and the layout view exist only if the plugin
        // ever read Motion or Layout.
        _motion?.Dispose();
        _layoutView?.Dispose();
        CloseWindows();
    }

    /// <summary>Relays <see cref="IMotion.Changed"/>: registered for the plugin's whole activation, dropped with the
    /// context, and raised through the guard so a plugin's handler fault is fenced like every other callback.</summary>
    private sealed class MotionPreference : IMotionPreference, IDisposable
    {
        private readonly IMotion _motion;
        /// <summary>
        /// Kept as a field so that Dispose unsubscribes the very delegate that was added. A fresh
        /// lambda would not match, and the relay would stay attached to IMotion.
        /// </summary>
        private readonly EventHandler _relay;

        public MotionPreference(IMotion motion, Action<Action> guard)
        {
            _motion = motion;
            // Forwards with this wrapper as the sender rather than the IMotion source. Changed is
            // read at raise time, so handlers the plugin adds later are included.
            _relay = (_, _) => guard(() => Changed?.Invoke(this, EventArgs.Empty));
            motion.Changed += _relay;
        }

        public bool AnimationsEnabled => _motion.Enabled;
        public event EventHandler Changed;

        public void Dispose() => _motion.Changed -= _relay;
    }

    /// <summary>The UI thread as the plugin sees it: every callback is fenced by the guard, and nothing is enqueued
    /// once the activation is torn down.</summary>
    private sealed class GuardedDispatcher : IUiDispatcher
    {
        private readonly PluginContext _context;

        public GuardedDispatcher(PluginContext context) => _context = context;

        private Microsoft.UI.Dispatching.DispatcherQueue Queue => _context.Services.Dispatcher;

        public bool HasThreadAccess => Queue.HasThreadAccess;

        public bool TryEnqueue(Action callback)
            => TryEnqueue(Microsoft.UI.Dispatching.DispatcherQueuePriority.Normal, callback);

        /// <summary>
        /// IsOpen is checked only at enqueue time, so a callback already queued still runs after
        /// Close, inside the guard. Returns false when the context is closed or the queue refuses.
        /// </summary>
        public bool TryEnqueue(Microsoft.UI.Dispatching.DispatcherQueuePriority priority, Action callback)
            => _context.IsOpen && Queue.TryEnqueue(priority, () =>
                _context._host.Guard(_context._runtime, "dispatcher callback", callback));

        public Task RunAsync(Func<Task> callback)
        {
            // A refused enqueue resolves the task rather than leaving the caller waiting forever.
            var done = new TaskCompletionSource();
            // The async lambda is passed as an Action, so it runs fire-and-forget. The returned
            // task is driven by done, which completes once the guarded callback has finished.
            if (!TryEnqueue(async () =>
                {
                    await _context._host.GuardAsync(_context._runtime, "dispatcher callback", callback);
                    done.TrySetResult();
                }))
            {
                done.TrySetResult();
            }
            return done.Task;
        }

        public IDisposable StartTimer(TimeSpan interval, Action tick)
        {
            // The timer is created unconditionally so a handle can always be returned. When the
            // context is already closed, the timer is neither tracked nor started, so it never
            // ticks.
            var timer = Queue.CreateTimer();
            timer.Interval = interval;
            // Repeating: tick fires every interval until the handle is disposed or Close stops the
            // timer.
            timer.IsRepeating = true;
            timer.Tick += (_, _) => _context._host.Guard(_context._runtime, "timer", tick);
            if (_context.IsOpen)
            {
                _context._timers.Add(timer);
                timer.Start();
            }
            return new TimerHandle(_context, timer);
        }
    }

    private sealed class TimerHandle : IDisposable
    {
        private readonly PluginContext _context;
        private readonly DispatcherQueueTimer _timer;

        public TimerHandle(PluginContext context, DispatcherQueueTimer timer)
        {
            _context = context;
            _timer = timer;
        }

        public void Dispose()
        {
            _timer.Stop();
            // Removing is harmless when the timer was never tracked or when Close already cleared
            // the list.
            _context._timers.Remove(_timer);
        }
    }

    /// <summary>Undoes one registration, but only while the activation is still open — teardown drops everything
    /// anyway.</summary>
    private sealed class Registration : IDisposable
    {
        private readonly PluginContext _context;
        private Action _remove;

        public Registration(PluginContext context, Action remove)
        {
            _context = context;
            _remove = remove;
        }

        public void Dispose()
        {
            // The action is dropped either way. Disposing twice removes only once, and disposing
            // after Close never runs it.
            if (_context.IsOpen)
            {
                _remove?.Invoke();
            }
            _remove = null;
        }
    }

    /// <summary>
    /// Returned for registrations refused because the activation is closed or a permission isn't
    /// granted. Callers can still dispose it without a null check.
    /// </summary>
    private sealed class Nothing : IDisposable
    {
        public static readonly Nothing Instance = new();

        public void Dispose()
        {
        }
    }

    /// <summary>Raises <see cref="Navigated"/> for one of the plugin's pages, fenced like any other plugin
    /// callback.</summary>
    internal void RaiseNavigated(PluginPage page)
        => _host.Guard(_runtime, "Pages.Navigated", () => Navigated?.Invoke(this,
            new PageNavigatedEventArgs(page.Registration.Key, page.LastParameter)));

    // ---- Pages ---------------------------------------------------------------------------------------------------

    IDisposable IPageRegistry.Register(PageRegistration page)
    {
        // Validation runs before the IsOpen check, so a null page, a bad key or a duplicate key
        // throws even after teardown.
        ArgumentNullException.ThrowIfNull(page);
        RequireKey(page.Key, nameof(page.Key));
        // Keys must be unique among this plugin's pages; registering 'home' twice throws on the
        // second call.
        if (_runtime.Pages.Any(p => p.Registration.Key == page.Key))
        {
            throw new ArgumentException($"A page with key '{page.Key}' is already registered.");
        }
        // A registration that lands after teardown would outlive the plugin — recorded with nothing left to drop it.
        if (!IsOpen)
        {
            return Nothing.Instance;
        }
        // The record joins the runtime's list and the host is told at once. The returned handle
        // reverses both steps.
        var record = new PluginPage(_runtime, page);
        _runtime.Pages.Add(record);
        _host.OnRegistrationsChanged(_runtime);
        return new Registration(this, () =>
        {
            _runtime.Pages.Remove(record);
            _host.OnRegistrationsChanged(_runtime);
        });
    }

    void IPageRegistry.Navigate(string pageKey, object parameter)
    {
        // An unknown key throws rather than navigating nowhere.
        var page = _runtime.Pages.FirstOrDefault(p => p.Registration.Key == pageKey)
            ?? throw new ArgumentException($"No page with key '{pageKey}'.");
        // The parameter is stored on the page record before navigating. RaiseNavigated later reads
        // it back as LastParameter when it reports the arrival.
        page.LastParameter = parameter;
        Services.Navigate(page.HostKey);
    }

    public event EventHandler<PageNavigatedEventArgs> Navigated;

    void IPageRegistry.SetBadge(string pageKey, int count)
    {
        var page = _runtime.Pages.FirstOrDefault(p => p.Registration.Key == pageKey)
            ?? throw new ArgumentException($"No page with key '{pageKey}'.");
        // Negative counts clamp to zero, so SetBadge(key, -3) stores 0. The host is notified only
        // when the stored badge actually changes, so repeating the same count does nothing.
        var value = Math.Max(0, count);
        if (IsOpen && page.Badge != value)
        {
            page.Badge = value;
            _host.OnRegistrationsChanged(_runtime);
        }
    }

    void IPageRegistry.OpenSettings()
    {
        if (!IsOpen)
        {
            return;
        }
        // Goes to the host's settings page for this plugin id, not to one of the plugin's own
        // pages.
        Services.Navigate(PluginKeys.Settings(_runtime.Id));
    }

    // ---- Widgets --------------------------------------------------------------------------------------------------

    IDisposable IWidgetRegistry.Register(WidgetRegistration widget)
    {
        ArgumentNullException.ThrowIfNull(widget);
        // The order of checks matters. An undeclared homeWidget throws before anything else is
        // checked, while a declared but ungranted one passes the key and duplicate checks and then
        // gets Nothing.
        RequirePermission("homeWidget");
        RequireKey(widget.Key, nameof(widget.Key));
        if (_runtime.Widgets.Any(w => w.Registration.Key == widget.Key))
        {
            throw new ArgumentException($"A widget with key '{widget.Key}' is already registered.");
        }
        // Declaring homeWidget isn't enough: until it's granted, the widget quietly doesn't take.
        if (!IsOpen || !_runtime.Installed.IsGranted("homeWidget"))
        {
            return Nothing.Instance;
        }
        var record = new PluginWidget(_runtime, widget);
        _runtime.Widgets.Add(record);
        _host.OnRegistrationsChanged(_runtime);
        return new Registration(this, () =>
        {
            _runtime.Widgets.Remove(record);
            _host.OnRegistrationsChanged(_runtime);
        });
    }

    // ---- Commands -------------------------------------------------------------------------------------------------

    IDisposable ICommandRegistry.Register(CommandRegistration command)
    {
        ArgumentNullException.ThrowIfNull(command);
        RequireKey(command.Id, nameof(command.Id));
        if (_runtime.Commands.Any(c => c.Registration.Id == command.Id))
        {
            throw new ArgumentException($"A command with id '{command.Id}' is already registered.");
        }
        if (!IsOpen)
        {
            return Nothing.Instance;
        }
        // The host decides whether the proposed gesture is taken; the command is registered either way.
        var gesture = command.Gesture is { } proposed ? _host.AcceptGesture(_runtime, proposed) : null;
        // gesture is null when none was proposed or the host declined it; the record stores
        // whatever the host returned.
        var record = new PluginCommand(_runtime, command, gesture);
        _runtime.Commands.Add(record);
        _host.OnRegistrationsChanged(_runtime);
        return new Registration(this, () =>
        {
            _runtime.Commands.Remove(record);
            _host.OnRegistrationsChanged(_runtime);
        });
    }

    /// <summary>Fired when a setting's stored value changes — via <see cref="IPluginSettingsBuilder.Set{T}"/>, a
    /// stock control the user edited, or a saved secret.</summary>
    public event EventHandler<string> Changed;

    // ---- Settings ------------------------------------------------------------------------------------------------

    IPluginSettingsBuilder IPluginSettingsBuilder.Toggle(string key, string title, string description,
        bool defaultValue) => AddSetting(new PluginSettingItem { Kind = PluginSettingKind.Toggle, Key = key, Title = title,
            Description = description, DefaultValue = defaultValue });

    IPluginSettingsBuilder IPluginSettingsBuilder.Choice(string key, string title, string description,
        IReadOnlyList<(string Value, string Label)> options, string defaultValue)
        => AddSetting(new PluginSettingItem { Kind = PluginSettingKind.Choice, Key = key, Title = title,
            Description = description, DefaultValue = defaultValue, Options = options });

    IPluginSettingsBuilder IPluginSettingsBuilder.Number(string key, string title, string description, double min,
        double max, double defaultValue) => AddSetting(new PluginSettingItem { Kind = PluginSettingKind.Number, Key = key,
            Title = title, Description = description, DefaultValue = defaultValue, Min = min, Max = max });

    IPluginSettingsBuilder IPluginSettingsBuilder.Text(string key, string title, string description,
        string defaultValue) => AddSetting(new PluginSettingItem { Kind = PluginSettingKind.Text, Key = key, Title = title,
            Description = description, DefaultValue = defaultValue });

    IPluginSettingsBuilder IPluginSettingsBuilder.Button(string title, string description, string buttonLabel,
        Func<Task> onClick) => AddSetting(new PluginSettingItem { Kind = PluginSettingKind.Button, Title = title,
            Description = description, ButtonLabel = buttonLabel, OnClick = onClick });

    IPluginSettingsBuilder IPluginSettingsBuilder.Info(string title, string description)
        => AddSetting(new PluginSettingItem { Kind = PluginSettingKind.Info, Title = title, Description = description });

    IPluginSettingsBuilder IPluginSettingsBuilder.Secret(string key, string title, string description)
        => AddSetting(new PluginSettingItem { Kind = PluginSettingKind.Secret, Key = key, Title = title,
            Description = description });

    /// <summary>
    /// The factory is null-checked here because a Custom item has no key for AddSetting to
    /// validate.
    /// </summary>
    IPluginSettingsBuilder IPluginSettingsBuilder.Custom(string title, string description,
        Func<FrameworkElement> createView)
    {
        ArgumentNullException.ThrowIfNull(createView);
        return AddSetting(new PluginSettingItem { Kind = PluginSettingKind.Custom, Title = title,
            Description = description, CreateView = createView });
    }

    /// <summary>
    /// A group has no key, so its title is the only thing validated: a null or blank title throws.
    /// </summary>
    IPluginSettingsBuilder IPluginSettingsBuilder.Group(string title)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(title);
        return AddSetting(new PluginSettingItem { Kind = PluginSettingKind.Group, Title = title });
    }

    public T Get<T>(string key)
    {
        // Lookup order: the stored JSON, then the declared default as is, then the default
        // converted, then default(T). For example, a stored 42 read as bool throws JsonException,
        // is logged, and falls back to the default.
        if (_settingValues.TryGetValue(key, out var element))
        {
            try
            {
                return element.Deserialize<T>();
            }
            catch (Exception ex) when (ex is JsonException or NotSupportedException or InvalidOperationException)
            {
                // A stale or hand-edited value whose shape has since changed falls through to the declared default
                // instead of throwing out of the plugin's own settings code.
                Logger.LogWarning("Stored value of setting {Key} isn't a {Type}; using the default", key, typeof(T).Name);
            }
        }
        // The described item is looked up on each call. A key with neither a stored value nor a
        // described item yields default(T), that is false, 0 or null.
        var item = _runtime.SettingItems.FirstOrDefault(s => s.Key == key);
        // A default that already has the requested type is returned directly, such as a Toggle
        // default of true read as bool.
        if (item?.DefaultValue is T typed)
        {
            return typed;
        }
        if (item?.DefaultValue is { } stored)
        {
            try
            {
                // Covers a default declared as one primitive and read as another: a Number default
                // of 3.0 read as int gives 3. Invariant culture makes a string default such as
                // '1.5' parse the same on every locale.
                return (T)Convert.ChangeType(stored, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is InvalidCastException or FormatException or OverflowException)
            {
                // No conversion between them; fall through to the default.
            }
        }
        return default;
    }

    void IPluginSettingsBuilder.Set<T>(string key, T value)
    {
        RequireKey(key, nameof(key));
        // Only keys already described through the builder can be set. Anything else throws before
        // the map or the file is touched.
        if (_runtime.SettingItems.All(s => s.Key != key))
        {
            throw new ArgumentException($"No setting '{key}' is described.");
        }
        SetValue(key, value);
        // Unlike a direct SetValue call, this path also signals OnRegistrationsChanged to the
        // host.
        _host.OnRegistrationsChanged(_runtime);
    }

    /// <summary>One stock control reads through to a <see cref="Get{T}"/> of the matching type so a wrongly-typed
    /// stored value falls back to the declared default rather than throwing inside the page's view.</summary>
    internal object GetValue(PluginSettingItem item) => item.Kind switch
    {
        PluginSettingKind.Toggle => Get<bool>(item.Key),
        PluginSettingKind.Number => Get<double>(item.Key),
        PluginSettingKind.Choice or PluginSettingKind.Text => Get<string>(item.Key),
        _ => null,
    };

    internal void SetValue(string key, object value)
    {
        // The in-memory map is updated first, so Get sees the new value even when the save below
        // fails.
        _settingValues[key] = JsonSerializer.SerializeToElement(value);
        try
        {
            var file = SettingsFile;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // The whole map is written to a sibling .tmp file and then moved over settings.json. A
            // write cut short leaves the previous file in place rather than a truncated one.
            File.WriteAllText(file + ".tmp", JsonSerializer.Serialize(_settingValues, new JsonSerializerOptions { WriteIndented = true }));
            File.Move(file + ".tmp", file, overwrite: true);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            // A failed save is logged rather than thrown out of the plugin's code; the in-memory value above still
            // applies and the Changed event still fires.
            Logger.LogError(ex, "Couldn't save plugin settings to {File}", SettingsFile);
        }
        // Raised through the guard, so a throwing handler in the plugin doesn't propagate out of
        // the save.
        _host.Guard(_runtime, "Settings.Changed", () => Changed?.Invoke(this, key));
    }

    internal void SetSecretSetting(string key, string value)
    {
        try
        {
            // Secrets go to storage, not to settings.json or _settingValues, so Get never returns
            // them.
            Storage.SetSecret(key, value);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            Logger.LogError(ex, "Couldn't save secret setting {Key}", key);
            // Unlike SetValue, a failed secret save returns before Changed is raised.
            return;
        }
        _host.Guard(_runtime, "Settings.Changed", () => Changed?.Invoke(this, key));
    }

    /// <summary>
    /// Sits at the root of the plugin's data folder, next to the legacy temp folder.
    /// </summary>
    private string SettingsFile => Path.Combine(Storage.DataFolder, "settings.json");

    private Dictionary<string, JsonElement> ReadSettingValues()
    {
        try
        {
            if (File.Exists(SettingsFile))
            {
                // A file holding only the JSON literal null deserializes to null, hence the
                // fallback to an empty map.
                return JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(SettingsFile)) ?? new();
            }
        }
        catch (Exception ex) when (ex is JsonException or IOException or UnauthorizedAccessException)
        {
            // A corrupt settings file shouldn't take the plugin down with it — defaults apply until the user saves.
            Logger.LogWarning(ex, "Plugin settings file unreadable; using defaults");
        }
        return new();
    }

    private PluginContext AddSetting(PluginSettingItem item)
    {
        // Display-only and grouping items carry no value and may all share an empty key.
        if (item.Kind is not (PluginSettingKind.Button or PluginSettingKind.Info or PluginSettingKind.Group
            or PluginSettingKind.Custom))
        {
            // Value-carrying kinds (toggle, choice, number, text, secret) need a valid, unique
            // key. These checks throw even after Close.
            RequireKey(item.Key, "key");
            if (_runtime.SettingItems.Any(s => s.Key == item.Key))
            {
                throw new ArgumentException($"A setting with key '{item.Key}' is already described.");
            }
        }
        // After Close the item is silently dropped, but this is still returned so a chained
        // builder call keeps working.
        if (IsOpen)
        {
            _runtime.SettingItems.Add(item);
            _host.OnRegistrationsChanged(_runtime);
        }
        return this;
    }

    // ---- Feedback -------------------------------------------------------------------------------------------------

    void IFeedback.Toast(Severity severity, string title, string message, FeedbackAction action)
        => Services.Feedback.Toast(severity, title, message, Wrap(action));

    /// <summary>
    /// The handle is kept so Close can dispose the bar even if the plugin never does. The same
    /// handle is also returned to the plugin.
    /// </summary>
    IDisposable IFeedback.ShowPageInfoBar(string pageKey, Severity severity, string title, string message,
        FeedbackAction action)
    {
        // Namespaced by the plugin's id — see PluginKeys.
        var handle = Services.Feedback.ShowPageInfoBar(PluginKeys.Page(_runtime.Id, pageKey), severity, title, message,
            Wrap(action));
        _infoBars.Add(handle);
        return handle;
    }

    async Task<bool> IFeedback.ConfirmAsync(string title, string body, string confirmLabel, bool destructive)
    {
        // Two buttons, with cancel first. destructive switches the confirm button from the primary
        // style to the danger style.
        var result = await Services.Feedback.ShowDialogAsync(new DialogSpec(title, body, new[]
        {
            new DialogButton("cancel", Loc.Get("Dialog_Cancel")),
            new DialogButton("confirm", confirmLabel,
                destructive ? DialogButtonKind.Danger : DialogButtonKind.Primary),
        }));
        // Only the confirm id yields true; cancel, or any other outcome with a different id,
        // yields false.
        return result.ButtonId == "confirm";
    }

    IDisposable IFeedback.ShowPageInfoBar(string pageKey, Severity severity, string title, string message,
        IReadOnlyList<FeedbackAction> actions)
    {
        // Each action is wrapped separately, so a throw from one is fenced without affecting the
        // others.
        var wrapped = actions.Select(a => Wrap(a)).ToList();
        var handle = Services.Feedback.ShowPageInfoBar(PluginKeys.Page(_runtime.Id, pageKey), severity, title, message,
            wrapped);
        _infoBars.Add(handle);
        return handle;
    }

    Task<int> IFeedback.ChooseAsync(string title, string body, IReadOnlyList<DialogChoice> choices)
        => StandardDialogs.ChooseAsync(Services.Feedback, title, body, choices);

    Task<string> IFeedback.PromptAsync(PromptRequest request)
    {
        // The plugin's validator runs behind the guard, so a throwing validator becomes a fault instead of escaping
        // into the dialog.
        if (request.Validate is { } validate)
        {
            // The with expression makes a copy, so the caller's request object keeps its own
            // validator.
            request = request with
            {
                Validate = text =>
                {
                    string message = null;
                    // If the guard stops a throwing validator, message stays null, and that null
                    // is what the dialog receives.
                    _host.Guard(_runtime, "prompt validation", () => message = validate(text));
                    return message;
                },
            };
        }
        // Prompts go through the window service, whereas the chooser and error dialogs use the
        // feedback service.
        return StandardDialogs.PromptAsync(Services.Window, request);
    }

    Task<int> IFeedback.ShowDialogAsync(string title, FrameworkElement content, IReadOnlyList<DialogChoice> choices)
    {
        ArgumentNullException.ThrowIfNull(content);
        // The same chooser as ChooseAsync, with a null body and the plugin's element passed as the
        // dialog content.
        return StandardDialogs.ChooseAsync(Services.Feedback, title, null, choices, content);
    }

    Task IFeedback.ShowErrorAsync(string title, string body, string details)
        => StandardDialogs.ShowErrorAsync(Services.Feedback, title, body, details);

    async Task<IPluginDialog> IFeedback.OpenDialogAsync(PluginDialogRequest request)
    {
        ArgumentNullException.ThrowIfNull(request);
        ArgumentNullException.ThrowIfNull(request.Content);
        // The dialog receives the guard so the callbacks it raises are fenced. It is attached to
        // its session only after the window service has opened it.
        var dialog = new PluginDialog(request, (where, action) => _host.Guard(_runtime, where, action));
        var session = await Services.Window.OpenDialogAsync(dialog.Spec(request.Choices));
        dialog.Attach(session);
        return dialog;
    }

    // ---- Notifier -------------------------------------------------------------------------------------------------

    void INotifier.Notify(Severity severity, string title, string message, FeedbackAction action)
    {
        // Throws unless notifications is declared. Unlike the widget and file paths, no grant is
        // checked here.
        RequirePermission("notifications");
        // Routed to the first page the plugin registered, or its placeholder when it has none.
        var hostKey = _runtime.Pages.FirstOrDefault()?.HostKey ?? _runtime.PlaceholderKey;
        // The route is the host key prefixed with 'page:', sent together with the plugin id and
        // the wrapped action.
        Services.Feedback.Notify(severity, title, message, Wrap(action), _runtime.Id, "page:" + hostKey);
    }

    /// <summary>
    /// The attention state is kept by the host per runtime, not by this context.
    /// </summary>
    void INotifier.SetAttention(bool value) => _host.SetAttention(_runtime, value);

    // ---- Helpers --------------------------------------------------------------------------------------------------

    /// <summary>Runs a plugin's action behind the guard, so a throw becomes a fault rather than escaping into the
    /// host.</summary>
    private FeedbackAction Wrap(FeedbackAction action) => action is null ? null
        : new FeedbackAction(action.Label, () => _host.GuardAsync(_runtime, "feedback action", action.Run));

    async Task<string> IFilePickers.PickOpenFileAsync(IReadOnlyList<string> extensions)
    {
        // Every picker uses the same two-step gate. An undeclared files.userPicked throws, while a
        // declared but ungranted one returns null (or an empty list) without showing any picker.
        RequirePermission("files.userPicked");
        if (!_runtime.Installed.IsGranted("files.userPicked"))
        {
            return null;
        }
        // Parented to the main window through Services.WindowId.
        var picker = new Microsoft.Windows.Storage.Pickers.FileOpenPicker(Services.WindowId);
        foreach (var extension in Normalize(extensions))
        {
            picker.FileTypeFilter.Add(extension);
        }
        // An empty or all-blank extension list falls back to '*', so the picker still opens and
        // shows every file type.
        if (picker.FileTypeFilter.Count == 0)
        {
            picker.FileTypeFilter.Add("*");
        }
        return (await picker.PickSingleFileAsync())?.Path;
    }

    async Task<string> IFilePickers.PickSaveFileAsync(string suggestedName, IReadOnlyList<string> extensions)
    {
        RequirePermission("files.userPicked");
        if (!_runtime.Installed.IsGranted("files.userPicked"))
        {
            return null;
        }
        var picker = new Microsoft.Windows.Storage.Pickers.FileSavePicker(Services.WindowId)
        {
            SuggestedFileName = suggestedName,
        };
        // Every extension goes into one choice whose label is the joined list: ['png', '.jpg']
        // becomes '.png, .jpg'. An empty list adds no choice at all.
        var list = Normalize(extensions).ToList();
        if (list.Count > 0)
        {
            picker.FileTypeChoices.Add(string.Join(", ", list), list);
        }
        return (await picker.PickSaveFileAsync())?.Path;
    }

    /// <summary>The system open-file picker with labelled file-type choices.</summary>
    async Task<string> IFilePickers.PickOpenFileAsync(IReadOnlyList<FileTypeChoice> choices)
    {
        RequirePermission("files.userPicked");
        if (!_runtime.Installed.IsGranted("files.userPicked"))
        {
            return null;
        }
        var picker = new Microsoft.Windows.Storage.Pickers.FileOpenPicker(Services.WindowId);
        // Each labelled choice keeps its normalized extensions, and a choice whose extensions are
        // all blank is skipped.
        foreach (var choice in choices)
        {
            var extensions = Normalize(choice.Extensions).ToList();
            if (extensions.Count > 0)
            {
                picker.FileTypeChoices.Add(choice.Label, extensions);
            }
        }
        // No choice built (all extensions blank): every file type rather than a dialog with nothing registered.
        if (picker.FileTypeChoices.Count == 0)
        {
            picker.FileTypeFilter.Add("*");
        }
        return (await picker.PickSingleFileAsync())?.Path;
    }

    /// <summary>The system open picker for several files, parented to one of the plugin's own open windows when
    /// it's given one.</summary>
    async Task<IReadOnlyList<string>> IFilePickers.PickOpenFilesAsync(IReadOnlyList<FileTypeChoice> choices,
        IPluginWindow owner)
    {
        RequirePermission("files.userPicked");
        if (!_runtime.Installed.IsGranted("files.userPicked"))
        {
            return Array.Empty<string>();
        }
        var window = owner as PluginWindow;
        // The owner is used only when it is one of this context's own windows and still open.
        // Anything else, including null or another plugin's window, parents the picker to the main
        // window.
        var picker = new Microsoft.Windows.Storage.Pickers.FileOpenPicker(
            window is not null && window.IsOpen && _windows.Contains(window) ? window.WindowId : Services.WindowId);
        // A null choice list counts as empty and ends up at the '*' filter.
        foreach (var choice in choices ?? Array.Empty<FileTypeChoice>())
        {
            var extensions = Normalize(choice.Extensions).ToList();
            if (extensions.Count > 0)
            {
                picker.FileTypeChoices.Add(choice.Label, extensions);
            }
        }
        if (picker.FileTypeChoices.Count == 0)
        {
            picker.FileTypeFilter.Add("*");
        }
        var results = await picker.PickMultipleFilesAsync();
        // A cancelled pick yields an empty list rather than null, and entries without a path are
        // filtered out.
        if (results is null)
        {
            return Array.Empty<string>();
        }
        return results.Select(r => r.Path).Where(p => !string.IsNullOrEmpty(p)).ToList();
    }

    /// <summary>The system save picker with labelled file-type choices, opened in the suggested folder when it
    /// exists.</summary>
    async Task<string> IFilePickers.PickSaveFileAsync(string suggestedName, IReadOnlyList<FileTypeChoice> choices,
        string suggestedFolder)
    {
        RequirePermission("files.userPicked");
        if (!_runtime.Installed.IsGranted("files.userPicked"))
        {
            return null;
        }
        var picker = new Microsoft.Windows.Storage.Pickers.FileSavePicker(Services.WindowId)
        {
            SuggestedFileName = suggestedName,
        };
        // Only an existing, non-empty folder is suggested; otherwise the picker keeps its own
        // starting location.
        if (suggestedFolder is { Length: > 0 } dir && Directory.Exists(dir))
        {
            picker.SuggestedFolder = dir;
        }
        foreach (var choice in choices)
        {
            // '*' is removed from save choices, and a choice left with nothing is skipped. Unlike
            // the open pickers, no fallback filter is added when every choice ends up empty.
            var extensions = Normalize(choice.Extensions).Where(e => e != "*").ToList();
            if (extensions.Count > 0)
            {
                picker.FileTypeChoices.Add(choice.Label, extensions);
            }
        }
        return (await picker.PickSaveFileAsync())?.Path;
    }

    async Task<string> IFilePickers.PickFolderAsync()
    {
        RequirePermission("files.userPicked");
        if (!_runtime.Installed.IsGranted("files.userPicked"))
        {
            return null;
        }
        var picker = new Microsoft.Windows.Storage.Pickers.FolderPicker(Services.WindowId);
        // Returns the chosen folder's path, or null when the user cancels.
        return (await picker.PickSingleFolderAsync())?.Path;
    }

    /// <summary>
    /// Drops blank entries and adds a leading dot unless one is already there or the entry is '*'.
    /// For example, ['png', '.jpg', '*', ' '] becomes ['.png', '.jpg', '*'].
    /// </summary>
    private static IEnumerable<string> Normalize(IEnumerable<string> extensions)
        => extensions.Where(e => !string.IsNullOrWhiteSpace(e)).Select(e => e.StartsWith('.') || e == "*" ? e : "." + e);

    /// <summary>
    /// Checks only the manifest declaration. Each caller that needs a user grant checks IsGranted
    /// separately.
    /// </summary>
    private void RequirePermission(string permission)
    {
        if (!_runtime.Installed.HasPermission(permission))
        {
            throw new UnauthorizedAccessException(
                $"{_runtime.Id} needs the \"{permission}\" permission in its manifest to use this API.");
        }
    }

    private static void RequireKey(string key, string name)
    {
        // A null or blank key, or any key containing '/', throws. 'main/sub' is rejected, while
        // 'main-sub' passes.
        if (string.IsNullOrWhiteSpace(key) || key.Contains('/'))
        {
            throw new ArgumentException($"{name} must be a non-empty string without '/'.");
        }
    }

    // ---- 5.x migration -------------------------------------------------------------------------------------------

    public ILegacyData LegacyData => this;

    string ILegacyData.Folder
    {
        get
        {
            RequirePermission("legacyData");
            return null;
        }
    }

    /// <summary>
    /// True when the source resolves. Throws if legacyData is undeclared, and is false while it's
    /// ungranted or when FiveXFolder.For yields null.
    /// </summary>
    bool ILegacyData.Exists => FiveXSource is not null;

    /// <summary>
    /// Each read re-checks both declaration and grant, so a grant that changes during the
    /// activation takes effect on the next call.
    /// </summary>
    private string FiveXSource
    {
        get
        {
            RequirePermission("legacyData");
            // A manifest that declares legacyData but hasn't been granted it yet gets nothing.
            if (!_runtime.Installed.IsGranted("legacyData"))
            {
                return null;
            }
            return FiveXFolder.For(Services.Paths.Root);
        }
    }

    bool ILegacyData.Contains(string relativePath)
    {
        var source = FiveXSource;
        // An ungranted source and a path that Resolve maps to null both read as not present.
        var path = source is null ? null : FiveXFolder.Resolve(source, relativePath);
        return path is not null && (File.Exists(path) || Directory.Exists(path));
    }

    Stream ILegacyData.OpenRead(string relativePath)
    {
        var source = FiveXSource;
        // While ungranted, the plugin gets null instead of a stream.
        if (source is null)
        {
            return null;
        }
        // A copy the plugin owns, not the live file (see LegacyCopy).
        return LegacyCopy.OpenCopy(source, relativePath, Path.Combine(Storage.DataFolder, LegacyTempFolder));
    }

    string ILegacyData.CopyToDataFolder(string relativePath, string destination)
    {
        var source = FiveXSource;
        // A null resolve on the source side returns null; the same null on the destination side
        // throws ArgumentException instead.
        var path = source is null ? null : FiveXFolder.Resolve(source, relativePath);
        if (path is null)
        {
            return null;
        }
        // The destination defaults to the same relative path, so CopyToDataFolder('a/b.db', null)
        // copies to a/b.db under the data folder.
        var target = FiveXFolder.Resolve(Storage.DataFolder, destination ?? relativePath)
            ?? throw new ArgumentException("The destination must be a relative path inside the plugin's data folder.",
                nameof(destination));
        // A failed copy returns null and logs nothing here.
        if (!FiveXFolder.Copy(path, target))
        {
            return null;
        }
        Logger.LogInformation("Copied 5.x data {Source} into the plugin's data folder", relativePath);
        return target;
    }

    /// <summary>The plugin's importer, if it registered one.</summary>
    internal ILegacyImporter Importer { get; private set; }

    IDisposable ILegacyData.SetImporter(ILegacyImporter importer)
    {
        ArgumentNullException.ThrowIfNull(importer);
        RequirePermission("legacyData");
        // A later call replaces the earlier importer, and the earlier handle is left as it is.
        Importer = importer;
        return new Registration(this, () =>
        {
            // Clears the importer only if it is still this one. After SetImporter(a) then
            // SetImporter(b), disposing a's handle leaves b in place.
            if (ReferenceEquals(Importer, importer))
            {
                Importer = null;
            }
        });
    }

    async Task<string> ILegacyData.ImportAsync(IProgress<double> progress, CancellationToken cancellationToken)
    {
        var result = await RunLegacyImportAsync(progress, cancellationToken);
        if (result.Error is { } error)
        {
            // Rethrows the captured exception with its original stack trace rather than wrapping
            // it.
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
        }
        // A result without an error, including Nothing and Cancelled, returns its summary as is.
        return result.Summary;
    }

    DateTimeOffset? ILegacyData.LastImport => _runtime.Installed.State.LegacyImportedAt;

    /// <summary>Copies the importer's declared paths into the plugin's data folder — never reading the 5.x data in
    /// place — and runs the importer against the copy, reporting the outcome rather than throwing;
    /// <see cref="ILegacyData.ImportAsync"/> is the same run that throws instead.</summary>
    internal async Task<LegacyImportResult> RunLegacyImportAsync(IProgress<double> progress,
        CancellationToken cancellationToken)
    {
        var importer = Importer;
        // FiveXSource is read only once an importer exists, so a context without one returns
        // Nothing without reaching the permission check.
        var source = importer is null ? null : FiveXSource;
        if (importer is null || source is null)
        {
            return LegacyImportResult.Nothing;
        }
        // Under the plugin's temp folder and deleted afterwards, so the next import starts clean.
        var copy = Path.Combine(Storage.DataFolder, LegacyTempFolder, "import");
        try
        {
            // A null path list counts as empty; it copies nothing and returns Nothing below.
            var paths = importer.LegacyPaths ?? Array.Empty<string>();
            // Off the UI thread: the declared paths can be large.
            var copied = await Task.Run(() => LegacyCopy.CopyPaths(source, paths, copy), cancellationToken);
            // Nothing was copied: there's nothing to import, which isn't a failure.
            if (copied == 0)
            {
                return LegacyImportResult.Nothing;
            }
            Logger.LogInformation("Importing 5.x data from a copy of {Paths}", string.Join(", ", paths));
            // The importer always receives a progress sink, an inert one when the caller passed
            // null.
            var summary = await importer.ImportAsync(copy, progress ?? new Progress<double>(), cancellationToken);
            // Recorded only after a successful run, so LastImport is unchanged after a failure, a
            // cancellation or an empty copy.
            _host.RecordLegacyImport(_runtime);
            return new LegacyImportResult(summary, null);
        }
        catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
        {
            // Counts as cancelled only when the caller's token asked for it. Any other
            // OperationCanceledException falls into the error branch below.
            return LegacyImportResult.Cancelled;
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Importing 5.x data failed");
            return new LegacyImportResult(null, ex);
        }
        finally
        {
            try
            {
                // Runs on every outcome, including the early Nothing return inside the try block.
                LegacyCopy.Delete(copy);
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                Logger.LogWarning(ex, "Couldn't delete the 5.x import copy");
            }
        }
    }

    /// <summary>Windows the plugin has opened and not closed; <see cref="Close"/> takes them all down with it.</summary>
    private readonly List<PluginWindow> _windows = new();

    /// <summary>Info bars the plugin has shown; <see cref="Close"/> disposes them all.</summary>
    private readonly List<IDisposable> _infoBars = new();

    public IPluginWindows Windows => this;

    IPluginWindow IPluginWindows.Open(PluginWindowOptions options)
    {
        ArgumentNullException.ThrowIfNull(options);
        // Unlike registrations, opening a window after Close throws rather than returning a no-op.
        if (!IsOpen)
        {
            throw new InvalidOperationException("The plugin isn't active.");
        }
        var window = new PluginWindow(this, options);
        _windows.Add(window);
        // The window removes itself when it closes, whether the user closed it or CloseWindows
        // did.
        window.Closed += (_, _) => _windows.Remove(window);
        return window;
    }

    private void CloseWindows()
    {
        // Iterates a copy, because each Close can raise Closed, whose handler removes that window
        // from _windows.
        foreach (var window in _windows.ToList())
        {
            window.Close();
        }
        _windows.Clear();
    }

    /// <summary>
    /// A live view of the list rather than a snapshot; it changes as windows open and close.
    /// </summary>
    internal IReadOnlyList<IPluginWindow> OpenWindows => _windows;

    /// <summary>A free-floating window a plugin opened; it is closed along with the context.</summary>
    private sealed class PluginWindow : IPluginWindow
    {
        private readonly PluginContext _context;
        private readonly Window _window;
        private bool _open = true;

        public PluginWindow(PluginContext context, PluginWindowOptions options)
        {
            _context = context;
            _window = new Window { Title = options.Title };
            var content = new Microsoft.UI.Xaml.Controls.Grid
            {
                Background = (Microsoft.UI.Xaml.Media.Brush)Microsoft.UI.Xaml.Application.Current.Resources["AAWindowBackgroundBrush"],
                RequestedTheme = Microsoft.UI.Xaml.ElementTheme.Dark,
            };
            content.Resources.MergedDictionaries.Add(
                new Microsoft.UI.Xaml.ResourceDictionary { Source = new Uri("ms-appx:///Themes/ToolkitOverrides.xaml") });
            FrameworkElement inner = null;
            // The plugin builds the content behind the guard. If it throws, inner stays null and
            // the window opens with just the empty grid.
            context._host.Guard(context._runtime, "window content", () => inner = options.CreateContent());
            if (inner is not null)
            {
                content.Children.Add(inner);
            }
            _window.Content = content;
            _window.AppWindow.SetIcon(Path.Combine(AppContext.BaseDirectory, "Assets", "AppIcon.ico"));
            _window.AppWindow.TitleBar.PreferredTheme = Microsoft.UI.Windowing.TitleBarTheme.Dark;
            // Sized from the main window's scale with a 320×240 DIP minimum. A requested width of
            // 200 at scale 1.25 is raised to 320 DIPs and becomes 400 pixels.
            var scale = ((App)Microsoft.UI.Xaml.Application.Current).MainWindow?.Content?.XamlRoot?.RasterizationScale ?? 1;
            _window.AppWindow.Resize(new global::Windows.Graphics.SizeInt32(
                (int)(Math.Max(320, options.Width) * scale), (int)(Math.Max(240, options.Height) * scale)));
            if (_window.AppWindow.Presenter is Microsoft.UI.Windowing.OverlappedPresenter presenter)
            {
                presenter.IsAlwaysOnTop = options.AlwaysOnTop;
            }
            _window.AppWindow.Changed += (_, e) =>
            {
                // Only moves and resizes count; every other kind of AppWindow change is ignored.
                if (!e.DidPositionChange && !e.DidSizeChange)
                {
                    return;
                }
                // The raise is deferred to the queue and re-checks _open there, since the window
                // may close before the queued raise runs.
                _window.DispatcherQueue.TryEnqueue(() =>
                {
                    if (_open)
                    {
                        context._host.Guard(context._runtime, "window BoundsChanged", () =>
                            BoundsChanged?.Invoke(this, EventArgs.Empty));
                    }
                });
            };
            _window.Closed += (_, _) =>
            {
                // Flipped before Closed is raised, so handlers, including the context's removal
                // from _windows, already see IsOpen as false.
                _open = false;
                context._host.Guard(context._runtime, "window Closed", () => Closed?.Invoke(this, EventArgs.Empty));
            };
            // Shown at once: the constructor hands back a window that is already active.
            _window.Activate();
        }

        public bool IsOpen => _open;

        /// <summary>
        /// Used by PickOpenFilesAsync to parent a picker to this window.
        /// </summary>
        internal WindowId WindowId => _window.AppWindow.Id;

        public string Title { get => _window.Title; set => _window.Title = value; }

        public bool AlwaysOnTop
        {
            get => _window.AppWindow.Presenter is Microsoft.UI.Windowing.OverlappedPresenter p && p.IsAlwaysOnTop;
            set
            {
                if (_window.AppWindow.Presenter is Microsoft.UI.Windowing.OverlappedPresenter p)
                {
                    p.IsAlwaysOnTop = value;
                }
            }
        }

        private double _opacity = 1.0;

        /// <summary>Whole-window alpha, clamped to 0.2–1: sets <c>WS_EX_LAYERED</c> on the native handle and applies
        /// a layered alpha attribute.</summary>
        public double Opacity
        {
            get => _opacity;
            set
            {
                // NaN means fully opaque, and everything else clamps to 0.2–1: 0.1 becomes 0.2 and
                // maps to alpha 51, while 0.5 maps to 128. The value is stored even on a closed
                // window, but nothing is applied then.
                _opacity = Math.Clamp(double.IsNaN(value) ? 1 : value, 0.2, 1.0);
                if (!_open)
                {
                    return;
                }
                var handle = WindowNative.GetWindowHandle(_window);
                var style = (long)GetWindowLongPtr(handle, GwlExStyle);
                // The layered bit is added once, keeping every other extended-style bit; later
                // sets only update the alpha.
                if ((style & WsExLayered) == 0)
                {
                    SetWindowLongPtr(handle, GwlExStyle, (nint)(style | WsExLayered));
                }
                SetLayeredWindowAttributes(handle, 0, (byte)Math.Round(_opacity * 255), LwaAlpha);
            }
        }

        [DllImport("user32.dll", EntryPoint = "GetWindowLongPtrW")]
        private static extern nint GetWindowLongPtr(nint hwnd, int index);
        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtrW")]
        private static extern nint SetWindowLongPtr(nint hwnd, int index, nint value);
        [DllImport("user32.dll", EntryPoint = "SetLayeredWindowAttributes")]
        private static extern bool SetLayeredWindowAttributes(nint hwnd, uint key, byte alpha, uint flags);

        /// <summary>
        /// The extended-style index, the layered style bit and the alpha-only flag passed to the
        /// user32 calls above.
        /// </summary>
        private const int GwlExStyle = -20;
        private const long WsExLayered = 0x00080000;
        private const uint LwaAlpha = 0x2;

        /// <summary>The window's own rasterization scale, else the main window's, else 1.</summary>
        private double Scale => _window.Content?.XamlRoot?.RasterizationScale
            ?? ((App)Microsoft.UI.Xaml.Application.Current).MainWindow?.Content?.XamlRoot?.RasterizationScale
            ?? 1.0;

        public PluginWindowBounds Bounds
        {
            get
            {
                // AppWindow reports physical pixels, and dividing by the scale gives DIPs; an X of
                // 960 at scale 1.5 reads as 640.
                var position = _window.AppWindow.Position;
                var size = _window.AppWindow.Size;
                var scale = Scale;
                return new PluginWindowBounds(position.X / scale, position.Y / scale, size.Width / scale, size.Height / scale);
            }
            set
            {
                // A window that's already gone has nothing to restore and can't be resized.
                if (!_open || double.IsNaN(value.X) || double.IsNaN(value.Y))
                {
                    return;
                }
                // Converts DIPs to pixels and applies the same 320×240 DIP minimum as the
                // constructor.
                var scale = Scale;
                var rect = new global::Windows.Graphics.RectInt32(
                    (int)(value.X * scale), (int)(value.Y * scale),
                    (int)(Math.Max(320, value.Width) * scale), (int)(Math.Max(240, value.Height) * scale));
                // Keep it on a live screen: a monitor that's unplugged since the value was saved would otherwise open
                // the window completely off-screen with no way for the user to reach it.
                var area = Microsoft.UI.Windowing.DisplayArea.GetFromRect(rect, Microsoft.UI.Windowing.DisplayAreaFallback.Nearest).WorkArea;
                // Shrinks the window to fit the nearest work area, then clamps its origin inside
                // it. With an area 1920 pixels wide starting at 0, a 480-pixel window at X 2500
                // moves to X 1440.
                rect.Width = Math.Min(rect.Width, area.Width);
                rect.Height = Math.Min(rect.Height, area.Height);
                rect.X = Math.Clamp(rect.X, area.X, area.X + area.Width - rect.Width);
                rect.Y = Math.Clamp(rect.Y, area.Y, area.Y + area.Height - rect.Height);
                // A single call, so position and size change together.
                _window.AppWindow.MoveAndResize(rect);
            }
        }

        public event EventHandler BoundsChanged;

        public void Activate()
        {
            // Activate and Close do nothing once the window has closed, so calls made through a
            // stale handle have no effect.
            if (_open)
            {
                _window.Activate();
            }
        }

        public void Close()
        {
            if (_open)
            {
                _window.Close();
            }
        }

        public event EventHandler Closed;
    }
}
