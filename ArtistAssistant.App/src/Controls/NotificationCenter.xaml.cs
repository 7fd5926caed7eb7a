using ArtistAssistant.App.Services;
using ArtistAssistant.App.Services.Feedback;
using ArtistAssistant.Core.Notifications;
using ArtistAssistant.Core.Settings;
using ArtistAssistant.Sdk;
using Microsoft.UI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

namespace ArtistAssistant.App.Controls;

/// <summary>
/// The notification bell flyout.
///
/// Newest first, each row echoes the toast it came from; clicking a row runs the
/// notification's action, and the × on a row removes it with an undo toast.
///
/// The only timer is a coarse <see cref="DispatcherQueueTimer"/>, armed while the
/// flyout is open to keep the relative times ("2 min ago") ticking, and stopped on close.
/// </summary>
public sealed partial class NotificationCenter : UserControl
{
    private readonly FeedbackService _feedback;
    private readonly ISettingsService _settings;
    private readonly NotificationStore _store;
    private readonly DispatcherQueueTimer _clock;

    // Set while SyncDnd moves the switch, so OnDndToggled doesn't write the value back
    // to the settings.
    private bool _syncing;

    public NotificationCenter()
    {
        _feedback = App.GetService<FeedbackService>();
        _settings = App.GetService<ISettingsService>();
        _store = _feedback.Notifications;

        InitializeComponent();

        _store.Changed += (_, _) => Refresh();
        _settings.Changed += (_, _) => SyncDnd();
        // The timer is made on this control's dispatcher queue, so Tick runs on the UI thread and
        // Refresh can touch the controls.
        _clock = DispatcherQueue.CreateTimer();
        // Coarse on purpose: a "minutes ago" text lags by at most 30 seconds.
        _clock.Interval = TimeSpan.FromSeconds(30);
        _clock.Tick += (_, _) => Refresh();
        SyncDnd();
        Refresh();
    }

    /// <summary>Raised by the × and after a row's action has run; the parent owns the
    /// light-dismiss bookkeeping.</summary>
    public event EventHandler? CloseRequested;

    /// <summary>The parent light-dismiss flyout calls this once on Opened: the rows may
    /// be stale by now, and the × is focused so <c>Esc</c> closes.</summary>
    public void Opened()
    {
        Refresh();
        // Runs only while the flyout is open; Closed stops it.
        _clock.Start();
        CloseButton.Focus(FocusState.Programmatic);
    }

    /// <summary>The parent flyout calls this once on Closed.</summary>
    public void Closed() => _clock.Stop();

    /// <summary>Sheet mode drops the floating-panel chrome: a sheet is flush with the
    /// screen, where rounding the corners and drawing a border would only leave a gap at
    /// the screen edge it slides in from.</summary>
    public void SetSheetMode(bool sheet)
    {
        Panel.CornerRadius = sheet
            ? new CornerRadius(0)
            : (CornerRadius)Microsoft.UI.Xaml.Application.Current.Resources["AAOverlayCornerRadius"];
        Panel.BorderThickness = new Thickness(sheet ? 0 : 1);
    }

    /// <summary>Number of rows currently shown.</summary>
    public int VisibleItemCount => (List.ItemsSource as IList<NotificationItem>)?.Count ?? 0;

    // ---- refresh -----------------------------------------------------------

    private void Refresh()
    {
        // One "now" for the whole pass, so every row is timed against the same instant.
        var now = DateTimeOffset.Now;
        var unreadFill = (Brush)Microsoft.UI.Xaml.Application.Current.Resources["AASubtlePressedBrush"];
        var none = new SolidColorBrush(Colors.Transparent);

        // ToList is needed because VisibleItemCount reads ItemsSource as an IList; a bare Select
        // projection would make it report 0.
        List.ItemsSource = _store.Items.Select(r => new NotificationItem
        {
            Record = r,
            TimeText = FormatTime(r.Time, now),
            Background = r.Read ? none : unreadFill,
        }).ToList();

        bool empty = _store.Items.Count == 0;
        EmptyState.Visibility = empty ? Visibility.Visible : Visibility.Collapsed;
        LinksRow.Visibility = empty ? Visibility.Collapsed : Visibility.Visible;
        ListScroller.Visibility = empty ? Visibility.Collapsed : Visibility.Visible;
    }

