/*
 * Routes the app's user feedback. Toasts go out through ToastRequested. Notifications are always
 * recorded in the store, and then, depending on settings and whether the window is visible, they
 * raise a popup, a sound or a Windows notification. Page info bars and window banners are kept in
 * observable collections. Update-ready and restart-required banners are not added directly: fields
 * hold their state, RenderRestartBanners rebuilds both models from it, and Place merges them into
 * Banners by kind, hiding any banner whose text signature the user put off. The constructor
 * subscribes to settings changes, save failures and Windows notification clicks, while Start shows
 * the safe-mode banner when safe mode is already on at launch, since OnSettingsChanged only reacts
 * to transitions.
 */
using System.Collections.ObjectModel;
using ArtistAssistant.Core.Notifications;
using ArtistAssistant.Core.Settings;
using ArtistAssistant.Sdk;
using Microsoft.Extensions.Logging;
using Microsoft.UI.Dispatching;
using Windows.ApplicationModel.DataTransfer;

using SdkSeverity = ArtistAssistant.Sdk.Severity;

namespace ArtistAssistant.App.Services.Feedback;

/// <summary>
/// <see cref="IFeedbackService"/>. Persists to <see cref="NotificationStore"/> always: DND changes hear-and-see, not remembering.
/// </summary>
public sealed class FeedbackService : IFeedbackService
{
    private readonly ISettingsService _settings;
    private readonly NotificationStore _store;
    private readonly IWindowsNotifications _windowsNotifications;
    private readonly ISoundPlayer _sound;
    /// <summary>
    /// Lazy, so the window is resolved only on the first .Value access and not during construction.
    /// </summary>
    private readonly Lazy<IAppWindow> _window;
    private readonly ILogger<FeedbackService> _logger;

    /// <summary>
    /// Disposer for the safe-mode banner, kept so that turning safe mode off can remove exactly
    /// that banner.
    /// </summary>
    private IDisposable? _safeModeBanner;
    /// <summary>
    /// Latched by the first save failure and never reset, so at most one save-error dialog is
    /// queued for the life of the service.
    /// </summary>
    private bool _saveErrorShown;
    /// <summary>
    /// Current update-ready state; null means no update banner. Each ShowBanner(UpdateReady) call
    /// replaces it, and an older call's disposer then does nothing.
    /// </summary>
    private UpdateReady? _updateReady;
    /// <summary>
    /// Outstanding restart requests: each non-SafeMode, non-UpdateReady ShowBanner call adds one
    /// and its disposer subtracts one; the restart banner stays while this is above zero.
    /// </summary>
    private int _restartRequests;
    /// <summary>
    /// Most recent restart action passed to ShowBanner; it is kept after its request is disposed
    /// and reused by later renders.
    /// </summary>
    private Action? _restartAction;

    public ObservableCollection<BannerModel> Banners { get; } = new();
    public ObservableCollection<PageInfoBarModel> PageInfoBars { get; } = new();
    public NotificationStore Notifications => _store;

    public FeedbackService(ISettingsService settings, NotificationStore store, IWindowsNotifications windowsNotifications, ISoundPlayer sound, Lazy<IAppWindow> window, ILogger<FeedbackService> logger)
    {
        _settings = settings;
        _store = store;
        _windowsNotifications = windowsNotifications;
        _sound = sound;
        _window = window;
        _logger = logger;
        _settings.Changed += OnSettingsChanged;
        _settings.SaveFailed += OnSaveFailed;
        _windowsNotifications.Invoked += OnWindowsNotificationInvoked;
    }

    public event EventHandler<ToastModel>? ToastRequested;

