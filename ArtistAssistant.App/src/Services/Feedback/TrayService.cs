/*
 * Creates the notification-area icon with a menu to open the window, toggle do-not-disturb and
 * safe mode, and quit, then keeps its image, tooltip and toggle checks in step with the badge and
 * settings services. Update runs once during Create and again on every Changed event from either
 * service. If anything in Create throws, the error is logged and no tray icon appears.
 */
using System.Drawing;
using CommunityToolkit.Mvvm.Input;
using H.NotifyIcon;
using Microsoft.Extensions.Logging;
using Microsoft.UI.Xaml.Controls;

namespace ArtistAssistant.App.Services.Feedback;

public sealed class TrayService : IDisposable
{
	private readonly ISettingsService _settings;
	private readonly BadgeService _badges;
	private readonly ILogger<TrayService> _logger;
	private TaskbarIcon? _icon;
	private ToggleMenuFlyoutItem? _dnd;
	private ToggleMenuFlyoutItem? _safeMode;

	public TrayService(ISettingsService settings, BadgeService badges, ILogger<TrayService> logger)
	{
		_settings = settings;
		_badges = badges;
		_logger = logger;
	}

	// Which asset the icon was created from.
	public string? CurrentIconFile { get; private set; }
	public string? CurrentTooltip => _icon?.ToolTipText;

	public void Create(Action showWindow, Action quit)
	{
		try
		{
			// The toggles only flip the stored setting; their checked state comes back from the
			// settings in Update, so the menu shows the stored value.
			_dnd = new ToggleMenuFlyoutItem { Text = Loc.Get("Tray_DoNotDisturb"), Command = new RelayCommand(() => _settings.Update(s => s.Notifications.DoNotDisturb = !s.Notifications.DoNotDisturb)) };
			_safeMode = new ToggleMenuFlyoutItem { Text = Loc.Get("Tray_SafeMode"), Command = new RelayCommand(() => _settings.Update(s => s.Plugins.SafeMode = !s.Plugins.SafeMode)) };
			var flyout = new MenuFlyout();
			flyout.Items.Add(new MenuFlyoutItem { Text = Loc.Get("Tray_Open"), Command = new RelayCommand(showWindow) });
			flyout.Items.Add(_dnd);
			flyout.Items.Add(_safeMode);
			flyout.Items.Add(new MenuFlyoutSeparator());
			flyout.Items.Add(new MenuFlyoutItem { Text = Loc.Get("Tray_Quit"), Command = new RelayCommand(quit) });
			_icon = new TaskbarIcon
			{
				ContextMenuMode = H.NotifyIcon.ContextMenuMode.PopupMenu,
				ContextFlyout = flyout,
				LeftClickCommand = new RelayCommand(showWindow),
				NoLeftClickDelay = true,
			};
			Update();
			_icon.ForceCreate(false);

			// These handlers are attached only after the icon was built, so an exception earlier
			// in Create skips them.
			_badges.Changed += (_, _) => Update();
			_settings.Changed += (_, _) => Update();
		}
		catch (Exception ex)
		{
			_logger.LogError(ex, "Tray icon unavailable");
		}
	}

	private void Update()
	{
		if (_icon is null) return;
		var badge = _badges.Tray;
		// The Icon object is rebuilt only when the badge's file changes; tooltip and checks are
		// reapplied on every call.
		if (badge.IconFile != CurrentIconFile)
		{
			_icon.Icon = new Icon(Path.Combine(AppContext.BaseDirectory, "Assets", "Tray", badge.IconFile));
			CurrentIconFile = badge.IconFile;
		}
		_icon.ToolTipText = badge.Tooltip;
		if (_dnd is not null) _dnd.IsChecked = _settings.Current.Notifications.DoNotDisturb;
		if (_safeMode is not null) _safeMode.IsChecked = _settings.Current.Plugins.SafeMode;
	}

	public void Dispose()
	{
		_icon?.Dispose();
		_icon = null;
	}
}
