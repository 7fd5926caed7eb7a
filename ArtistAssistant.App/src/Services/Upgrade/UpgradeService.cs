using ArtistAssistant.App.Plugins;
using ArtistAssistant.App.Services.Feedback;
using ArtistAssistant.App.Services.Store;
using ArtistAssistant.Core;
using ArtistAssistant.Core.Legacy;
using ArtistAssistant.Core.Settings;
using ArtistAssistant.Core.Store;
using ArtistAssistant.Sdk;
using Microsoft.Extensions.Logging;

namespace ArtistAssistant.App.Services.Upgrade;

/// <summary>
/// Switching from 5: which of 5's tools map onto the store plugin they come back as,
/// and carrying them over one at a time. Both the page and the store card read
/// <see cref="ActivityOf"/>, so they show the same thing: the plugin is fetched and put in
/// its own folder first, then its own importer reads what 5 kept.
/// </summary>
public sealed class UpgradeService
{
    public const string PatreonId = "com.artistassistant.patreon";

    /// <summary>
    /// 5's folder names, used only where the store cannot answer — when it can, its answer
    /// settles it.
    /// </summary>
    private static readonly Dictionary<string, string> KnownIds = new(StringComparer.OrdinalIgnoreCase)
    {
        ["WorkTracker"]    = "com.artistassistant.worktracker",
        ["Moodboard"]      = "com.artistassistant.moodboard",
        ["Patreon Dashboard"] = PatreonId,
        ["Presence Studio"] = "com.artistassistant.presence",
        ["Almanac"]        = "com.artistassistant.almanac"
    };

    private readonly ISettingsService _settings;
    private readonly StoreService _store;
    private readonly PluginHost _host;
    private readonly FeedbackService _feedback;
    private readonly AppPaths _paths;
    private readonly ILogger<UpgradeService> _logger;
    /// <summary>
    /// Keyed by plugin id; an id with no entry reads as the default pair, so a tool not being
    /// worked on shows no activity and a fraction of 0.
    /// </summary>
    private readonly Dictionary<string, (UpgradeActivity Activity, double Fraction)> _activity = [];
    private readonly List<IDisposable> _infoBars = [];
    /// <summary>
    /// Left null until Scan is first read.
    /// </summary>
    private FiveXScan _scan;
    /// <summary>
    /// Set and cleared on the caller's thread without locking, so Run, Retry and RemoveNowAsync are
    /// assumed to be called from one thread.
    /// </summary>
    private bool _busy;

    public UpgradeService(ISettingsService settings, StoreService store, PluginHost host,
        FeedbackService feedback, AppPaths paths, ILogger<UpgradeService> logger)
    {
        _settings = settings;
        _store = store;
        _host = host;
        _feedback = feedback;
        _paths = paths;
        _logger = logger;
        Install = FiveXInstallFactory.Create(paths, logger);
    }

    /// <summary>Artist Assistant 5 itself (see <see cref="IFiveXInstall"/>).</summary>
    public IFiveXInstall Install { get; }

    public event EventHandler Changed;

    /// <summary>Asks the shell to show the page.</summary>
    public event EventHandler<bool> ShowRequested;

    public UpgradeSettings State => _settings.Current.Upgrade;

    /// <summary>Where 5 keeps its folder: where this build keeps its own.</summary>
    public string FiveXFolderPath => FiveXFolder.For(_paths.Root);

    /// <summary>
    /// Built on first read and never rebuilt, so every later call sees the same folder list for the
    /// life of this service, even if folders appear or vanish meanwhile.
    /// </summary>
    public FiveXScan Scan => _scan ??= FiveXTools.Scan(FiveXFolderPath, Path.Combine(_paths.Root, "legacy-5x"));

    /// <summary>True when there is something to bring over: 5 is installed, or one of its
    /// tools' folders is here.</summary>
    public bool FiveXHere => Install.IsInstalled || Scan.Tools.Count > 0;