    /// <summary>Set after plugin init; without it, source-tagged notifications always record.</summary>
    public Func<string, bool>? PluginNotificationsAllowed { get; set; }
    /// <summary>
    /// Compared by sequence in SetPluginsAwaitingRestart so an unchanged list skips a re-render.
    /// </summary>
    private IReadOnlyList<string> _pluginsAwaitingRestart = Array.Empty<string>();
    /// <summary>
    /// Signatures of banners the user answered with Later. Place hides a banner whose signature is
    /// in here, so a banner whose title or message changes shows again.
    /// </summary>
    private readonly HashSet<string> _putOff = new();

    /// <summary>Actions don't round-trip through the store; this holds them in memory.</summary>
    private readonly Dictionary<Guid, FeedbackAction?> _runtimeActions = new();

    private sealed record UpdateReady(string Version, Action Restart);

    public void Start()
    {
        if (_settings.Current.Plugins.SafeMode)
        {
            _safeModeBanner = ShowBanner(BannerKind.SafeMode);
        }
    }

    public void Toast(SdkSeverity severity, string title, string? message = null, FeedbackAction? action = null)
    {
        ToastRequested?.Invoke(this, new ToastModel { Severity = severity, Title = title, Message = message, Action = action });
    }

    public void Notify(SdkSeverity severity, string title, string? message = null, FeedbackAction? action = null, string? sourcePluginId = null, string? actionRoute = null)
    {
        // Drops only when the callback exists and returns false; with no callback, every plugin's
        // notification is kept.
        if (sourcePluginId is not null && PluginNotificationsAllowed?.Invoke(sourcePluginId) == false)
        {
            _logger.LogInformation("Notification from {Plugin} dropped: notifications are off for it", sourcePluginId);
            return;
        }

        var record = new NotificationRecord
        {
            Severity = SeverityMap.ToRecord(severity),
            Title = title,
            Message = message,
            SourcePluginId = sourcePluginId,
            ActionLabel = action?.Label,
            ActionRoute = actionRoute,
        };
        // Keyed by the record's Id so a later click, whether on a popup or a Windows notification,
        // finds the delegate again.
        if (action is not null)
            _runtimeActions[record.Id] = action;
        // Stored before the Do not disturb check, so DND silences a notification but still records
        // it.
        _store.Add(record);

        var notifications = _settings.Current.Notifications;
        if (notifications.DoNotDisturb)
        {
            _logger.LogInformation("Notification '{Title}' kept silent (Do not disturb)", title);
            return;
        }

        // Visible window: optional in-app popup and optional sound. Hidden window: a Windows
        // notification if enabled, passing the sound flag. With the window visible and popups off
        // but sound on, only the sound plays.
        if (_window.Value.IsVisibleToUser)
        {
            if (notifications.InAppPopups)
            {
                // A popup with an action goes through RunNotification so clicking it also marks
                // the record read; a popup without one gets a "view all" button that opens the
                // notification center.
                var popupAction = action is not null
                    ? new FeedbackAction(action.Label, () => RunNotification(record.Id))
                    : new FeedbackAction(Loc.Get("Toast_ViewAll"), () =>
                    {
                        _window.Value.OpenNotificationCenter();
                        return Task.CompletedTask;
                    });
                ToastRequested?.Invoke(this, new ToastModel { Severity = severity, Title = title, Message = message, Action = popupAction });
            }
            if (notifications.Sound)
                _sound.PlayNotification();
        }
        else if (notifications.WindowsNotifications)
        {
            _windowsNotifications.Show(record, notifications.Sound);
        }
    }

    public async Task RunNotification(Guid id)
    {
        // Marked read before running anything, so the record is read even if the action throws.
        _store.MarkRead(id);
        // An in-memory action wins over the record's route. Records without one, such as entries
        // loaded from the store, fall back to ActionRoute.
        if (_runtimeActions.TryGetValue(id, out var action))
        {
            await action!.Run();
            return;
        }

        var route = _store.Items.FirstOrDefault(n => n.Id == id)?.ActionRoute;
        RunRoute(route);
    }

    /// <summary>Whether a notification has something the user can do about it.</summary>
    public bool HasAction(NotificationRecord record) => _runtimeActions.ContainsKey(record.Id) || record.ActionRoute is not null;

