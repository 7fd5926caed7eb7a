/*
 * Shows an overlay icon on the window's taskbar button through the shell's ITaskbarList3 COM
 * interface. Attach must run first to bind the window handle and create the interface; if that
 * fails, Set returns without doing anything. Icons are loaded at small-icon size from the app's
 * Assets/TaskbarOverlay folder and cached by file name until Dispose clears the overlay and
 * destroys them.
 */
using Microsoft.Extensions.Logging;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.UI.Shell;
using Windows.Win32.UI.WindowsAndMessaging;

namespace ArtistAssistant.App.Services.Feedback;

public sealed class TaskbarOverlay : IDisposable
{
	private readonly ILogger<TaskbarOverlay> _logger;
	private readonly Dictionary<string, HICON> _icons = [];
	private ITaskbarList3? _taskbar;
	private HWND _hwnd;
	private string? _current;

	public TaskbarOverlay(ILogger<TaskbarOverlay> logger) => _logger = logger;

	public string? Current => _current;

	public void Attach(nint hwnd)
	{
		_hwnd = new HWND(hwnd);
		try
		{
			_taskbar = (ITaskbarList3)new TaskbarList();
			_taskbar.HrInit();
		}
		catch (Exception ex)
		{
			_logger.LogError(ex, "Taskbar overlay unavailable");
			_taskbar = null;
		}
	}

	public unsafe void Set(string? iconFile, string description, bool force = false)
	{
		// Setting the file already shown is skipped unless force is true, which is how Dispose
		// still clears it.
		if (_taskbar is null || !force && iconFile == _current)
			return;
		try
		{
			var icon = iconFile is null ? HICON.Null : Load(iconFile);
			fixed (char* desc = description)
				_taskbar.SetOverlayIcon(_hwnd, icon, desc);
			_current = iconFile;
		}
		catch (Exception ex)
		{
			_logger.LogDebug(ex, "SetOverlayIcon failed");
		}
	}

	private HICON Load(string file)
	{
		if (_icons.TryGetValue(file, out var cached))
			return cached;
		var size = PInvoke.GetSystemMetrics(SYSTEM_METRICS_INDEX.SM_CXSMICON);
		var path = Path.Combine(AppContext.BaseDirectory, "Assets", "TaskbarOverlay", file);
		var handle = PInvoke.LoadImage(null, path, GDI_IMAGE_TYPE.IMAGE_ICON, size, size, IMAGE_FLAGS.LR_LOADFROMFILE);
		var icon = new HICON(handle.DangerousGetHandle());
		// Marking the handle invalid stops the SafeHandle from freeing the icon; the cache owns it
		// until Dispose calls DestroyIcon.
		handle.SetHandleAsInvalid();
		_icons[file] = icon;
		return icon;
	}

	public void Dispose()
	{
		Set(null, "", force: true);
		foreach (var icon in _icons.Values)
			PInvoke.DestroyIcon(icon);
		_icons.Clear();
	}
}
