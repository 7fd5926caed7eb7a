/*
 * Sends Windows app notifications for notification records and for a still-running notice, and
 * turns clicks on them into the Invoked event. Register captures the calling thread's dispatcher,
 * hooks NotificationInvoked and registers the app; until registration succeeds, Send drops every
 * notification. Clicks while running are queued onto the captured dispatcher, so if Register ran
 * on a thread without one they are dropped. A launch caused by a click goes through
 * HandleLaunchActivation instead; both paths read the action and id arguments and raise Invoked.
 */
using System.IO;
using ArtistAssistant.Core.Notifications;
using Microsoft.Extensions.Logging;
using Microsoft.UI.Dispatching;
using Microsoft.Windows.AppLifecycle;
using Microsoft.Windows.AppNotifications;
using Microsoft.Windows.AppNotifications.Builder;

namespace ArtistAssistant.App.Services.Feedback;

/// <summary>
/// Action is null when the notification body rather than a button was clicked; NotificationId is
/// null when the id is absent or not a valid Guid.
/// </summary>
public sealed class WindowsNotificationInvokedEventArgs(string? action, Guid? notificationId) : EventArgs
{
	public string? Action { get; } = action;
	public Guid? NotificationId { get; } = notificationId;
}

public sealed class WindowsNotifications : IWindowsNotifications
{
	private readonly ILogger<WindowsNotifications> _logger;
	private DispatcherQueue? _dispatcher;
	private bool _registered;

	public WindowsNotifications(ILogger<WindowsNotifications> logger) => _logger = logger;

	public event EventHandler<WindowsNotificationInvokedEventArgs>? Invoked;

	public int ShownCount { get; private set; }
	public bool IsRegistered => _registered;

	public void Register()
	{
		_dispatcher = DispatcherQueue.GetForCurrentThread();
		var manager = AppNotificationManager.Default;
		manager.NotificationInvoked += OnInvoked;
		try
		{
			manager.Register(Loc.Get("App_Name"), new Uri(Path.Combine(AppContext.BaseDirectory, "Assets", "AppIcon.png")));
			_registered = true;
		}
		catch (Exception ex)
		{
			_logger.LogError(ex, "Windows notifications unavailable");
		}
	}

	public void Show(NotificationRecord record, bool withSound)
	{
		var builder = new AppNotificationBuilder()
			.AddArgument("id", record.Id.ToString())
			.AddText(record.Title);
		// A null or empty message adds no second text line.
		if (!string.IsNullOrEmpty(record.Message)) builder.AddText(record.Message);
		Send(builder, record.Id, withSound);
	}

	public void ShowStillRunning()
	{
		var builder = new AppNotificationBuilder()
			.AddText(Loc.Get("WinNotif_StillRunning_Title"))
			.AddText(Loc.Get("WinNotif_StillRunning_Message"));
		Send(builder, null, withSound: false);
	}

	public void HandleLaunchActivation()
	{
		var args = AppInstance.GetCurrent().GetActivatedEventArgs();
		if (args.Kind == ExtendedActivationKind.AppNotification && args.Data is AppNotificationActivatedEventArgs toast)
			Raise(toast);
	}

	private void Send(AppNotificationBuilder builder, Guid? id, bool withSound)
	{
		if (!_registered) return;
		var open = new AppNotificationButton(Loc.Get("WinNotif_Open")).AddArgument("action", "open");
		var dismiss = new AppNotificationButton(Loc.Get("WinNotif_Dismiss")).AddArgument("action", "dismiss");
		// Both buttons carry the record id as well, so a button click maps back to the same record
		// as a body click; the still-running notice has none.
		if (id is { } idValue)
		{
			open.AddArgument("id", idValue.ToString());
			dismiss.AddArgument("id", idValue.ToString());
		}
		builder.AddButton(open).AddButton(dismiss);
		if (!withSound) builder.MuteAudio();
		try
		{
			AppNotificationManager.Default.Show(builder.BuildNotification());
			// Counts only notifications that Show accepted without throwing.
			ShownCount++;
		}
		catch (Exception ex)
		{
			_logger.LogError(ex, "Couldn't show a Windows notification");
		}
	}

	private void OnInvoked(AppNotificationManager sender, AppNotificationActivatedEventArgs args) =>
		_dispatcher?.TryEnqueue(() => Raise(args));

	private void Raise(AppNotificationActivatedEventArgs args)
	{
		args.Arguments.TryGetValue("action", out var action);
		// A missing or malformed id gives null rather than failing the click.
		Guid? id = args.Arguments.TryGetValue("id", out var idText) && Guid.TryParse(idText, out var parsed) ? parsed : null;
		Raise(action, id);
	}

	private void Raise(string? action, Guid? id)
	{
		// A null action is logged as "body", matching a click on the notification itself.
		_logger.LogInformation("Windows notification invoked (action {Action})", action ?? "body");
		Invoked?.Invoke(this, new WindowsNotificationInvokedEventArgs(action, id));
	}
}
