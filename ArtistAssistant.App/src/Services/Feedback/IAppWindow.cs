/*
 * Abstracts the main window for services. It covers showing and activating the window, navigating
 * by page key, showing or opening dialogs, reaching the notification center, restarting or
 * quitting for an update, and reporting whether startup is done.
 */
using ArtistAssistant.App.Controls;
using Microsoft.UI;
using System.Threading.Tasks;

namespace ArtistAssistant.App.Services.Feedback;

public interface IAppWindow
{
    bool IsVisibleToUser { get; }
    void ShowAndActivate();
    void OpenNotificationCenter();
    void NavigateTo(string pageKey);
    Task<DialogResult> ShowDialogAsync(DialogSpec spec);
    Task<DialogSession> OpenDialogAsync(DialogSpec spec);
    WindowId WindowId { get; }
    void RestartApp();
    void QuitForUpdate();
    bool IsStartupDone { get; }
}
