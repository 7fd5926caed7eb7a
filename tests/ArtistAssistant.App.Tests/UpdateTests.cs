/*
 * Drives UpdateService through a scripted backend and a recording feedback fake. The backend's
 * Found, Channel and Fails decide what each check returns. Feedback counts notification routes,
 * banners and info bars. The tests cover how checks announce versions, switching to and from the
 * beta channel, and staging a download then applying it on restart.
 */
using ArtistAssistant.App.Services;
using ArtistAssistant.App.Services.Feedback;
using ArtistAssistant.App.Services.Updates;
using ArtistAssistant.Core.Settings;
using ArtistAssistant.Sdk;
using Microsoft.Extensions.Logging.Abstractions;

public sealed class UpdateTests : IDisposable
{
    /// <summary>
    /// Each test instance gets its own settings folder, deleted in Dispose.
    /// </summary>
    private readonly string _root = Directory.CreateTempSubdirectory("aa-app-updates-").FullName;
    private readonly Backend _backend = new();
    private readonly Feedback _feedback = new();
    private readonly FakeWindow _window = new();
    private readonly SettingsService _settings;
    private readonly UpdateService _updates;

    public UpdateTests()
    {
        _settings = new SettingsService(new SettingsStore(Path.Combine(_root, "settings.json")), NullLogger<SettingsService>.Instance);
        // The window resolves to a FakeWindow so the quit on restart can be seen.
        _updates = new UpdateService(_backend, _settings, _feedback, new Lazy<IAppWindow>(() => _window), NullLogger<UpdateService>.Instance);
    }

    public void Dispose() => Directory.Delete(_root, true);

    [Fact]
    public async Task ABackgroundCheckNotifiesOncePerVersionAndAFailedOneKeepsWhatWasFound()
    {
        _backend.Found = "7.1.0";
        await _updates.CheckAsync(userInitiated: false);
        // The second background check finds the same version again, which must not raise a second
        // notification.
        await _updates.CheckAsync(userInitiated: false);

        Assert.Equal(UpdateState.Available, _updates.State);
        Assert.Equal("7.1.0", _updates.TargetVersion);
        Assert.NotNull(_settings.Current.Updates.LastCheck);
        // One notification, routed to the settings page, covers both checks.
        Assert.Equal(["page:settings"], _feedback.Routes);

        _backend.Fails = true;
        // A failing background check keeps the Available state and the version found earlier.
        await _updates.CheckAsync(userInitiated: false);
        Assert.Equal(UpdateState.Available, _updates.State);
        Assert.Equal(0, _feedback.InfoBars); // a background failure stays quiet
        // The same failure on a check the user asked for shows exactly one info bar.
        await _updates.CheckAsync(userInitiated: true);
        Assert.Equal(1, _feedback.InfoBars);
    }

    [Fact]
    public async Task SwitchingTheChannelForgetsTheFoundVersionAndChecksAgain()
    {
        // Channel takes precedence over Found and returns a beta version only while the Beta
        // setting is on. Null means nothing newer, which the service reports as UpToDate.
        _backend.Channel = () => _settings.Current.Updates.Beta ? "7.1.0-beta.1" : null;
        await _updates.CheckAsync(userInitiated: true);
        Assert.Equal(UpdateState.UpToDate, _updates.State);

        _settings.Update(s => s.Updates.Beta = true);
        await _updates.SwitchChannelAsync();
        Assert.Equal(("7.1.0-beta.1", UpdateState.Available), (_updates.TargetVersion, _updates.State));

        _settings.Update(s => s.Updates.Beta = false);
        await _updates.SwitchChannelAsync();
        Assert.Equal((null, UpdateState.UpToDate), (_updates.TargetVersion, _updates.State));
        Assert.Empty(_feedback.Routes); // checks the user asked for don't notify
    }

    [Fact]
    public async Task ADownloadIsStagedThenTheRestartAppliesItOnExit()
    {
        _backend.Found = "7.1.0";
        await _updates.DownloadAsync(); // nothing known yet: checks first

        // The backend reports only 50, yet a finished download leaves Percent at 100 and shows the
        // UpdateReady banner.
        Assert.Equal((UpdateState.Ready, 100), (_updates.State, _updates.Percent));
        Assert.Equal([BannerKind.UpdateReady], _feedback.Banners);
        _backend.Fails = true;
        // The failing check does not move the state back from Ready.
        await _updates.CheckAsync(userInitiated: true); // a staged update is not checked away
        Assert.Equal(UpdateState.Ready, _updates.State);

        // A restart must ask the backend to apply the update on exit and ask the window to quit.
        _updates.RestartToUpdate();
        Assert.True(_backend.Applied);
        Assert.True(_window.QuitForUpdateCalled);
    }

    private sealed class Backend : IUpdateBackend
    {
        public string? Found { get; set; }
        public Func<string?>? Channel { get; set; }
        public bool Fails { get; set; }
        public bool Applied { get; private set; }
        public bool IsSupported => true;
        public string PendingVersion => null!;

        public Task<string> CheckAsync(CancellationToken cancellationToken)
            => Fails ? throw new HttpRequestException("down") : Task.FromResult((Channel?.Invoke() ?? Found)!);

        public Task DownloadAsync(Action<int> progress, CancellationToken cancellationToken)
        {
            // A single progress report of 50 is enough for the test.
            progress(50);
            return Task.CompletedTask;
        }

        public void ApplyOnExit() => Applied = true;
    }

    private sealed class Feedback : IFeedbackService
    {
        public List<string> Routes { get; } = [];
        public List<BannerKind> Banners { get; } = [];
        public int InfoBars { get; private set; }

        public void Notify(Severity severity, string title, string message = null!, FeedbackAction action = null!,
            string sourcePluginId = null!, string actionRoute = null!) => Routes.Add(actionRoute);

        public IDisposable ShowBanner(BannerKind kind, string version = null!, Action restart = null!)
        {
            Banners.Add(kind);
            return new MemoryStream();
        }

        public IDisposable ShowPageInfoBar(string pageKey, Severity severity, string title, string message = null!,
            FeedbackAction action = null!)
        {
            InfoBars++;
            return new MemoryStream();
        }

        public void Toast(Severity severity, string title, string message = null!, FeedbackAction action = null!) { }
        public IDisposable ShowPageInfoBar(string pageKey, Severity severity, string title, string message,
            IReadOnlyList<FeedbackAction> actions) => new MemoryStream();
        /// <summary>
        /// The update flow is not expected to open dialogs, so any attempt fails the test.
        /// </summary>
        public Task<DialogResult> ShowDialogAsync(DialogSpec spec) => throw new NotSupportedException();
    }
}
