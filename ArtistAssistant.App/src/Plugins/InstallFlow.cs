using ArtistAssistant.App.Controls;
using ArtistAssistant.App.Services;
using ArtistAssistant.App.Services.Feedback;
using ArtistAssistant.Core.Plugins;
using ArtistAssistant.Sdk;
using Microsoft.Extensions.Logging;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.Windows.Storage.Pickers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ArtistAssistant.App.Plugins;

/// <summary>
/// The receiving end of an .aaplugin file, wherever it came from.
///
/// Every entry point (file picker, opening a file, the in-app store) converges here with
/// a path or a package in hand, and this is where the install dialog appears.
///
/// One install at a time. A request that arrives while a dialog from this class is on
/// screen is turned away as cancelled.
/// </summary>
public sealed class InstallFlow
{
    /// <summary>The extension Windows associates, and the only one the picker offers.</summary>
    public const string FileExtension = ".aaplugin";

    private readonly PluginHost host;
    private readonly FeedbackService feedback;
    private readonly ISettingsService settings;
    private readonly Lazy<IAppWindow> window;
    private readonly ILogger<InstallFlow> logger;

    public InstallFlow(
        PluginHost host,
        FeedbackService feedback,
        ISettingsService settings,
        Lazy<IAppWindow> window,
        ILogger<InstallFlow> logger)
    {
        this.host = host;
        this.feedback = feedback;
        this.settings = settings;
        this.window = window;
        this.logger = logger;
    }

    /// <summary>True while a dialog from this class is on screen.</summary>
    public bool IsRunning { get; private set; }

    public event EventHandler<InstallFlowResult>? Finished;

    /// <summary>Open a file picker, then run the flow on what was picked.</summary>
    public async Task PickAndInstallAsync()
    {
        FileOpenPicker picker = new(window.Value.WindowId);
        picker.FileTypeFilter.Add(FileExtension);
        PickFileResult file = await picker.PickSingleFileAsync();
        // A dismissed picker gives no path, so nothing runs and Finished is not raised.
        if (file?.Path is string path)
            await InstallAsync(path);
    }

    /// <summary>Run the flow on a file that already exists somewhere.</summary>
    public async Task<InstallFlowResult> InstallAsync(string path)
    {
        // A request turned away here returns before the try, so it logs nothing and does not raise
        // Finished; only the install already on screen reports.
        if (IsRunning)
            return InstallFlowResult.Cancelled;

        IsRunning = true;
        // Starts as Cancelled so the finally block always has a value to log and report, whichever
        // way the try is left.
        InstallFlowResult outcome = InstallFlowResult.Cancelled;
        try
        {
            outcome = await RunAsync(path);
            return outcome;
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Install flow failed for {Path}", path);
            outcome = InstallFlowResult.Failed;
            return outcome;
        }
        finally
        {
            // Cleared before Finished is raised, so a handler can start another install straight
            // away without being turned away.
            IsRunning = false;
            logger.LogInformation("Install of {File}: {Outcome}", Path.GetFileName(path), outcome);
            Finished?.Invoke(this, outcome);
        }
    }

    // ─── The flow ────────────────────────────────────────────────────────

