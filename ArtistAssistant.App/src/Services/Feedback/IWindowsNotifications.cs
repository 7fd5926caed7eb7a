/*
 * Wraps Windows system notifications: registration, showing a record with or without sound, a
 * still-running notice, launch activation handling and an invoked event.
 */
using ArtistAssistant.Core.Notifications;
using System;

namespace ArtistAssistant.App.Services.Feedback;

public interface IWindowsNotifications
{
    void Register();
    void Show(NotificationRecord record, bool withSound);
    void ShowStillRunning();
    void HandleLaunchActivation();
    event EventHandler<WindowsNotificationInvokedEventArgs> Invoked;
}