    /// <summary>The page is offered once: on the first run that finds 5 here.</summary>
    public bool ShouldOffer =>
        State.State is UpgradeState.NotStarted && !_settings.Current.Startup.FirstRunCompleted && FiveXHere;

    /// <summary>The page was left part way: shown again from the top.</summary>
    public bool ShouldResume => State.State is UpgradeState.InProgress;

    /// <summary>True while a pass is bringing tools over.</summary>
    public bool IsRunning => _busy;

    /// <summary>What is being done for one tool right now, and how far along it is.</summary>
    public (UpgradeActivity Activity, double Fraction) ActivityOf(string id)
        => _activity.GetValueOrDefault(id);

    /// <summary>
    /// The 5 tools found here, each matched to the store plugin that replaces it.
    /// </summary>
    public async Task<IReadOnlyList<UpgradeTool>> ToolsAsync()
    {
        // The catalog, when there is one, decides the id and name of each tool; KnownIds is
        // consulted only when this returns no catalog.
        StoreCatalog catalog = (await _store.RefreshAsync(force: false)).Catalog;
        List<UpgradeTool> tools = [];

        if (catalog is not null)
        {
            // A 5 folder that two catalog entries both claim to replace is listed twice, once for
            // each entry.
            foreach (StoreEntry entry in catalog.Plugins
                .Where(e => e.Replaces5x is { } name && Scan.Tools.Contains(name, StringComparer.OrdinalIgnoreCase)))
            {
                tools.Add(Tool(entry.Id, entry.Name, entry, entry.Replaces5x));
            }

            // A 5 folder the catalog doesn't know about is left out, and logged.
            foreach (string unknown in Scan.Tools
                .Where(t => catalog.Plugins.All(e => !string.Equals(e.Replaces5x, t, StringComparison.OrdinalIgnoreCase))))
            {
                _logger.LogWarning("Artist Assistant 5's {Tool} has no plugin in the store's catalog: left out of the switch", unknown);
            }
            return tools;
        }

        // No catalog at all (a completely new install with no network). A 5 folder this table
        // cannot name is still left out, the same as above.
        foreach (string name in Scan.Tools.Where(KnownIds.ContainsKey))
        {
            tools.Add(Tool(KnownIds[name], name, null, name));
        }

        return tools;
    }

    private static UpgradeTool Tool(string id, string name, StoreEntry entry, string fiveXName)
    {
        // Only the letters of the 5 name form the key: "Patreon Dashboard" becomes
        // "Upgrade_Brings_PatreonDashboard".
        string key = "Upgrade_Brings_" + new string(fiveXName.Where(char.IsLetter).ToArray());
        string line = Loc.Get(key);
        // A missing string comes back as its own key, or as empty; both fall back to the shared
        // default line.
        if (line == key || string.IsNullOrEmpty(line))
        {
            line = Loc.Get("Upgrade_Brings_Default");
        }

        return new(id, name, entry, line, NeedsKeys: id == PatreonId);
    }

    /// <summary>The page's "Keep My History": what was chosen, and in Artist Assistant 6 too.</summary>
    public void Begin(IReadOnlyList<UpgradeTool> tools, bool startWithWindows)
    {
        _settings.Update(s =>
        {
            // The startup choice is recorded only when 5 ran at startup; otherwise it passes null,
            // and nothing is asked.
            UpgradePlan.Begin(s.Upgrade, tools.Select(t => (t.Id, t.Name)).ToList(),
                Scan.RunAtStartup ? startWithWindows : null);
            s.Upgrade.FiveXInstalled = Install.IsInstalled;
        });
        _logger.LogInformation("Switch from 5.x: bringing {Count} tool(s) over", tools.Count);
        Run();
    }

    /// <summary>The page was closed part way: what is kept, from the top where a step stopped.</summary>
    public void Resume()
    {
        _settings.Update(s =>
        {
            s.Upgrade.State = UpgradeState.InProgress;
            UpgradePlan.Resume(s.Upgrade);
        });
        Run();
    }