    /// <summary>
    /// "center" opens the notification center, and "page:Settings" navigates to "Settings". Null
    /// and any other string do nothing.
    /// </summary>
    private void RunRoute(string? route)
    {
        if (route is null)
            return;

        if (route == "center")
        {
            _window.Value.OpenNotificationCenter();
            return;
        }

        const string pagePrefix = "page:";
        if (route.StartsWith(pagePrefix, StringComparison.Ordinal))
            _window.Value.NavigateTo(route[pagePrefix.Length..]);
    }

    private void OnWindowsNotificationInvoked(object? sender, WindowsNotificationInvokedEventArgs e)
    {
        // Dismissing does nothing: the window is not shown and the record stays unread.
        if (e.Action == "dismiss")
            return;

        _window.Value.ShowAndActivate();
        // Runs the record's action without awaiting it only when the record still exists and
        // HasAction is true; otherwise the record is marked read and the center is opened.
        if (e.NotificationId is { } id && _store.Items.Any(n => n.Id == id) && HasAction(_store.Items.First(n => n.Id == id)))
            _ = RunNotification(id);
        else
        {
            if (e.NotificationId is { } readId)
                _store.MarkRead(readId);
            _window.Value.OpenNotificationCenter();
        }
    }

    public IDisposable ShowPageInfoBar(string pageKey, SdkSeverity severity, string title, string? message = null, FeedbackAction? action = null)
    {
        var model = new PageInfoBarModel { PageKey = pageKey, Severity = severity, Title = title, Message = message, Action = action };
        PageInfoBars.Add(model);
        // The disposer removes this exact model instance, and Disposer makes a second Dispose a
        // no-op.
        return new Disposer(() => PageInfoBars.Remove(model));
    }

    /// <summary>
    /// The first action becomes the primary button and the rest become MoreActions; an empty list
    /// gives a null Action and empty MoreActions.
    /// </summary>
    public IDisposable ShowPageInfoBar(string pageKey, SdkSeverity severity, string title, string? message, IReadOnlyList<FeedbackAction> actions)
    {
        var model = new PageInfoBarModel
        {
            PageKey = pageKey,
            Severity = severity,
            Title = title,
            Message = message,
            Action = actions.FirstOrDefault(),
            MoreActions = actions.Skip(1).ToList(),
        };
        PageInfoBars.Add(model);
        return new Disposer(() => PageInfoBars.Remove(model));
    }

    public void ClosePageInfoBar(PageInfoBarModel model) => PageInfoBars.Remove(model);

    public IDisposable ShowBanner(BannerKind kind, string? version = null, Action? restart = null)
    {
        // Callers that pass no restart get a plain app restart.
        restart ??= () => _window.Value.RestartApp();
        switch (kind)
        {
            case BannerKind.SafeMode:
            {
                // Safe mode bypasses Place: any existing safe-mode banner is replaced and the new
                // one always goes to index 0.
                var existing = Banners.FirstOrDefault(b => b.Kind == kind);
                if (existing is not null) Banners.Remove(existing);

                var model = new BannerModel
                {
                    Kind = kind,
                    Severity = SdkSeverity.Warning,
                    Title = Loc.Get("Banner_SafeMode_Title"),
                    Message = Loc.Get("Banner_SafeMode_Message"),
                    Buttons = [(Loc.Get("Banner_SafeMode_TurnOff"), false, () => _settings.Update(s => s.Plugins.SafeMode = false))],
                };
                Banners.Insert(0, model);
                return new Disposer(() => Banners.Remove(model));
            }

            case BannerKind.UpdateReady:
            {
                var ready = new UpdateReady(version ?? "", restart);
                _updateReady = ready;
                // A fresh update clears earlier "Later" choices, so putting off a previous update
                // does not hide this one.
                _putOff.RemoveWhere(s => s.StartsWith("UpdateReady", StringComparison.Ordinal));
                RenderRestartBanners();
                return new Disposer(() =>
                {
                    // Only clears the state if it is still this call's state, so disposing an
                    // older handle cannot remove a newer update banner.
                    if (!ReferenceEquals(_updateReady, ready)) return;
                    _updateReady = null;
                    RenderRestartBanners();
                });
            }

            default:
                // Every other kind counts as a restart request; the disposer decrements once,
                // because Disposer runs its action at most once.
                _restartRequests++;
                _restartAction = restart;
                _putOff.RemoveWhere(s => s.StartsWith("RestartRequired", StringComparison.Ordinal));
                RenderRestartBanners();
                return new Disposer(() => { _restartRequests--; RenderRestartBanners(); });
        }
    }

