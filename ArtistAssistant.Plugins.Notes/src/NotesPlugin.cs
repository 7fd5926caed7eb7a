/*
 * Activation declares the plugin's settings, creates a controller that loads its documents, and
 * registers a home page, a recent-notes widget and commands for new, open and find. It also
 * registers up to five open-recent commands, which it rebuilds whenever the controller raises
 * RecentChanged. Every command first navigates to the main page and then acts on the controller.
 * Deactivation disposes the recent commands, then the other registrations, detaches the page and
 * disposes the controller. It clears the static Current only if Current still refers to this
 * instance.
 */
using ArtistAssistant.Plugins.Notes.Model;
using ArtistAssistant.Plugins.Notes.Views;
using ArtistAssistant.Sdk;
using Microsoft.Extensions.Logging;

namespace ArtistAssistant.Plugins.Notes;

public sealed class NotesPlugin : IPlugin
{
    /// <summary>
    /// Holds the page, widget and fixed command registrations, which are disposed and cleared on
    /// deactivation.
    /// </summary>
    private readonly List<IDisposable> _registrations = [];
    /// <summary>
    /// Kept apart from the other registrations so the recent-file commands can be replaced as a set
    /// without touching the rest.
    /// </summary>
    private readonly List<IDisposable> _recentCommands = [];
    private IPluginContext? _context;

    /// <summary>
    /// Cleared on deactivation only when it still refers to this instance, so a different instance
    /// set later is left in place.
    /// </summary>
    public static NotesPlugin? Current { get; private set; }

    public NotesController? Controller { get; private set; }

    /// <summary>
    /// Assigned inside the page factory, so it holds the last page the host built, or null until
    /// one is built.
    /// </summary>
    public NotesPage? Page { get; private set; }

    public Task ActivateAsync(IPluginContext context, CancellationToken cancellationToken)
    {
        _context = context;
        Current = this;
        IPluginStrings strings = context.Strings;

        context.Settings
            .Choice(
                "font",
                strings.Get("SettingFont"),
                null,
                options:
                [
                    ("sans", strings.Get("FontSans")),
                    ("mono", strings.Get("FontMono")),
                ],
                defaultValue: "mono")
            .Number("fontSize", strings.Get("SettingFontSize"), null, 8, 48, 14)
            .Toggle("wordWrap", strings.Get("SettingWordWrap"), null, true)
            .Toggle("spellCheck", strings.Get("SettingSpellCheck"), null, true)
            .Toggle("statusBar", strings.Get("SettingStatusBar"), null, true)
            .Choice(
                "startup",
                strings.Get("SettingStartup"),
                strings.Get("SettingStartupDescription"),
                options:
                [
                    ("continue", strings.Get("StartupContinue")),
                    ("fresh", strings.Get("StartupFresh")),
                ],
                defaultValue: "continue")
            .Choice(
                "lineEndings",
                strings.Get("SettingLineEndings"),
                null,
                options:
                [
                    ("crlf", strings.Get("LineEndingCrLf")),
                    ("lf", strings.Get("LineEndingLf")),
                ],
                defaultValue: "crlf");

        // Load runs before anything is registered, so Documents is already filled when the first
        // views are built and when the tab count is logged below.
        Controller = new NotesController(context);
        Controller.Load();
        // Subscribed after Load, so no handler from here runs during loading; the explicit call
        // further down builds the first set of recent commands.
        Controller.RecentChanged += (_, _) => RegisterRecentCommands();

        _registrations.Add(context.Pages.Register(new PageRegistration(
            "main",
            strings.Get("PageTitle"),
            "\uE70B",
            () => Page = new NotesPage(Controller),
            IsHome: true)));
        _registrations.Add(context.Widgets.Register(new WidgetRegistration(
            "recent",
            strings.Get("WidgetTitle"),
            () => new RecentNotesWidget(Controller))));

        _registrations.Add(context.Commands.Register(new CommandRegistration(
            "new",
            strings.Get("CommandNewNote"),
            () =>
            {
                Controller.NewDocument(reuseEmpty: false);
                OpenPage();
                return Task.CompletedTask;
            })));
        _registrations.Add(context.Commands.Register(new CommandRegistration(
            "open",
            strings.Get("CommandOpenFile"),
            async () =>
            {
                OpenPage();
                await Controller.OpenWithPickerAsync();
            })));
        _registrations.Add(context.Commands.Register(new CommandRegistration(
            "find",
            strings.Get("CommandFind"),
            () =>
            {
                OpenPage();
                Controller.RequestFind();
                return Task.CompletedTask;
            })));

        RegisterRecentCommands();
        context.Logger.LogInformation("Notes {Version} activated with {Count} tab(s)", context.Info.Version, Controller.Documents.Count);
        return Task.CompletedTask;
    }

    public Task DeactivateAsync()
    {
        // Page is detached before the controller it was constructed with is disposed.
        foreach (IDisposable registration in _recentCommands)
            registration.Dispose();
        _recentCommands.Clear();
        foreach (IDisposable registration in _registrations)
            registration.Dispose();
        _registrations.Clear();
        Page?.Detach();
        Page = null;
        Controller?.Dispose();
        Controller = null;
        _context = null;
        if (Current == this)
            Current = null;
        return Task.CompletedTask;
    }

    private void OpenPage()
    {
        _context?.Pages.Navigate("main");
    }

    private void RegisterRecentCommands()
    {
        // The handler can still fire after deactivation has nulled these fields; in that case
        // nothing is registered.
        if (_context is null || Controller is null)
            return;
        // Old registrations are disposed first, so the ids recent-0 onward can be registered
        // again.
        foreach (IDisposable registration in _recentCommands)
            registration.Dispose();
        _recentCommands.Clear();
        int index = 0;
        // Caps the list at five: with seven recent files, only the first five get commands, with
        // ids recent-0 through recent-4.
        foreach (string path in Controller.RecentFiles.Take(5))
        {
            string name = Path.GetFileName(path);
            _recentCommands.Add(_context.Commands.Register(new CommandRegistration(
                $"recent-{index++}",
                string.Format(_context.Strings.Get("CommandOpenRecent"), name),
                async () =>
                {
                    OpenPage();
                    // Checked again when the command runs, because Controller may have been nulled
                    // by deactivation since registration.
                    if (Controller is not null)
                        await Controller.OpenAsync(path);
                })));
        }
    }
}
