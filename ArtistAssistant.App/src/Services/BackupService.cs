/*
 * Backs up and restores the app's settings and plugin data through file pickers tied to the main
 * window. ExportAsync and ImportAsync only pick a path and pass it to ExportToAsync or
 * ImportFromAsync, which can also be called directly with a path. Export writes a settings
 * snapshot on a worker thread. Import reads the archive, asks for confirmation, stages plugin
 * data, and only then replaces the settings. File and archive errors of the caught kinds are
 * logged and shown in an error dialog, and the method returns false.
 */
using ArtistAssistant.App.Services.Feedback;
using ArtistAssistant.Core;
using ArtistAssistant.Core.Backup;
using ArtistAssistant.Core.Settings;
using ArtistAssistant.Sdk;
using Microsoft.Extensions.Logging;
using Microsoft.Windows.Storage.Pickers;

namespace ArtistAssistant.App.Services;

/// <summary>Settings' backup buttons over Core's BackupArchive. An import restores the settings at once and
/// stages the plugins' data, which App moves into place at the next start (before any plugin runs).</summary>
public sealed class BackupService(AppPaths paths, ISettingsService settings, IFeedbackService feedback,
    Lazy<IAppWindow> window, ILogger<BackupService> logger)
{
    public async Task ExportAsync()
    {
        var picker = new FileSavePicker(window.Value.WindowId)
        {
            SuggestedFileName = $"Artist Assistant {DateTime.Now:yyyy-MM-dd}",
        };
        picker.FileTypeChoices.Add(Loc.Get("Backup_FileType"), [BackupArchive.Extension]);
        // A cancelled picker yields null, so nothing happens.
        if ((await picker.PickSaveFileAsync())?.Path is { } file)
            await ExportToAsync(file);
    }

    public async Task ImportAsync()
    {
        var picker = new FileOpenPicker(window.Value.WindowId);
        picker.FileTypeFilter.Add(BackupArchive.Extension);
        if ((await picker.PickSingleFileAsync())?.Path is { } file)
            await ImportFromAsync(file);
    }

    /// <summary>Writes the backup the picker chose a place for.</summary>
    public async Task<bool> ExportToAsync(string file)
    {
        // The snapshot is taken here, before Task.Run, so the worker thread reads this object
        // rather than settings.Current.
        var snapshot = SettingsStore.Clone(settings.Current)!;
        // Only IO and access errors are turned into a dialog and false; any other exception
        // reaches the caller.
        try
        {
            await Task.Run(() => BackupArchive.Export(paths, snapshot, file, AppInfo.Version, logger));
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            logger.LogError(ex, "Backup export to {File} failed", file);
            await StandardDialogs.ShowErrorAsync(feedback, Loc.Get("Backup_ExportFailed_Title"),
                Loc.Get("Backup_ExportFailed_Body"), ex.Message);
            return false;
        }
        feedback.Toast(Severity.Success, Loc.Get("Backup_Exported_Title"), Path.GetFileName(file));
        return true;
    }

    /// <summary>Reads the backup, asks before replacing anything, then restores it.</summary>
    public async Task<bool> ImportFromAsync(string file)
    {
        BackupContents contents;
        try
        {
            contents = (await Task.Run(() => BackupArchive.Read(file)))!;
        }
        catch (Exception ex) when (ex is BackupException or IOException or UnauthorizedAccessException)
        {
            logger.LogWarning(ex, "Backup {File} can't be read", file);
            // Only a BackupException whose Problem is Damaged gets the damaged text; NotABackup,
            // IO and access errors all get the not-a-backup text.
            var key = ex is BackupException { Problem: BackupProblem.Damaged } ? "Backup_Damaged_Body" : "Backup_NotABackup_Body";
            await StandardDialogs.ShowErrorAsync(feedback, Loc.Get("Backup_ImportFailed_Title"), Loc.Get(key), ex.Message);
            return false;
        }

        // The dialog shows when the backup was made, which app version made it, and how many
        // plugins it holds, so the person can judge it before anything is replaced.
        var answer = await feedback.ShowDialogAsync(new DialogSpec(Loc.Get("Backup_Import_Title"),
            Loc.Format("Backup_Import_Body", contents.Created.LocalDateTime, contents.AppVersion, contents.PluginIds.Count),
            [
                new DialogButton("cancel", Loc.Get("Dialog_Cancel")),
                new DialogButton("import", Loc.Get("Backup_Import_Confirm"), DialogButtonKind.Primary),
            ]));
        // Any button id other than "import" stops the import here, before plugin data or settings
        // are touched.
        if (answer.ButtonId != "import") return false;

        bool staged;
        try
        {
            // Plugin data is staged before the settings are restored, so a staging failure returns
            // false with the current settings unchanged.
            staged = await Task.Run(() => BackupArchive.StagePluginData(file, paths));
        }
        catch (Exception ex) when (ex is BackupException or IOException or UnauthorizedAccessException)
        {
            logger.LogError(ex, "Backup {File}: plugin data couldn't be staged", file);
            await StandardDialogs.ShowErrorAsync(feedback, Loc.Get("Backup_ImportFailed_Title"),
                Loc.Get("Backup_Damaged_Body"), ex.Message);
            return false;
        }

        settings.Update(s => s.RestoreFrom(contents.Settings));
        logger.LogInformation("Backup {File} restored; plugin data staged: {Staged}", file, staged);
        // Staged plugin data needs a restart, so a restart banner is shown instead of the success
        // toast.
        if (staged) feedback.ShowBanner(BannerKind.RestartRequired);
        else feedback.Toast(Severity.Success, Loc.Get("Backup_Imported_Title"));
        return true;
    }
}