    public void SetPluginsAwaitingRestart(IReadOnlyList<string> names)
    {
        if (names.SequenceEqual(_pluginsAwaitingRestart))
            return;
        // Copied so later changes to the caller's list do not alter the stored state.
        _pluginsAwaitingRestart = names.ToArray();
        RenderRestartBanners();
    }

    private void RenderRestartBanners()
    {
        // For example, no plugins gives null, one gives its name, and three gives the
        // "Store_NPlugins" text formatted with 3.
        string? named = _pluginsAwaitingRestart.Count switch
        {
            0 => null,
            1 => _pluginsAwaitingRestart[0],
            var n => Loc.Format("Store_NPlugins", n),
        };

        BannerModel? updateReady = null;
        if (_updateReady is { } ready)
        {
            updateReady = new BannerModel
            {
                Kind = BannerKind.UpdateReady,
                Severity = SdkSeverity.Info,
                Title = Loc.Format("Banner_UpdateReady_Title", ready.Version),
                Message = named is null ? Loc.Get("Banner_UpdateReady_Message") : Loc.Format("Banner_UpdateReadyPlugins_Message", named),
                Buttons =
                [
                    (Loc.Get("Banner_RestartNow"), true, ready.Restart),
                    (Loc.Get("Banner_Later"), false, () => PutOff(BannerKind.UpdateReady)),
                ],
            };
        }

        BannerModel? restart = null;
        // The restart banner shows for explicit requests, or for waiting plugins when no update
        // banner is pending. When an update is pending, the plugin names go into the update
        // message instead of a separate banner.
        if (_restartRequests > 0 || (named is not null && _updateReady is null))
        {
            restart = new BannerModel
            {
                Kind = BannerKind.RestartRequired,
                Severity = SdkSeverity.Warning,
                Title = Loc.Get("Banner_RestartRequired_Title"),
                Message = _restartRequests > 0 || named is null
                    ? Loc.Get("Banner_RestartRequired_Message")
                    : Loc.Format("Banner_RestartPlugins_Message", named),
                // Without a host-provided action (last plugin deactivated), restart the app directly.
                Buttons =
                [
                    (Loc.Get("Banner_RestartNow"), true, _restartAction ?? (() => _window.Value.RestartApp())),
                    (Loc.Get("Banner_Later"), false, () => PutOff(BannerKind.RestartRequired)),
                ],
            };
        }

        // Both kinds are placed on every render; a null model removes that kind's banner.
        Place(BannerKind.UpdateReady, updateReady);
        Place(BannerKind.RestartRequired, restart);
    }

    /// <summary>
    /// Buttons are not part of the signature, so banners that differ only in their actions count as
    /// the same.
    /// </summary>
    private static string Signature(BannerModel model) => $"{model.Kind}|{model.Title}|{model.Message}";

    private void PutOff(BannerKind kind)
    {
        // Records the currently shown banner of this kind; the re-render then hides it through
        // Place.
        var visible = Banners.FirstOrDefault(b => b.Kind == kind);
        if (visible is not null)
            _putOff.Add(Signature(visible));
        RenderRestartBanners();
    }

