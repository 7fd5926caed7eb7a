// Stands in for TaskbarIcon and ContextMenuMode from H.NotifyIcon.WinUI (not served here; used off Windows only).
using System.Drawing;
using System.Windows.Input;
using Microsoft.UI.Xaml;

namespace H.NotifyIcon;

public enum ContextMenuMode
{
    PopupMenu,
}

public partial class TaskbarIcon : FrameworkElement, IDisposable
{
    public ContextMenuMode ContextMenuMode { get; set; }
    public ICommand? LeftClickCommand { get; set; }
    public bool NoLeftClickDelay { get; set; }
    public Icon? Icon { get; set; }
    public string? ToolTipText { get; set; }

    // Without the real package there is no tray icon to create.
    public void ForceCreate(bool enablesEfficiencyMode) =>
        throw new PlatformNotSupportedException("The tray icon needs H.NotifyIcon.WinUI.");

    public void Dispose() { }
}
