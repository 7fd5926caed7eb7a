// Stands in for SettingsCard from CommunityToolkit.WinUI.Controls.SettingsControls (not served here; used off Windows only).
using Microsoft.UI.Xaml.Controls.Primitives;

namespace CommunityToolkit.WinUI.Controls;

public partial class SettingsCard : ButtonBase
{
    public object? Header { get; set; }
    public object? Description { get; set; }
}
