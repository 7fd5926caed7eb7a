// Stands in for Segmented and SegmentedItem from CommunityToolkit.WinUI.Controls.Segmented (not served here; used off Windows only).
using Microsoft.UI.Xaml.Controls;

namespace CommunityToolkit.WinUI.Controls;

public partial class Segmented : ListViewBase;

public partial class SegmentedItem : ListViewItem;