    private async Task<InstallFlowResult> RunAsync(string path)
    {
        using CancellationTokenSource cancel = new();
        // The window is resolved only when a flow runs, not when this class is constructed.
        IAppWindow shell = window.Value;

        // Open on "reading", because reading is the slow part and the person just asked
        // for this. The dialog is already where the consent is going to be, so when the
        // reading finishes it changes in place instead of closing and a second one opening.
        DialogSession session = await shell.OpenDialogAsync(new DialogSpec(
            Title: Loc.Get("Install_ReadingTitle"),
            Content: Reading(),
            AllowEscape: true,
            Buttons:
            [
                new DialogButton("cancel", Loc.Get("Dialog_Cancel"),
                    DialogButtonKind.Normal, true, cancel.Cancel),
            ]));

        PluginPackage package;
        InstallPlan plan;
        try
        {
            // The check ignores case, so ".AAPLUGIN" passes. Any other extension is reported as
            // NotAPlugin before the reader opens the file.
            if (!Path.GetExtension(path).Equals(FileExtension, StringComparison.OrdinalIgnoreCase))
                throw new PackageException(PackageProblem.NotAPlugin,
                    Path.GetFileName(path) + " isn't an .aaplugin file.");

            // The reader is blocking, so it runs off the UI thread.
            package = await Task.Run(
                () => PluginPackageReader.Read(path, host.Trusted, host.HostSdkVersion, cancel.Token),
                cancel.Token);

            // The person may have closed the dialog while the reader was running. In that case the
            // result is Cancelled and no plan is made.
            if (session.IsClosed) return InstallFlowResult.Cancelled;
            plan = host.Catalog.Plan(package);
        }
        catch (OperationCanceledException)
        {
            // The Cancel button on the reading dialog cancels this token, and either the reader or
            // Task.Run throws here.
            return InstallFlowResult.Cancelled;
        }
        catch (PackageException ex)
        {
            // Explained here, not in a log. This is the one paragraph about *this file*.
            if (session.IsClosed) return InstallFlowResult.Cancelled;
            session.Update(new DialogSpec(
                Title: Loc.Get("Install_InvalidTitle"),
                Body: ReasonText(ex),
                Buttons:
                [
                    new DialogButton("ok", Loc.Get("Dialog_OK"),
                        DialogButtonKind.Primary, true),
                ]));
            // Waits until the person dismisses the explanation. IsRunning stays true until then,
            // so no second dialog can open on top.
            await session.Completion;
            return InstallFlowResult.Invalid;
        }

        // Checked again because the dialog can close between the catch blocks and here.
        if (session.IsClosed) return InstallFlowResult.Cancelled;
        return await AskAndInstallAsync(session, package, plan, newPermissions: null, source: null);
    }

    /// <summary>
    /// Install a plugin that came from the in-app store rather than a file.
    ///
    /// The bytes have been read, so this is everything <see cref="AskAndInstallAsync"/> needs
    /// and none of the picking. What the store adds is the permissions a <i>new version</i>
    /// asks for beyond the ones the installed one already has: the consent dialog is for
    /// those, and an update that asks for nothing new installs without one.
    /// </summary>
    public async Task<InstallFlowResult> InstallFromStoreAsync(
        PluginPackage package, IReadOnlyList<string> newPermissions)
    {
        // Same rule as InstallAsync: a store request made while a dialog is open is turned away
        // and does not raise Finished.
        if (IsRunning) return InstallFlowResult.Cancelled;

        IsRunning = true;
        InstallFlowResult outcome = InstallFlowResult.Cancelled;
        try
        {
            InstallPlan plan = host.Catalog.Plan(package);

            // An update with nothing new behind it changes nothing about what the plugin
            // is allowed to do, so it does not need a dialog.
            //
            // A first install and a change to permissions keep the consent step.
            if (plan.Kind == InstallKind.Update && newPermissions.Count == 0)
            {
                // This path has no dialog and no progress reporting, and the install cannot be
                // cancelled once it starts.
                InstallOutcome done = await host.InstallAsync(
                    plan, progress: null, CancellationToken.None, source: "store");

                // The restart flag alone decides which success value is returned.
                outcome = done.RestartRequired
                    ? InstallFlowResult.UpdatedAfterRestart
                    : InstallFlowResult.Installed;
                return outcome;
            }

            // Opens with only the name as its title. AskAndInstallAsync replaces the whole spec
            // before anything waits on the person.
            DialogSession session = await window.Value.OpenDialogAsync(new DialogSpec(
                Title: package.Manifest.Name,
                Body: null!,
                AllowEscape: true));

            outcome = await AskAndInstallAsync(session, package, plan, newPermissions, source: "store");
            return outcome;
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Store install of {Id} failed", package.Manifest.Id);
            outcome = InstallFlowResult.Failed;
            return outcome;
        }
        finally
        {
            IsRunning = false;
            logger.LogInformation("Store install of {Id} {Version}: {Outcome}",
                package.Manifest.Id, package.Manifest.Version, outcome);
            Finished?.Invoke(this, outcome);
        }
    }

