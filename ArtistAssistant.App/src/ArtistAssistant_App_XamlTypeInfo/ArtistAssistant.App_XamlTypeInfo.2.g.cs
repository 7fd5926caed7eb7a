#pragma warning disable 1591

namespace ArtistAssistant.App.ArtistAssistant_App_XamlTypeInfo
{
    internal partial class XamlTypeInfoProvider
    {
        private void set_101_PageLayout_IsPageTitle(global::System.Object instance, global::System.Object Value)
        {
            global::ArtistAssistant.App.Controls.PageLayout.SetIsPageTitle((global::Microsoft.UI.Xaml.DependencyObject)instance, (global::System.Boolean) Value);
        }
        private global::System.Object get_102_WidgetGridPanel_Columns(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Controls.WidgetGridPanel)instance).Columns;
        }
        private void set_102_WidgetGridPanel_Columns(global::System.Object instance, global::System.Object Value)
        {
            ((global::ArtistAssistant.App.Controls.WidgetGridPanel)instance).Columns = (global::System.Int32) Value;
        }
        private global::System.Object get_103_HomePage_ViewModel(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.HomePage)instance).ViewModel;
        }
        private global::System.Object get_104_HomePage_Cards(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.HomePage)instance).Cards;
        }
        private global::System.Object get_105_HomePage_Columns(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.HomePage)instance).Columns;
        }
        private global::System.Object get_106_PluginHostPage_ShownKind(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.PluginHostPage)instance).ShownKind;
        }
        private global::System.Object get_107_PluginHostPage_PluginView(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.PluginHostPage)instance).PluginView;
        }
        private global::System.Object get_108_PluginHostPage_HeaderView(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.PluginHostPage)instance).HeaderView;
        }
        private global::System.Object get_109_PluginHostPage_SubtitleView(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.PluginHostPage)instance).SubtitleView;
        }
        private global::System.Object get_110_PluginHostPage_PageBackground(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.PluginHostPage)instance).PageBackground;
        }
        private global::System.Object get_111_PluginHostPage_BodyPadding(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.PluginHostPage)instance).BodyPadding;
        }
        private global::System.Object get_112_PluginHostPage_GearButton(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.PluginHostPage)instance).GearButton;
        }
        private global::System.Object get_113_ItemContainer_Child(global::System.Object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ItemContainer)instance).Child;
        }
        private void set_113_ItemContainer_Child(global::System.Object instance, global::System.Object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ItemContainer)instance).Child = (global::Microsoft.UI.Xaml.UIElement) Value;
        }
        private global::System.Object get_114_SelectorBarItem_Icon(global::System.Object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.SelectorBarItem)instance).Icon;
        }
        private void set_114_SelectorBarItem_Icon(global::System.Object instance, global::System.Object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.SelectorBarItem)instance).Icon = (global::Microsoft.UI.Xaml.Controls.IconElement) Value;
        }
        private global::System.Object get_115_SelectorBarItem_Text(global::System.Object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.SelectorBarItem)instance).Text;
        }
        private void set_115_SelectorBarItem_Text(global::System.Object instance, global::System.Object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.SelectorBarItem)instance).Text = (global::System.String) Value;
        }
        private global::System.Object get_116_ItemContainer_IsSelected(global::System.Object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ItemContainer)instance).IsSelected;
        }
        private void set_116_ItemContainer_IsSelected(global::System.Object instance, global::System.Object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ItemContainer)instance).IsSelected = (global::System.Boolean) Value;
        }
        private global::System.Object get_117_SelectorBar_Items(global::System.Object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.SelectorBar)instance).Items;
        }
        private global::System.Object get_118_SelectorBar_SelectedItem(global::System.Object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.SelectorBar)instance).SelectedItem;
        }
        private void set_118_SelectorBar_SelectedItem(global::System.Object instance, global::System.Object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.SelectorBar)instance).SelectedItem = (global::Microsoft.UI.Xaml.Controls.SelectorBarItem) Value;
        }
        private global::System.Object get_119_PluginManagerPage_ViewModel(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.PluginManagerPage)instance).ViewModel;
        }
        private global::System.Object get_120_PluginManagerPage_DetailsPane(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.PluginManagerPage)instance).DetailsPane;
        }
        private global::System.Object get_121_PluginManagerPage_DetailsBesideList(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.PluginManagerPage)instance).DetailsBesideList;
        }
        private global::System.Object get_122_PluginManagerPage_View(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.PluginManagerPage)instance).View;
        }
        private global::System.Object get_123_PluginManagerPage_Cards(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.PluginManagerPage)instance).Cards;
        }
        private global::System.Object get_124_PluginManagerPage_UpdateRows(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.PluginManagerPage)instance).UpdateRows;
        }
        private global::System.Object get_125_PluginManagerPage_StoreGrid(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.PluginManagerPage)instance).StoreGrid;
        }
        private global::System.Object get_126_PluginManagerPage_UpdatesShown(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.PluginManagerPage)instance).UpdatesShown;
        }
        private global::System.Object get_127_PluginManagerPage_UpdatesTitle(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.PluginManagerPage)instance).UpdatesTitle;
        }
        private global::System.Object get_128_PluginManagerPage_UpdateAllButton(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.PluginManagerPage)instance).UpdateAllButton;
        }
        private global::System.Object get_129_PluginManagerPage_InstalledBadge(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.PluginManagerPage)instance).InstalledBadge;
        }
        private global::System.Object get_130_PluginManagerPage_InstalledTabName(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.PluginManagerPage)instance).InstalledTabName;
        }
        private global::System.Object get_131_PluginManagerPage_SkeletonShown(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.PluginManagerPage)instance).SkeletonShown;
        }
        private global::System.Object get_132_PluginManagerPage_StoreBar(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.PluginManagerPage)instance).StoreBar;
        }
        private global::System.Object get_133_PluginManagerPage_EmptyState(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.PluginManagerPage)instance).EmptyState;
        }
        private global::System.Object get_134_PluginManagerPage_GridStamp(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.PluginManagerPage)instance).GridStamp;
        }
        private global::System.Object get_135_PluginManagerPage_NotListedText(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.PluginManagerPage)instance).NotListedText;
        }
        private global::System.Object get_136_PluginManagerPage_PickOfficialShown(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.PluginManagerPage)instance).PickOfficialShown;
        }
        private global::System.Object get_137_PluginManagerPage_Refresh(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.PluginManagerPage)instance).Refresh;
        }
        private global::System.Object get_138_BreadcrumbBar_ItemTemplate(global::System.Object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.BreadcrumbBar)instance).ItemTemplate;
        }
        private void set_138_BreadcrumbBar_ItemTemplate(global::System.Object instance, global::System.Object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.BreadcrumbBar)instance).ItemTemplate = Value;
        }
        private global::System.Object get_139_BreadcrumbBar_ItemsSource(global::System.Object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.BreadcrumbBar)instance).ItemsSource;
        }
        private void set_139_BreadcrumbBar_ItemsSource(global::System.Object instance, global::System.Object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.BreadcrumbBar)instance).ItemsSource = Value;
        }
        private global::System.Object get_140_SettingsCard_Description(global::System.Object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).Description;
        }
        private void set_140_SettingsCard_Description(global::System.Object instance, global::System.Object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).Description = Value;
        }
        private global::System.Object get_141_SettingsCard_Header(global::System.Object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).Header;
        }
        private void set_141_SettingsCard_Header(global::System.Object instance, global::System.Object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).Header = Value;
        }
        private global::System.Object get_142_SettingsCard_HeaderIcon(global::System.Object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).HeaderIcon;
        }
        private void set_142_SettingsCard_HeaderIcon(global::System.Object instance, global::System.Object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).HeaderIcon = (global::Microsoft.UI.Xaml.Controls.IconElement) Value;
        }
        private global::System.Object get_143_SettingsCard_ActionIcon(global::System.Object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).ActionIcon;
        }
        private void set_143_SettingsCard_ActionIcon(global::System.Object instance, global::System.Object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).ActionIcon = (global::Microsoft.UI.Xaml.Controls.IconElement) Value;
        }
        private global::System.Object get_144_SettingsCard_ActionIconToolTip(global::System.Object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).ActionIconToolTip;
        }
        private void set_144_SettingsCard_ActionIconToolTip(global::System.Object instance, global::System.Object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).ActionIconToolTip = (global::System.String) Value;
        }
        private global::System.Object get_145_SettingsCard_IsClickEnabled(global::System.Object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).IsClickEnabled;
        }
        private void set_145_SettingsCard_IsClickEnabled(global::System.Object instance, global::System.Object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).IsClickEnabled = (global::System.Boolean) Value;
        }
        private global::System.Object get_146_SettingsCard_ContentAlignment(global::System.Object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).ContentAlignment;
        }
        private void set_146_SettingsCard_ContentAlignment(global::System.Object instance, global::System.Object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).ContentAlignment = (global::CommunityToolkit.WinUI.Controls.ContentAlignment) Value;
        }
        private global::System.Object get_147_SettingsCard_IsActionIconVisible(global::System.Object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).IsActionIconVisible;
        }
        private void set_147_SettingsCard_IsActionIconVisible(global::System.Object instance, global::System.Object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SettingsCard)instance).IsActionIconVisible = (global::System.Boolean) Value;
        }
        private global::System.Object get_148_ProgressRing_IsActive(global::System.Object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).IsActive;
        }
        private void set_148_ProgressRing_IsActive(global::System.Object instance, global::System.Object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).IsActive = (global::System.Boolean) Value;
        }
        private global::System.Object get_149_ProgressRing_IsIndeterminate(global::System.Object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).IsIndeterminate;
        }
        private void set_149_ProgressRing_IsIndeterminate(global::System.Object instance, global::System.Object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).IsIndeterminate = (global::System.Boolean) Value;
        }
        private global::System.Object get_150_ProgressRing_Maximum(global::System.Object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).Maximum;
        }
        private void set_150_ProgressRing_Maximum(global::System.Object instance, global::System.Object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).Maximum = (global::System.Double) Value;
        }
        private global::System.Object get_151_ProgressRing_Minimum(global::System.Object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).Minimum;
        }
        private void set_151_ProgressRing_Minimum(global::System.Object instance, global::System.Object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).Minimum = (global::System.Double) Value;
        }
        private global::System.Object get_152_ProgressRing_TemplateSettings(global::System.Object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).TemplateSettings;
        }
        private global::System.Object get_153_ProgressRing_Value(global::System.Object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).Value;
        }
        private void set_153_ProgressRing_Value(global::System.Object instance, global::System.Object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ProgressRing)instance).Value = (global::System.Double) Value;
        }
        private global::System.Object get_154_SegmentedItem_Icon(global::System.Object instance)
        {
            return ((global::CommunityToolkit.WinUI.Controls.SegmentedItem)instance).Icon;
        }
        private void set_154_SegmentedItem_Icon(global::System.Object instance, global::System.Object Value)
        {
            ((global::CommunityToolkit.WinUI.Controls.SegmentedItem)instance).Icon = (global::Microsoft.UI.Xaml.Controls.IconElement) Value;
        }
        private global::System.Object get_155_SettingsPage_ViewModel(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.SettingsPage)instance).ViewModel;
        }
        private global::System.Object get_156_StoreDetailPage_PluginId(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.StoreDetailPage)instance).PluginId;
        }
        private global::System.Object get_157_StoreDetailPage_PrimaryButton(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.StoreDetailPage)instance).PrimaryButton;
        }
        private global::System.Object get_158_StoreDetailPage_SecondaryButton(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.StoreDetailPage)instance).SecondaryButton;
        }
        private global::System.Object get_159_StoreDetailPage_Progress(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.StoreDetailPage)instance).Progress;
        }
        private global::System.Object get_160_StoreDetailPage_NeedsAppShown(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.StoreDetailPage)instance).NeedsAppShown;
        }
        private global::System.Object get_161_StoreDetailPage_InstalledFact(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.StoreDetailPage)instance).InstalledFact;
        }
        private global::System.Object get_162_StoreDetailPage_ScreenshotButtons(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.StoreDetailPage)instance).ScreenshotButtons;
        }
        private global::System.Object get_163_StoreDetailPage_TwoColumns(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.StoreDetailPage)instance).TwoColumns;
        }
        private global::System.Object get_164_UpgradePage_Screen(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.UpgradePage)instance).Screen;
        }
        private global::System.Object get_165_UpgradePage_TitleText(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.UpgradePage)instance).TitleText;
        }
        private global::System.Object get_166_UpgradePage_PrimaryButton(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.UpgradePage)instance).PrimaryButton;
        }
        private global::System.Object get_167_UpgradePage_Tools(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.UpgradePage)instance).Tools;
        }
        private global::System.Object get_168_UpgradePage_Selected(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.UpgradePage)instance).Selected;
        }
        private global::System.Object get_169_UpgradePage_CardPanel(global::System.Object instance)
        {
            return ((global::ArtistAssistant.App.Pages.UpgradePage)instance).CardPanel;
        }
        private global::System.Object get_170_Color_A(global::System.Object instance)
        {
            return ((global::Windows.UI.Color)instance).A;
        }
        private void set_170_Color_A(global::System.Object instance, global::System.Object Value)
        {
            global::Windows.UI.Color that = ((global::Windows.UI.Color)instance);
            that.A = (global::System.Byte) Value;
        }
        private global::System.Object get_171_Color_R(global::System.Object instance)
        {
            return ((global::Windows.UI.Color)instance).R;
        }
        private void set_171_Color_R(global::System.Object instance, global::System.Object Value)
        {
            global::Windows.UI.Color that = ((global::Windows.UI.Color)instance);
            that.R = (global::System.Byte) Value;
        }
        private global::System.Object get_172_Color_G(global::System.Object instance)
        {
            return ((global::Windows.UI.Color)instance).G;
        }
        private void set_172_Color_G(global::System.Object instance, global::System.Object Value)
        {
            global::Windows.UI.Color that = ((global::Windows.UI.Color)instance);
            that.G = (global::System.Byte) Value;
        }
        private global::System.Object get_173_Color_B(global::System.Object instance)
        {
            return ((global::Windows.UI.Color)instance).B;
        }
        private void set_173_Color_B(global::System.Object instance, global::System.Object Value)
        {
            global::Windows.UI.Color that = ((global::Windows.UI.Color)instance);
            that.B = (global::System.Byte) Value;
        }
        private global::System.Object get_174_CornerRadius_TopLeft(global::System.Object instance)
        {
            return ((global::Microsoft.UI.Xaml.CornerRadius)instance).TopLeft;
        }
        private void set_174_CornerRadius_TopLeft(global::System.Object instance, global::System.Object Value)
        {
            global::Microsoft.UI.Xaml.CornerRadius that = ((global::Microsoft.UI.Xaml.CornerRadius)instance);
            that.TopLeft = (global::System.Double) Value;
        }
        private global::System.Object get_175_CornerRadius_TopRight(global::System.Object instance)
        {
            return ((global::Microsoft.UI.Xaml.CornerRadius)instance).TopRight;
        }
        private void set_175_CornerRadius_TopRight(global::System.Object instance, global::System.Object Value)
        {
            global::Microsoft.UI.Xaml.CornerRadius that = ((global::Microsoft.UI.Xaml.CornerRadius)instance);
            that.TopRight = (global::System.Double) Value;
        }
        private global::System.Object get_176_CornerRadius_BottomRight(global::System.Object instance)
        {
            return ((global::Microsoft.UI.Xaml.CornerRadius)instance).BottomRight;
        }
        private void set_176_CornerRadius_BottomRight(global::System.Object instance, global::System.Object Value)
        {
            global::Microsoft.UI.Xaml.CornerRadius that = ((global::Microsoft.UI.Xaml.CornerRadius)instance);
            that.BottomRight = (global::System.Double) Value;
        }
        private global::System.Object get_177_CornerRadius_BottomLeft(global::System.Object instance)
        {
            return ((global::Microsoft.UI.Xaml.CornerRadius)instance).BottomLeft;
        }
        private void set_177_CornerRadius_BottomLeft(global::System.Object instance, global::System.Object Value)
        {
            global::Microsoft.UI.Xaml.CornerRadius that = ((global::Microsoft.UI.Xaml.CornerRadius)instance);
            that.BottomLeft = (global::System.Double) Value;
        }
        private global::System.Object get_178_Thickness_Left(global::System.Object instance)
        {
            return ((global::Microsoft.UI.Xaml.Thickness)instance).Left;
        }
        private void set_178_Thickness_Left(global::System.Object instance, global::System.Object Value)
        {
            global::Microsoft.UI.Xaml.Thickness that = ((global::Microsoft.UI.Xaml.Thickness)instance);
            that.Left = (global::System.Double) Value;
        }
        private global::System.Object get_179_Thickness_Top(global::System.Object instance)
        {
            return ((global::Microsoft.UI.Xaml.Thickness)instance).Top;
        }
        private void set_179_Thickness_Top(global::System.Object instance, global::System.Object Value)
        {
            global::Microsoft.UI.Xaml.Thickness that = ((global::Microsoft.UI.Xaml.Thickness)instance);
            that.Top = (global::System.Double) Value;
        }
        private global::System.Object get_180_Thickness_Right(global::System.Object instance)
        {
            return ((global::Microsoft.UI.Xaml.Thickness)instance).Right;
        }
        private void set_180_Thickness_Right(global::System.Object instance, global::System.Object Value)
        {
            global::Microsoft.UI.Xaml.Thickness that = ((global::Microsoft.UI.Xaml.Thickness)instance);
            that.Right = (global::System.Double) Value;
        }
        private global::System.Object get_181_Thickness_Bottom(global::System.Object instance)
        {
            return ((global::Microsoft.UI.Xaml.Thickness)instance).Bottom;
        }
        private void set_181_Thickness_Bottom(global::System.Object instance, global::System.Object Value)
        {
            global::Microsoft.UI.Xaml.Thickness that = ((global::Microsoft.UI.Xaml.Thickness)instance);
            that.Bottom = (global::System.Double) Value;
        }
        private global::System.Object get_182_TreeViewNode_Children(global::System.Object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TreeViewNode)instance).Children;
        }
        private global::System.Object get_183_TreeViewNode_Content(global::System.Object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TreeViewNode)instance).Content;
        }
        private void set_183_TreeViewNode_Content(global::System.Object instance, global::System.Object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TreeViewNode)instance).Content = (global::System.Object) Value;
        }
        private global::System.Object get_184_TreeViewNode_Depth(global::System.Object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TreeViewNode)instance).Depth;
        }
        private global::System.Object get_185_TreeViewNode_HasChildren(global::System.Object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TreeViewNode)instance).HasChildren;
        }
        private global::System.Object get_186_TreeViewNode_HasUnrealizedChildren(global::System.Object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TreeViewNode)instance).HasUnrealizedChildren;
        }
        private void set_186_TreeViewNode_HasUnrealizedChildren(global::System.Object instance, global::System.Object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TreeViewNode)instance).HasUnrealizedChildren = (global::System.Boolean) Value;
        }
        private global::System.Object get_187_TreeViewNode_IsExpanded(global::System.Object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TreeViewNode)instance).IsExpanded;
        }
        private void set_187_TreeViewNode_IsExpanded(global::System.Object instance, global::System.Object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.TreeViewNode)instance).IsExpanded = (global::System.Boolean) Value;
        }
        private global::System.Object get_188_TreeViewNode_Parent(global::System.Object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.TreeViewNode)instance).Parent;
        }
    }
}

#pragma warning restore 1591
