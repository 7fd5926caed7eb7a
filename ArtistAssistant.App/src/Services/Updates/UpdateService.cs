using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Logging;
using Microsoft.UI.Dispatching;

using ArtistAssistant.App.Services.Feedback;
using ArtistAssistant.Core.Settings;
using ArtistAssistant.Sdk;

namespace ArtistAssistant.App.Services.Updates;

/// <summary>
/// The app auto-updater as a small state machine, producing the UI feed (the settings section and the window
/// banner), the localized notifications and the embedded error bar. The "should we even update" flag itself lives
/// in <see cref="UpdateSettings.AutoUpdate"/>. The version check stays separate from the actual download
/// (IUpdateBackend); download progress is marshalled to the UI thread via the dispatcher.
/// </summary>
public sealed partial class UpdateService : ObservableObject
{
	/// <summary>How often the periodic check looks for an update.</summary>
	private static readonly TimeSpan CheckInterval = TimeSpan.FromDays(1);

	private readonly IUpdateBackend _backend;
	private readonly ISettingsService _settings;
	private readonly IFeedbackService _feedback;
	private readonly Lazy<IAppWindow> _window; // app window, by click time exists (avoids an init circular dependency)
	private readonly ILogger<UpdateService> _logger;

	private DispatcherQueue? _dispatcher;
	private DispatcherQueueTimer? _timer;
	private IDisposable? _errorBar; // the error info bar on the settings page
	private IDisposable? _readyBanner; // the "ready to install" window banner

	public UpdateService(IUpdateBackend backend, ISettingsService settings, IFeedbackService feedback,
		Lazy<IAppWindow> window, ILogger<UpdateService> logger)
	{
		_backend = backend;
		_settings = settings;
		_feedback = feedback;
		_window = window;
		_logger = logger;
		// Platforms the backend can't update from start and stay Unsupported; every public entry
		// point then returns early.
		State = backend.IsSupported ? UpdateState.Idle : UpdateState.Unsupported;
	}

	/// <summary>The state machine's current state.</summary>
	[ObservableProperty] public partial UpdateState State { get; private set; }

	/// <summary>The available/downloaded version.</summary>
	[ObservableProperty] public partial string? TargetVersion { get; private set; }

	/// <summary>Download percentage (0..100).</summary>
	[ObservableProperty] public partial int Percent { get; private set; }

	/// <summary>The concrete backend, the settings page reads its presentation from it
	/// (<see cref="IUpdateBackend.IsSupported"/>).</summary>
	public IUpdateBackend Backend => _backend;

	/// <summary>Brings the updater up (once) with the UI dispatcher: if a download is already staged, it
	/// immediately lands at Ready; then a check if one is due, and hourly again a look whether one is due.</summary>
	public void Start(DispatcherQueue dispatcher)
	{
		_dispatcher = dispatcher;
		if (!_backend.IsSupported) return; // no check, nothing to show
		// A download staged in an earlier session skips straight to Ready, and CheckAsync then
		// ignores the periodic checks because it refuses to run while Ready.
		if (_backend.PendingVersion is { } v) // already downloaded + staged: offer restart directly
		{
			TargetVersion = v;
			SetReady();
		}
		// The first check runs right away; the hourly tick only asks whether a day has passed, so
		// a launch after a long gap doesn't wait an hour.
		_ = CheckIfDueAsync();
		_timer = dispatcher.CreateTimer();
		_timer.Interval = TimeSpan.FromHours(1);
		_timer.Tick += (_, _) => _ = CheckIfDueAsync();
		_timer.Start();
	}

	/// <summary>Silent check, but only once LastCheck is at least a full day old (otherwise every launch would
	/// trigger one; the mark is set on every check outcome in CheckAsync, success or failure).</summary>
	private async Task CheckIfDueAsync()
	{
		// With LastCheck at 09:00 yesterday, an 08:30 tick skips and a 09:30 tick checks. A null
		// LastCheck always checks.
		if (_settings.Current.Updates.LastCheck is { } last && DateTimeOffset.Now - last < CheckInterval)
			return;
		await CheckAsync(userInitiated: false);
	}