    /// <summary>Places or refreshes a banner at its kind rank, replacing a different shape in the same slot.</summary>
    private void Place(BannerKind kind, BannerModel? model)
    {
        var existing = Banners.FirstOrDefault(b => b.Kind == kind);
        // A null or put-off model removes whatever banner of this kind is showing.
        if (model is null || _putOff.Contains(Signature(model)))
        {
            if (existing is not null)
                Banners.Remove(existing);
            return;
        }

        if (existing is not null)
        {
            // Replaced in place only when the text differs, which keeps its position; with the
            // same signature the existing instance, including its buttons, stays.
            if (Signature(existing) != Signature(model))
                Banners[Banners.IndexOf(existing)] = model;
            return;
        }

        var index = 0;
        // Inserted after all banners with a lower kind value, which keeps the list ordered by
        // kind.
        while (index < Banners.Count && Banners[index].Kind < kind)
            index++;
        Banners.Insert(index, model);
    }

    public Task<DialogResult> ShowDialogAsync(DialogSpec spec) => _window.Value.ShowDialogAsync(spec);

    private void OnSettingsChanged(object? sender, SettingsChangedEventArgs e)
    {
        // Only a change in SafeMode matters here; other settings changes return.
        if (e.Previous.Plugins.SafeMode == e.Current.Plugins.SafeMode)
            return;

        if (e.Current.Plugins.SafeMode)
        {
            _safeModeBanner = ShowBanner(BannerKind.SafeMode);
            // At startup the toggle itself is the contract; the banner's presence is the confirmation.
            if (_window.Value.IsStartupDone)
                Toast(SdkSeverity.Warning, Loc.Get("Toast_SafeModeOn_Title"), Loc.Get("Toast_SafeModeOn_Message"));
        }
        else
        {
            // Removes the banner through its disposer, then clears the field so a second
            // off-transition does nothing.
            _safeModeBanner?.Dispose();
            _safeModeBanner = null;
            Toast(SdkSeverity.Success, Loc.Get("Toast_SafeModeOff_Title"), Loc.Get("Toast_SafeModeOff_Message"));
        }
    }

    private void OnSaveFailed(object? sender, Exception ex)
    {
        if (_saveErrorShown)
            return;
        _saveErrorShown = true;

        // HResult is formatted as eight uppercase hex digits, so a negative code shows its full
        // 32-bit pattern.
        var details = $"{ex.GetType().Name}: {ex.Message}\nError code 0x{ex.HResult:X8}";
        // Enqueued on the current thread's dispatcher queue; when the current thread has none, the
        // null-conditional call skips the dialog while the latch stays set.
        DispatcherQueue.GetForCurrentThread()?.TryEnqueue(async () =>
        {
            await ShowDialogAsync(new DialogSpec(
                Loc.Get("Dialog_SaveError_Title"),
                Loc.Get("Dialog_SaveError_Body"),
                new[] { new DialogButton("copy", Loc.Get("Dialog_CopyDetails"), DialogButtonKind.Normal, false, () => CopyDetails(details)), new DialogButton("ok", Loc.Get("Dialog_OK"), DialogButtonKind.Primary, true) },
                Details: details));
        });
    }

    public void CopyDetails(string details)
    {
        var package = new DataPackage();
        package.SetText(details);
        // The clipboard gets the text first, then a success toast confirms it.
        Clipboard.SetContent(package);
        Toast(SdkSeverity.Success, Loc.Get("Toast_DetailsCopied"));
    }

    /// <summary>
    /// Wraps a one-shot removal; clearing _dispose after the first call keeps repeated Dispose
    /// calls from lowering the restart count twice.
    /// </summary>
    private sealed class Disposer : IDisposable
    {
        private Action? _dispose;
        public Disposer(Action dispose) => _dispose = dispose;
        public void Dispose() { _dispose?.Invoke(); _dispose = null; }
    }
}