    /// <summary>
    /// The consent, the install, and the changing of the dialog between them: everything
    /// that happens to a <i>verified</i> package, from either entry point above.
    /// </summary>
    private async Task<InstallFlowResult> AskAndInstallAsync(
        DialogSession session, PluginPackage package, InstallPlan plan,
        IReadOnlyList<string>? newPermissions, string? source)
    {
        PluginManifest manifest = package.Manifest;

        // A file with no publishing key behind it, on a machine that has turned that off.
        if (!package.IsSigned && !settings.Current.Plugins.AllowUnsigned)
        {
            // This is shown instead of consent for an unsigned package when the setting is off. It
            // returns Blocked whichever button is pressed.
            session.Update(new DialogSpec(
                Title: Loc.Get("Install_BlockedTitle"),
                Content: Blocked(),
                Buttons:
                [
                    new DialogButton("cancel", Loc.Get("Dialog_Cancel"), DialogButtonKind.Normal, true),
                    new DialogButton("settings", Loc.Get("Install_OpenSettings"),
                        DialogButtonKind.Primary, true,
                        () => window.Value.NavigateTo("settings")),
                ]));
            await session.Completion;
            return InstallFlowResult.Blocked;
        }

        // TrySetResult lets the first answer win. That answer is either a button or the session
        // closing. Anything that comes after it is ignored.
        TaskCompletionSource<bool> proceed = new();
        void Proceed(bool go) => proceed.TrySetResult(go);

        DialogButton cancel = new("cancel", Loc.Get("Dialog_Cancel"),
            DialogButtonKind.Normal, true, () => Proceed(false));

        // SameVersion and Blocked return without asking. Every other kind falls through to wait on
        // proceed.
        switch (plan.Kind)
        {
            case InstallKind.SameVersion:
                // So a same-version file does not get installed silently.
                session.Update(new DialogSpec(
                    Title: Loc.Format("Install_UpdateTitle", manifest.Name),
                    Body: Loc.Get("Install_SameVersion"),
                    Buttons: [new DialogButton("ok", Loc.Get("Dialog_OK"),
                        DialogButtonKind.Primary, true)]));
                await session.Completion;
                return InstallFlowResult.AlreadyInstalled;

            // newPermissions is null for packages that come from a file, so a file update always
            // takes the plain version-change branch below.
            case InstallKind.Update when newPermissions is not null && newPermissions.Count > 0:
                // The one case worth a dialog of its own: the new version asks for something
                // the old one did not.
                session.Update(new DialogSpec(
                    Title: Loc.Format("Install_UpdateTitle", manifest.Name),
                    Content: Consent(package, newPermissions),
                    Buttons:
                    [
                        cancel,
                        new DialogButton("update", Loc.Get("Install_Update"),
                            DialogButtonKind.Primary, false, () => Proceed(true)),
                    ]));
                break;

            case InstallKind.Update:
                // Existing is expected here, because an Update plan is always an update to an
                // installed plugin.
                session.Update(new DialogSpec(
                    Title: Loc.Format("Install_UpdateTitle", manifest.Name),
                    Body: Loc.Format("Install_VersionChange",
                        plan.Existing!.State.Version, manifest.Version),
                    Buttons:
                    [
                        cancel,
                        new DialogButton("update", Loc.Get("Install_Update"),
                            DialogButtonKind.Primary, false, () => Proceed(true)),
                    ],
                    Content: SignatureBox(package)));
                break;

            case InstallKind.Downgrade:
                // Allowed, with a warning.
                session.Update(new DialogSpec(
                    Title: Loc.Format("Install_UpdateTitle", manifest.Name),
                    Body: Loc.Format("Install_VersionChange",
                        plan.Existing!.State.Version, manifest.Version),
                    Buttons:
                    [
                        cancel,
                        new DialogButton("anyway", Loc.Get("Install_InstallAnyway"),
                            DialogButtonKind.Primary, false, () => Proceed(true)),
                    ],
                    Content: Stack(
                        Box(Severity.Warning, Loc.Get("Install_Older")),
                        SignatureBox(package))));
                break;

            default:
                // A first install.
                session.Update(new DialogSpec(
                    Title: Loc.Format("Install_ConsentTitle", manifest.Name),
                    Content: Consent(package),
                    Buttons:
                    [
                        cancel,
                        new DialogButton("install", Loc.Get("Install_Install"),
                            DialogButtonKind.Primary, false, () => Proceed(true)),
                    ]));
                break;
        }

        // Cancel/Esc completes the session, and must not strand this method waiting.
        _ = session.Completion.ContinueWith(_ => proceed.TrySetResult(false),
            TaskScheduler.FromCurrentSynchronizationContext());

        // The dialog can close in the same moment a button sets true, so a closed session counts
        // as Cancelled even when the answer was yes.
        if (!await proceed.Task || session.IsClosed)
            return InstallFlowResult.Cancelled;

        // The copy and the preflight.
        ProgressBar bar = new() { Minimum = 0, Maximum = 100 };
        // The percent text and the bar are kept in locals so SetProgress can change them in place
        // while the same dialog stays open.
        TextBlock percent = new()
        {
            Text = Loc.Format("Install_Percent", 0),
            Foreground = (Brush)Application.Current.Resources["AATextSecondaryBrush"],
            FontSize = 13,
        };

        Grid header = new()
        {
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = new(1, GridUnitType.Star) },
                new ColumnDefinition { Width = GridLength.Auto },
            },
        };
        header.Children.Add(new TextBlock
        {
            Text = Loc.Get("Install_InstallingBody"),
            Foreground = (Brush)Application.Current.Resources["AATextSecondaryBrush"],
            FontSize = 13,
            TextWrapping = TextWrapping.Wrap,
        });
        Grid.SetColumn(percent, 1);
        header.Children.Add(percent);

        // Not cancellable while copying, so Esc cannot close the dialog partway through an
        // install.
        session.Update(new DialogSpec(
            Title: Loc.Format("Install_InstallingTitle", manifest.Name),
            Content: Stack(header, bar),
            AllowEscape: false,
            Buttons:
            [
                new DialogButton("cancel", Loc.Get("Dialog_Cancel"), DialogButtonKind.Normal, true, null, true),
            ]));

        InstallOutcome result;
        try
        {
            // Progress<double> posts each report back on the context it was created on, so
            // SetProgress runs on the UI thread. Host progress fills 0–90%. For example, 0.5 from
            // the host shows as 45%.
            IProgress<double> progress = new Progress<double>(
                f => SetProgress(f * 0.9)); // the last tenth is the preflight
            // CancellationToken.None: once the person has agreed, the install runs to its end.
            result = await host.InstallAsync(plan, progress, CancellationToken.None, source);
            // Covers the last tenth at once. The host reports nothing for the preflight.
            SetProgress(1);
            // A short pause so 100% is actually visible before the dialog closes.
            await Task.Delay(150);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException
            or PackageException or InvalidDataException)
        {
            // Only these four exception types are explained in the dialog. Any other exception
            // goes up to the entry point's catch and is reported as Failed without a dialog.
            logger.LogError(ex, "Installing {Id} failed", manifest.Id);
            session.Update(new DialogSpec(
                Title: Loc.Get("Install_InvalidTitle"),
                Body: Loc.Get("Install_Reason_CopyFailed"),
                Details: ex.GetType().Name + ": " + ex.Message,
                Buttons: [new DialogButton("ok", Loc.Get("Dialog_OK"),
                    DialogButtonKind.Primary, true)]));
            await session.Completion;
            return InstallFlowResult.Failed;
        }
        catch
        {
            // Any other exception still goes up as Failed, but the installing dialog is closed first.
            session.Close("failed");
            throw;
        }

        // Closed and awaited before the toast, so the toast never appears while the dialog is
        // still on screen.
        session.Close("done");
        await session.Completion;

        // No toast when a restart is required. The plugin is not running yet, so there are no
        // pages to open.
        if (!result.RestartRequired)
        {
            // Captured outside the lambda so the toast action keeps this runtime after the method
            // returns.
            PluginRuntime runtime = result.Runtime!;
            feedback.Toast(
                Severity.Success,
                Loc.Format("Toast_PluginInstalled_Title", manifest.Name),
                Loc.Get("Toast_PluginInstalled_Message"),
                new FeedbackAction(Loc.Get("Toast_PluginInstalled_Action"),
                    Run: () =>
                    {
                        // Goes to the first page that appears in navigation. A plugin with none
                        // opens on its own settings.
                        PluginPage? first = runtime.Pages.FirstOrDefault(p => p.Registration.ShowInNavigation);
                        window.Value.NavigateTo(first?.HostKey ?? PluginKeys.Settings(runtime.Id));
                        return Task.CompletedTask;
                    }));
        }

        return result.RestartRequired
            ? InstallFlowResult.UpdatedAfterRestart
            : InstallFlowResult.Installed;

        // ProgressBar is 0 to 100.
        void SetProgress(double fraction)
        {
            // Clamped so a report slightly outside 0–1 cannot push the bar past its range. The
            // cast truncates, so 99.7 shows as 99.
            double value = Math.Clamp(fraction * 100, 0, 100);
            bar.Value = value;
            percent.Text = Loc.Format("Install_Percent", (int)value);
        }
    }

    // ─── What the dialog says ────────────────────────────────────────────

    private static string ReasonText(PackageException ex) => ex.Problem switch
    {
        PackageProblem.NotAPlugin => Loc.Get("Install_Reason_NotAPlugin"),
        PackageProblem.NeedsNewerApp => Loc.Get("Plugin_Reason_NeedsNewerApp"),
        PackageProblem.MissingDependency => Loc.Format("Plugin_Reason_MissingDependency",
            ex.DependencyName ?? "", ex.DependencyVersion ?? ""),
        PackageProblem.AssemblyNameInUse => Loc.Get("Install_Reason_AssemblyNameInUse"),
        _ => Loc.Get("Install_Reason_Damaged"),
    };

    private static UIElement Reading()
    {
        TextBlock text = new()
        {
            Text = Loc.Get("Install_ReadingBody"),
            Foreground = (Brush)Application.Current.Resources["AATextSecondaryBrush"],
            TextWrapping = TextWrapping.Wrap,
        };
        // An indeterminate bar, because the reader reports no progress.
        return Stack(text, new ProgressBar { IsIndeterminate = true });
    }

    private static UIElement Blocked() => Stack(
        Box(Severity.Error, Loc.Get("Install_BlockedInfo")),
        new TextBlock
        {
            Text = Loc.Get("Install_BlockedBody"),
            TextWrapping = TextWrapping.Wrap,
            LineHeight = 21,
            Foreground = (Brush)Application.Current.Resources["AATextSecondaryBrush"],
        });

    /// <summary>
    /// What is being asked of the user, in plain terms and with who is asking at the top,
    /// because "do you trust this person" is the question and it has to be about a name.
    /// </summary>
    private static UIElement Consent(PluginPackage package, IReadOnlyList<string>? newPermissions = null)
    {
        PluginManifest manifest = package.Manifest;
        ResourceDictionary resources = Application.Current.Resources;

        // A plain glyph, no card behind it. The plugin's own mark when it shipped one.
        StackPanel who = new() { Orientation = Orientation.Horizontal, Spacing = 12 };
        // The tile is given the signing state as well as the icon, so an unsigned package looks
        // different before any text is read.
        who.Children.Add(PluginTile.Create(package.IsSigned, size: 44, icon: package.Icon));
        StackPanel whoText = new() { Spacing = 2, VerticalAlignment = VerticalAlignment.Center };
        whoText.Children.Add(new TextBlock { Text = manifest.Name, FontWeight = FontWeights.SemiBold, TextWrapping = TextWrapping.Wrap });
        whoText.Children.Add(new TextBlock
        {
            Text = Loc.Format("Plugin_VersionAuthor", manifest.Version, manifest.Author),
            Style = (Style)resources["AASubtitleCaptionStyle"],
            TextWrapping = TextWrapping.Wrap,
        });
        who.Children.Add(whoText);

        StackPanel access = new() { Spacing = 6, Padding = new(4, 0, 0, 0) };
        foreach (string line in PermissionText.ConsentLines(Array.Empty<string>()))
            access.Children.Add(new TextBlock
            {
                Text = "· " + line, FontSize = 13, TextWrapping = TextWrapping.Wrap,
            });

        // In the order they were asked for. A new one is marked: this dialog exists to
        // change a decision the person already made, and a list that does not show which
        // lines are in question makes them decide on the whole again.
        foreach (string permission in manifest.Permissions)
        {
            TextBlock line = new()
            {
                Text = "· " + PermissionText.Line(permission),
                FontSize = 13, TextWrapping = TextWrapping.Wrap,
                VerticalAlignment = VerticalAlignment.Center,
            };

            // This is an exact string match against the manifest's permission names. With no list,
            // no line is marked new.
            if (newPermissions is null || !newPermissions.Contains(permission))
            {
                access.Children.Add(line);
                continue;
            }

            StackPanel row = new() { Orientation = Orientation.Horizontal, Spacing = 8 };
            row.Children.Add(line);
            row.Children.Add(new Border
            {
                Background = (Brush)resources["AAInfoBackgroundBrush"],
                CornerRadius = new(10),
                Padding = new(8, 0, 8, 0),
                Height = 20,
                VerticalAlignment = VerticalAlignment.Center,
                Child = new TextBlock
                {
                    Text = Loc.Get("Install_NewPermission"),
                    FontSize = 11,
                    FontWeight = FontWeights.SemiBold,
                    Foreground = (Brush)resources["AATagInfoTextBrush"],
                    VerticalAlignment = VerticalAlignment.Center,
                },
            });
            // The badge is separate text, so the row gets one combined name and a screen reader
            // reads the permission and its "new" mark together.
            AutomationProperties.SetName(row, PermissionText.Line(permission) + ", " + Loc.Get("Install_NewPermission"));
            access.Children.Add(row);
        }

        return Stack(
            who,
            SignatureBox(package),
            new TextBlock
            {
                Text = Loc.Get("Install_ItWillBeAbleTo"),
                FontSize = 13,
                FontWeight = FontWeights.SemiBold,
                Foreground = (Brush)resources["AATextSecondaryBrush"],
            },
            access);
    }

    /// <summary>
    /// Who is asking: the publisher when the package is signed, a warning when it is not.
    /// </summary>
    private static UIElement SignatureBox(PluginPackage package)
    {
        TrustedPublisher? by = package.SignedBy;

        // A null SignedBy is what makes the package count as unsigned here. The warning then takes
        // the place of a publisher name.
        return by is null
            ? Box(Severity.Warning, Loc.Get("Install_Unsigned"))
            : Box(Severity.Success, Loc.Format("Install_SignedBy", by.Publisher));
    }

    /// <summary>
    /// A severity-tinted note, usable inside a dialog's content.
    /// </summary>
    internal static UIElement Box(Severity severity, string text)
    {
        ResourceDictionary r = Application.Current.Resources;
        // Only the background and border tokens are used. The other two values are ignored.
        var (_, background, border, _) = SeverityMap.Tokens(severity);

        Grid grid = new() { ColumnSpacing = 10 };
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new(1, GridUnitType.Star) });

        grid.Children.Add(new Controls.SeverityIcon
        {
            Severity = severity,
            Size = 16,
            VerticalAlignment = VerticalAlignment.Top,
            Margin = new(0, 1, 0, 0),
        });

        TextBlock label = new() { Text = text, FontSize = 13, TextWrapping = TextWrapping.Wrap };
        Grid.SetColumn(label, 1);
        grid.Children.Add(label);

        return new Border
        {
            Background = (Brush)r[background],
            BorderBrush = (Brush)r[border],
            BorderThickness = new(1),
            CornerRadius = (CornerRadius)r["AASettingsCardCornerRadius"],
            Padding = new(12, 10, 12, 10),
            Child = grid,
        };
    }

    private static StackPanel Stack(params UIElement[] children)
    {
        // All dialog content shares this spacing. Nested stacks repeat the same 14.
        StackPanel panel = new() { Spacing = 14 };
        foreach (UIElement child in children) panel.Children.Add(child);
        return panel;
    }
}