	/// <summary>Finds whether there's an update (without downloading). Reentry-safe: does nothing while a check/
	/// download is already running. Background checks report only that it's found; a failure falls back to the
	/// previous state and only pops something if the user asked (the retry action lets them try again).</summary>
	public async Task CheckAsync(bool userInitiated)
	{
		// Ready is blocked as well, so a later check can't move the state away from a staged
		// download.
		if (!_backend.IsSupported || State is UpdateState.Checking or UpdateState.Downloading or UpdateState.Ready) return;
		ClearError();

		var previous = State;
		State = UpdateState.Checking;
		try
		{
			var version = await _backend.CheckAsync(default);
			// The mark is set only after a successful response; a failed background check sets it
			// in the catch instead.
			_settings.Update(s => s.Updates.LastCheck = DateTimeOffset.Now);
			if (version is null)
			{
				State = UpdateState.UpToDate;
				return;
			}

			// Notify only when the version changed or the state wasn't already Available, so the
			// daily check doesn't repeat the same notification.
			var isNewTarget = TargetVersion != version || previous != UpdateState.Available;
			TargetVersion = version;
			State = UpdateState.Available;
			_logger.LogInformation("Update available: {Version}", version);

			if (!userInitiated && isNewTarget) // silent discovery: one clickable notification
			{
				_feedback.Notify(Severity.Info, Loc.Get("Notify_UpdateAvailable_Title"), Loc.Format("Notify_UpdateAvailable_Message", version),
					new FeedbackAction(Loc.Get("Notify_UpdateAvailable_Action"), () => { _window.Value.NavigateTo("settings"); return DownloadAsync(); }),
					actionRoute: "page:settings");
			}
		}
		catch (Exception ex)
		{
			_logger.LogWarning(ex, "Update check failed");
			// Available is kept after a failed recheck, so a known version stays downloadable. Any
			// other earlier state, including UpToDate, becomes Idle.
			State = previous == UpdateState.Available ? UpdateState.Available : UpdateState.Idle;
			if (userInitiated) ShowError(() => CheckAsync(true));
			else _settings.Update(s => s.Updates.LastCheck = DateTimeOffset.Now); // no error noise, but don't retry in a loop either
		}
	}

	/// <summary>Explicit channel switch on the settings page: forget the found version, then search afresh
	/// (in-flight/ready are left untouched).</summary>
	public async Task SwitchChannelAsync()
	{
		if (!_backend.IsSupported || State is UpdateState.Checking or UpdateState.Downloading or UpdateState.Ready) return;
		TargetVersion = null;
		State = UpdateState.Idle;
		await CheckAsync(userInitiated: true);
	}

	/// <summary>Start the actual download (from a click, called at whichever entry point: settings button or a
	/// notification). Ready means staged + restart offered; a failure shows an embedded error.</summary>
	public async Task DownloadAsync()
	{
		// From a notification or button while nothing is known yet, a user-level check runs first.
		// If it finds nothing or fails, the Available guard below stops the download.
		if (State is UpdateState.Idle or UpdateState.UpToDate) await CheckAsync(userInitiated: true);
		if (State != UpdateState.Available) return;
		ClearError();
		State = UpdateState.Downloading;
		Percent = 0;
		try
		{
			// Progress can arrive off the UI thread, so it is enqueued on the dispatcher. Before
			// Start has set the dispatcher, progress reports are dropped. Values are clamped to
			// 0..100.
			await _backend.DownloadAsync(p => _dispatcher?.TryEnqueue(() => Percent = Math.Clamp(p, 0, 100)), default);
			// Queued progress callbacks may still run after this line and overwrite the 100.
			Percent = 100;
			_logger.LogInformation("Update {Version} downloaded", TargetVersion);
			SetReady();
		}
		catch (Exception ex)
		{
			_logger.LogWarning(ex, "Update download failed");
			State = UpdateState.Available; // the found version stays, retry is possible
			ShowError(() => DownloadAsync());
		}
	}

	/// <summary>Restart action (click): apply the update on exit, then close the app so the
	/// updater can replace the files.</summary>
	public void RestartToUpdate()
	{
		if (State != UpdateState.Ready) return;
		try
		{
			_backend.ApplyOnExit();
			// If ApplyOnExit throws, the quit is never reached and the state stays Ready, so the
			// retry can call this again.
			_window.Value.QuitForUpdate();
		}
		catch (Exception ex) // don't vanish without saying so
		{
			_logger.LogError(ex, "Couldn't start the updater");
			ShowError(() => { RestartToUpdate(); return Task.CompletedTask; }); // retrying might succeed if the obstruction was temporary
		}
	}

	/// <summary>Lands in the Ready state: the settings page changes its action, and a window banner
	/// (replacing any earlier one) offers the restart.</summary>
	private void SetReady()
	{
		State = UpdateState.Ready;
		// Disposing first keeps at most one ready banner when SetReady runs again.
		_readyBanner?.Dispose();
		_readyBanner = _feedback.ShowBanner(BannerKind.UpdateReady, TargetVersion, RestartToUpdate);
	}

	/// <summary>Shows the error as an info bar on the settings page, with its own retry action
	/// (re-running the check or the download).</summary>
	private void ShowError(Func<Task> retry)
	{
		ClearError();
		_errorBar = _feedback.ShowPageInfoBar("settings", Severity.Error, Loc.Get("InfoBar_UpdateError_Title"),
			Loc.Get("InfoBar_UpdateError_Message"),
			new FeedbackAction(Loc.Get("InfoBar_UpdateError_Retry"), () => { ClearError(); return retry(); }));
	}

	private void ClearError()
	{
		_errorBar?.Dispose();
		_errorBar = null;
	}
}