    /// <summary>
    /// One tool the user asked to be brought over again.
    /// </summary>
    public void Retry(string id)
    {
        _settings.Update(s => UpgradePlan.Retry(s.Upgrade, id));
        Run();
    }

    /// <summary>
    /// Starts a pass over what is still to do; does nothing while a pass is already running.
    /// </summary>
    public void Run()
    {
        if (_busy)
        {
            return;
        }

        // Set before the pass starts, so a second Run made while this one is awaiting returns at
        // once; only the finally block clears it.
        _busy = true;
        // Deliberately not awaited; an exception is caught and logged inside, so it never reaches
        // the caller.
        _ = RunAsync();
        return;

        async Task RunAsync()
        {
            try
            {
                // Sequential, not parallel: a download is large, and a step keeping what 5 wrote
                // has to see it already in the plugin's own store.
                for (string id = UpgradePlan.NextTool(State); id is not null; id = UpgradePlan.NextTool(State))
                {
                    (UpgradeToolStep step, string summary) = await BringOverAsync(id);
                    // Overwrites the Importing step that BringOverAsync may have saved, with the
                    // final Imported or Failed.
                    _settings.Update(s => s.Upgrade.Steps[id] = step);
                    if (summary is not null)
                    {
                        _settings.Update(s => s.Upgrade.Summaries[id] = summary);
                    }

                    // Cleared only after the step is saved, so the page never shows a gap between
                    // activity and result.
                    _activity.Remove(id);
                    Raise();
                }

                // start with Windows, once every tool has been asked: the answer is the user's.
                if (UpgradePlan.StartupPending(State))
                {
                    _settings.Update(s =>
                    {
                        s.Startup.StartWithWindows = true;
                        s.Upgrade.StartWithWindowsDone = true;
                    });
                    Raise();
                }

                if (State.Remove5 is UpgradeRemoveStep.Queued)
                {
                    UpgradeRemoveStep decision = UpgradePlan.RemoveDecision(State);
                    // A decision already made (Kept, Done and so on) is saved as it stands; only
                    // one still Queued runs the uninstaller.
                    decision = decision is UpgradeRemoveStep.Queued ? await RemoveFiveXAsync() : decision;
                    _settings.Update(s => s.Upgrade.Remove5 = decision);
                    Raise();
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Switch from 5.x stopped");
            }
            finally
            {
                _busy = false;
                Raise();
            }
        }
    }

    /// <summary>Fetches a store tool, then asks its own importer to carry its own 5 folder over.</summary>
    private async Task<(UpgradeToolStep, string Summary)> BringOverAsync(string id)
    {
        // A tool left at Importing by an earlier pass skips the download and goes straight to
        // importing.
        if (UpgradePlan.Step(State, id) is UpgradeToolStep.Queued)
        {
            // With no catalog loaded, Find would have nothing to search, so a forced refresh comes
            // first.
            if (_store.Current?.Catalog is null)
            {
                await _store.RefreshAsync(force: true);
            }

            StoreEntry entry = _store.Find(id);
            if (entry is null)
            {
                return (UpgradeToolStep.Failed, null);
            }

            SetActivity(id, UpgradeActivity.Downloading, 0);
            StoreOutcome outcome = await _store.InstallForSwitchAsync(entry,
                new Progress<double>(f => SetActivity(id, f < 1 ? UpgradeActivity.Downloading : UpgradeActivity.Importing, f)),
                default);

            // Both outcomes count as installed; any other outcome fails the tool without trying
            // the import.
            if (outcome is not (StoreOutcome.Installed or StoreOutcome.UpdatedAfterRestart))
            {
                return (UpgradeToolStep.Failed, null);
            }

            // Saved at once, so a pass that stops after this point resumes from the import rather
            // than downloading again.
            _settings.Update(s => s.Upgrade.Steps[id] = UpgradeToolStep.Importing);
        }

        SetActivity(id, UpgradeActivity.Importing, 1);

        // Running by now in practice: installing it switches it in. Waited on for up to ten
        // seconds, until it can import or has failed.
        PluginRuntime runtime = null;
        // 100 tries with 100 ms between them is about ten seconds; the loop leaves early on
        // Running with an importer, Broken or Removed.
        for (int waited = 0; waited < 100; waited++)
        {
            runtime = _host.Find(id);
            // && binds tighter than ||, so Running only counts once the plugin also has an
            // importer.
            if (runtime is { State: PluginState.Running } && _host.HasLegacyImporter(runtime) ||
                runtime is { HasProblem: true } or { IsRemoved: true })
            {
                break;
            }

            await Task.Delay(100);
        }

        // Running with no importer after the wait also reaches the import; only a missing or
        // non-running plugin fails here.
        if (runtime is null || runtime.State != PluginState.Running)
        {
            return (UpgradeToolStep.Failed, null);
        }

        // No plugin folder passed.
        LegacyImportResult result = await _host.ImportLegacyAsync(runtime, null);
        return result.Error is not null || result.WasCancelled
            ? (UpgradeToolStep.Failed, null)
            : (UpgradeToolStep.Imported, result.Summary ?? Loc.Get("Upgrade_NothingToBring"));
    }

    private void SetActivity(string id, UpgradeActivity activity, double fraction)
    {
        _activity[id] = (activity, fraction);
        Raise();
    }

    /// <summary>Removes 5 at the end of a pass: done, kept, or failed.</summary>
    private async Task<UpgradeRemoveStep> RemoveFiveXAsync()
    {
        // Already gone counts as done, so the end of a pass never fails on a 5 that is not there.
        if (Install.IsInstalled is false)
        {
            return UpgradeRemoveStep.Done;
        }

        if (Install.CanRemove is false)
        {
            _logger.LogInformation("Switch from 5.x: this build keeps Artist Assistant 5 (preview / Debug)");
            return UpgradeRemoveStep.Kept;
        }

        // Only a definite true stops the removal; if the running state is unknown, the uninstall
        // goes ahead.
        if (Install.IsRunning is true)
        {
            // Left running by the user: not removed while 5 is still in use.
            return UpgradeRemoveStep.Held;
        }

        // Cleared in finally, so the page stops showing removal even when the uninstaller throws.
        SetRemoving(true);
        try
        {
            return await Install.UninstallAsync(default) ? UpgradeRemoveStep.Done : UpgradeRemoveStep.Held;
        }
        finally
        {
            SetRemoving(false);
        }
    }

    /// <summary>While 5 is being taken off, shown where the decision's offer was: the result
    /// (Done / Kept) follows on its own.</summary>
    public bool IsRemoving { get; private set; }

    private void SetRemoving(bool removing)
    {
        IsRemoving = removing;
        Raise();
    }

    /// <summary>
    /// The offer to remove 5, taken up when the user wants it now rather than at the end.
    /// Does nothing while a transfer is already under way: they share the one uninstaller and
    /// the one pending answer.
    /// </summary>
    public async Task RemoveNowAsync()
    {
        if (IsRunning)
        {
            return;
        }

        // Starts as Held, so a 5 that is still running, or whose state is unknown, is recorded
        // as Held and not Done.
        UpgradeRemoveStep result = UpgradeRemoveStep.Held;
        if (Install.CanRemove is false)
        {
            result = UpgradeRemoveStep.Kept;
        }
        else if (Install.IsRunning is false)
        {
            SetRemoving(true);
            try
            {
                result = await Install.UninstallAsync(default) ? UpgradeRemoveStep.Done : UpgradeRemoveStep.Held;
            }
            finally
            {
                SetRemoving(false);
            }
        }

        // Saved even as Held, which replaces any Queued answer the end of a pass would have
        // acted on.
        _settings.Update(s => s.Upgrade.Remove5 = result);

        // A remove taken up from the store's page (where that offer lives) is confirmed as a
        // toast rather than in a box, the same way installing and importing are: it is a
        // one-line outcome, not something to read and decide about.
        if (result is UpgradeRemoveStep.Done)
        {
            _feedback.Toast(Severity.Success,
                title: Loc.Get("Upgrade_Removed_Title"), message: Loc.Get("Upgrade_Removed_Message"));
        }

        Raise();
    }

    /// <summary>"Keep 5 Installed" at the end: a choice, kept, rather than an error to retry.</summary>
    public void Keep()
    {
        _settings.Update(s => s.Upgrade.Remove5 = UpgradeRemoveStep.Kept);
        Raise();
    }

    /// <summary>Done with the page: the switch to Artist Assistant 6 is complete.</summary>
    public void Finish()
    {
        _settings.Update(s => s.Upgrade.State = UpgradeState.Done);
        UpdateReminders();
    }

    /// <summary>Later: the page is not brought back at launch, but a reminder is kept (see
    /// <see cref="UpdateReminders"/>).</summary>
    public void Later()
    {
        _settings.Update(s => s.Upgrade.State = UpgradeState.Later);
        UpdateReminders();
    }

    /// <summary>"Start Fresh": not brought over after all, but still reminded how.</summary>
    public void StartFresh()
    {
        _settings.Update(s => s.Upgrade.State = UpgradeState.FreshStart);
        UpdateReminders();
    }

    /// <summary>The user closed the whole window: the page is not offered again.</summary>
    public void Dismiss()
        => _settings.Update(s => s.Upgrade.State = UpgradeState.Done);

    /// <summary>
    /// Puts the reminder bar back on Home and Plugins while it should be there, and takes it
    /// off them otherwise.
    /// </summary>
    public void UpdateReminders()
    {
        // Bars already shown are always taken down first, so calling this again never stacks
        // duplicates.
        foreach (IDisposable bar in _infoBars)
        {
            bar.Dispose();
        }

        _infoBars.Clear();

        // Only a Fresh start is checked against the plugins here, and only by KnownIds; a 5 folder
        // missing from that table keeps the reminder up.
        if (State.State is UpgradeState.FreshStart && Scan.Tools.Count > 0 &&
            Scan.Tools.All(t => KnownIds.TryGetValue(t, out string id) &&
                _host.Find(id) is { IsRemoved: false }))
        {
            // Every 5 tool is already here as a plugin: nothing left to remind about.
            return;
        }

        (string Title, string Message, string Action, bool Resume)? text = State.State switch
        {
            UpgradeState.Later => (
                Title: Loc.Get("Upgrade_LaterBar_Title"),
                Message: Loc.Get("Upgrade_LaterBar_Message"),
                Action: Loc.Get("Upgrade_Continue"),
                Resume: true),
            UpgradeState.FreshStart when FiveXHere => (
                Title: Loc.Get("Upgrade_FreshBar_Title"),
                Message: Loc.Get("Upgrade_FreshBar_Message"),
                Action: Loc.Get("Upgrade_Start"),
                Resume: false),
            _ => null
        };

        // A Fresh start with nothing of 5 left here, or any state besides Later or Fresh, shows no
        // bar.
        if (text is not { } reminder)
        {
            return;
        }

        // One bar per page, each with its own handle, so both are disposed together.
        foreach (string page in new[] { "home", "plugins" })
        {
            _infoBars.Add(_feedback.ShowPageInfoBar(page, Severity.Info, reminder.Title,
                reminder.Message, new FeedbackAction(reminder.Action, () => { Show(reminder.Resume); return Task.CompletedTask; })));
        }
    }

    /// <summary>Whether the reminder's button has anything to do.</summary>
    public bool CanContinue => State.State is UpgradeState.Later or UpgradeState.FreshStart && FiveXHere;

    /// <summary>Continue: the page does one thing, depending on how it was left.</summary>
    public void Show(bool resume)
    {
        foreach (IDisposable bar in _infoBars)
        {
            bar.Dispose();
        }

        _infoBars.Clear();

        // Resumed when asked, or when tools were already chosen before "Later".
        ShowRequested?.Invoke(this, resume || State.Selected.Count > 0 && State.State is UpgradeState.Later);
    }

    private void Raise()
        => Changed?.Invoke(this, EventArgs.Empty);
}