    /// <summary>Dates and clock are pinned en-US. Just now and minutes ago are localized
    /// texts; today → "15:01", yesterday → localized text with the clock, within the
    /// week → "Mon 15:01", otherwise "15 Sep 15:01".</summary>
    public static string FormatTime(DateTimeOffset time, DateTimeOffset now)
    {
        var culture = System.Globalization.CultureInfo.GetCultureInfo("en-US");
        // The clock text uses local time, while RelativeTime.Describe gets the original time and
        // now.
        var local = time.ToLocalTime();
        string clock = local.ToString("HH:mm", culture);
        var (kind, value) = RelativeTime.Describe(time, now);
        return kind switch
        {
            RelativeTimeKind.JustNow    => Loc.Get("Time_JustNow"),
            RelativeTimeKind.MinutesAgo => Loc.Format("Time_MinutesAgo", value),
            RelativeTimeKind.Today      => clock,
            RelativeTimeKind.Yesterday  => Loc.Format("Time_Yesterday", clock),
            RelativeTimeKind.ThisWeek   => local.ToString("ddd", culture) + " " + clock,
            _                           => local.ToString("d MMM", culture) + " " + clock,
        };
    }

    // ---- settings ----------------------------------------------------------

    private void SyncDnd()
    {
        _syncing = true;
        DndSwitch.IsOn = _settings.Current.Notifications.DoNotDisturb;
        _syncing = false;
    }

    private void OnDndToggled(object sender, RoutedEventArgs e)
    {
        // Setting IsOn from code also raises Toggled, so the flag stops SyncDnd's own move from
        // being written back. The equality check skips an Update when the switch already matches
        // the setting, since each Update can raise settings Changed and call SyncDnd again.
        if (_syncing || DndSwitch.IsOn == _settings.Current.Notifications.DoNotDisturb) return;
        _settings.Update(s => s.Notifications.DoNotDisturb = DndSwitch.IsOn);
    }

    private void OnCloseClick(object sender, RoutedEventArgs e)
        => CloseRequested?.Invoke(this, EventArgs.Empty);

    // ---- actions -----------------------------------------------------------

    private void OnMarkAllReadClick(object sender, RoutedEventArgs e) => _store.MarkAllRead();

    /// <summary>
    /// Removes every row at once. The store hands back what it held, so the toast's undo
    /// button can put the whole list back.
    /// </summary>
    private void OnClearAllClick(object sender, RoutedEventArgs e)
    {
        var old = _store.Clear();
        // Nothing was cleared, so an undo toast would have nothing to restore.
        if (old.Count == 0) return;

        _feedback.Toast(Severity.Info, Loc.Get("Toast_NotificationsCleared"), action: new FeedbackAction(Loc.Get("Toast_Undo"), () =>
        {
            _store.RestoreAll(old);
            return Task.CompletedTask;
        }));
    }

    // ---- per-item ------------------------------------------------------------

    /// <summary>
    /// Runs the row's notification, as the toast behind it would.
    /// </summary>
    private async void OnItemClick(object sender, RoutedEventArgs e)
    {
        // Both row buttons carry their NotificationItem in Tag through {x:Bind}.
        var row = (sender as FrameworkElement)?.Tag as NotificationItem;
        if (row == null) return;

        // A row with an action closes the flyout once the action has run.
        bool hasAction = _feedback.HasAction(row.Record);
        await _feedback.RunNotification(row.Record.Id);

        if (hasAction)
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }
    }

    private void OnRemoveClick(object sender, RoutedEventArgs e)
    {
        var row = (sender as FrameworkElement)?.Tag as NotificationItem;
        if (row is null) return;

        // A null result (the id is already gone, e.g. after a second click) shows no toast. The
        // index is kept so undo puts the row back where it was.
        if (_store.Remove(row.Record.Id) is not (var removed, var index)) return;
        _feedback.Toast(Severity.Info, Loc.Get("Toast_NotificationCleared"), action: new FeedbackAction(Loc.Get("Toast_Undo"), () =>
        {
            _store.Restore(removed, index);
            return Task.CompletedTask;
        }));
    }
}
