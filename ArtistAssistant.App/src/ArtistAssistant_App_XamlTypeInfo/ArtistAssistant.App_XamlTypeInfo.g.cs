#pragma warning disable 1591
namespace ArtistAssistant.App.ArtistAssistant_App_XamlTypeInfo
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal partial class XamlTypeInfoProvider
    {
        private global::System.Collections.Generic.List<global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider> _otherProviders;
        private global::System.Collections.Generic.List<global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider> OtherProviders
        {
           get
           {
                if (_otherProviders is null)
                {
                    _otherProviders = new() { new global::Microsoft.UI.Xaml.XamlTypeInfo.XamlControlsXamlMetaDataProvider(), new global::CommunityToolkit.WinUI.Controls.SegmentedRns.CommunityToolkit_WinUI_Controls_Segmented_XamlTypeInfo.XamlMetaDataProvider(), new global::CommunityToolkit.WinUI.Controls.SettingsControlsRns.CommunityToolkit_WinUI_Controls_SettingsControls_XamlTypeInfo.XamlMetaDataProvider() };


                }

                return _otherProviders;
           }
        }

        private global::Microsoft.UI.Xaml.Markup.IXamlType CheckOtherMetadataProvidersForName(string typeName)
        {
            global::Microsoft.UI.Xaml.Markup.IXamlType xamlType = null;
            global::Microsoft.UI.Xaml.Markup.IXamlType foundXamlType = null;

            
                foreach (global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider xmp in OtherProviders)
                {
                    xamlType = xmp.GetXamlType(typeName);
                    if (xamlType != null)
                    {
                        if (xamlType.IsConstructible)
                        {
                            return xamlType;
                        }
                        else
                        {
                            foundXamlType = xamlType;
                        }
                    }
                }
                return foundXamlType;

        }

        private global::Microsoft.UI.Xaml.Markup.IXamlType CheckOtherMetadataProvidersForType(global::System.Type type)
        {
            global::Microsoft.UI.Xaml.Markup.IXamlType xamlType = null;
            global::Microsoft.UI.Xaml.Markup.IXamlType foundXamlType = null;

            
                foreach (global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider xmp in OtherProviders)
                {
                    xamlType = xmp.GetXamlType(type);
                    if (xamlType != null)
                    {
                        if (xamlType.IsConstructible)
                        {
                            return xamlType;
                        }
                        else
                        {
                            foundXamlType = xamlType;
                        }
                    }
                }
                return foundXamlType;

        }

        private object get_0_XamlControlsResources_UseCompactResources(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.XamlControlsResources)instance).UseCompactResources;
        }

        private void set_0_XamlControlsResources_UseCompactResources(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.XamlControlsResources)instance).UseCompactResources = (global::System.Boolean)Value;
        }
        private object get_1_SeverityIcon_Severity(object instance)
        {
            return ((global::ArtistAssistant.App.Controls.SeverityIcon)instance).Severity;
        }

        private void set_1_SeverityIcon_Severity(object instance, object Value)
        {
            ((global::ArtistAssistant.App.Controls.SeverityIcon)instance).Severity = (global::ArtistAssistant.Sdk.Severity)Value;
        }
        private object get_2_SeverityIcon_Size(object instance)
        {
            return ((global::ArtistAssistant.App.Controls.SeverityIcon)instance).Size;
        }

        private void set_2_SeverityIcon_Size(object instance, object Value)
        {
            ((global::ArtistAssistant.App.Controls.SeverityIcon)instance).Size = (global::System.Double)Value;
        }
        private object get_3_NotificationCenter_VisibleItemCount(object instance)
        {
            return ((global::ArtistAssistant.App.Controls.NotificationCenter)instance).VisibleItemCount;
        }
        private object get_4_NavigationView_PaneDisplayMode(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).PaneDisplayMode;
        }

        private void set_4_NavigationView_PaneDisplayMode(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).PaneDisplayMode = (global::Microsoft.UI.Xaml.Controls.NavigationViewPaneDisplayMode)Value;
        }
        private object get_5_NavigationView_CompactModeThresholdWidth(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).CompactModeThresholdWidth;
        }

        private void set_5_NavigationView_CompactModeThresholdWidth(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).CompactModeThresholdWidth = (global::System.Double)Value;
        }
        private object get_6_NavigationView_ExpandedModeThresholdWidth(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).ExpandedModeThresholdWidth;
        }

        private void set_6_NavigationView_ExpandedModeThresholdWidth(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).ExpandedModeThresholdWidth = (global::System.Double)Value;
        }
        private object get_7_NavigationView_OpenPaneLength(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).OpenPaneLength;
        }

        private void set_7_NavigationView_OpenPaneLength(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).OpenPaneLength = (global::System.Double)Value;
        }
        private object get_8_NavigationView_CompactPaneLength(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).CompactPaneLength;
        }

        private void set_8_NavigationView_CompactPaneLength(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).CompactPaneLength = (global::System.Double)Value;
        }
        private object get_9_NavigationView_IsBackButtonVisible(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).IsBackButtonVisible;
        }

        private void set_9_NavigationView_IsBackButtonVisible(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).IsBackButtonVisible = (global::Microsoft.UI.Xaml.Controls.NavigationViewBackButtonVisible)Value;
        }
        private object get_10_NavigationView_IsPaneToggleButtonVisible(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).IsPaneToggleButtonVisible;
        }

        private void set_10_NavigationView_IsPaneToggleButtonVisible(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).IsPaneToggleButtonVisible = (global::System.Boolean)Value;
        }
        private object get_11_NavigationView_IsSettingsVisible(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).IsSettingsVisible;
        }

        private void set_11_NavigationView_IsSettingsVisible(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).IsSettingsVisible = (global::System.Boolean)Value;
        }
        private object get_12_NavigationView_IsTitleBarAutoPaddingEnabled(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).IsTitleBarAutoPaddingEnabled;
        }

        private void set_12_NavigationView_IsTitleBarAutoPaddingEnabled(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).IsTitleBarAutoPaddingEnabled = (global::System.Boolean)Value;
        }
        private object get_13_NavigationView_AlwaysShowHeader(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).AlwaysShowHeader;
        }

        private void set_13_NavigationView_AlwaysShowHeader(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).AlwaysShowHeader = (global::System.Boolean)Value;
        }
        private object get_14_NavigationView_SelectionFollowsFocus(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).SelectionFollowsFocus;
        }

        private void set_14_NavigationView_SelectionFollowsFocus(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).SelectionFollowsFocus = (global::Microsoft.UI.Xaml.Controls.NavigationViewSelectionFollowsFocus)Value;
        }
        private object get_15_NavigationView_MenuItems(object instance)
        {
            return (global::System.Collections.Generic.IList<object>)((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).MenuItems;
        }

        private object get_16_NavigationView_FooterMenuItems(object instance)
        {
            return (global::System.Collections.Generic.IList<object>)((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).FooterMenuItems;
        }

        private object get_17_NavigationView_AutoSuggestBox(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).AutoSuggestBox;
        }

        private void set_17_NavigationView_AutoSuggestBox(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).AutoSuggestBox = (global::Microsoft.UI.Xaml.Controls.AutoSuggestBox)Value;
        }
        private object get_18_NavigationView_ContentOverlay(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).ContentOverlay;
        }

        private void set_18_NavigationView_ContentOverlay(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).ContentOverlay = (global::Microsoft.UI.Xaml.UIElement)Value;
        }
        private object get_19_NavigationView_DisplayMode(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).DisplayMode;
        }

        private object get_20_NavigationView_FooterMenuItemsSource(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).FooterMenuItemsSource;
        }

        private void set_20_NavigationView_FooterMenuItemsSource(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).FooterMenuItemsSource = (global::System.Object)Value;
        }
        private object get_21_NavigationView_Header(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).Header;
        }

        private void set_21_NavigationView_Header(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).Header = (global::System.Object)Value;
        }
        private object get_22_NavigationView_HeaderTemplate(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).HeaderTemplate;
        }

        private void set_22_NavigationView_HeaderTemplate(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).HeaderTemplate = (global::Microsoft.UI.Xaml.DataTemplate)Value;
        }
        private object get_23_NavigationView_IsBackEnabled(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).IsBackEnabled;
        }

        private void set_23_NavigationView_IsBackEnabled(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).IsBackEnabled = (global::System.Boolean)Value;
        }
        private object get_24_NavigationView_IsPaneOpen(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).IsPaneOpen;
        }

        private void set_24_NavigationView_IsPaneOpen(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).IsPaneOpen = (global::System.Boolean)Value;
        }
        private object get_25_NavigationView_IsPaneVisible(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).IsPaneVisible;
        }

        private void set_25_NavigationView_IsPaneVisible(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).IsPaneVisible = (global::System.Boolean)Value;
        }
        private object get_26_NavigationView_MenuItemContainerStyle(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).MenuItemContainerStyle;
        }

        private void set_26_NavigationView_MenuItemContainerStyle(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).MenuItemContainerStyle = (global::Microsoft.UI.Xaml.Style)Value;
        }
        private object get_27_NavigationView_MenuItemContainerStyleSelector(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).MenuItemContainerStyleSelector;
        }

        private void set_27_NavigationView_MenuItemContainerStyleSelector(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).MenuItemContainerStyleSelector = (global::Microsoft.UI.Xaml.Controls.StyleSelector)Value;
        }
        private object get_28_NavigationView_MenuItemTemplate(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).MenuItemTemplate;
        }

        private void set_28_NavigationView_MenuItemTemplate(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).MenuItemTemplate = (global::Microsoft.UI.Xaml.DataTemplate)Value;
        }
        private object get_29_NavigationView_MenuItemTemplateSelector(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).MenuItemTemplateSelector;
        }

        private void set_29_NavigationView_MenuItemTemplateSelector(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).MenuItemTemplateSelector = (global::Microsoft.UI.Xaml.Controls.DataTemplateSelector)Value;
        }
        private object get_30_NavigationView_MenuItemsSource(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).MenuItemsSource;
        }

        private void set_30_NavigationView_MenuItemsSource(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).MenuItemsSource = (global::System.Object)Value;
        }
        private object get_31_NavigationView_OverflowLabelMode(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).OverflowLabelMode;
        }

        private void set_31_NavigationView_OverflowLabelMode(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).OverflowLabelMode = (global::Microsoft.UI.Xaml.Controls.NavigationViewOverflowLabelMode)Value;
        }
        private object get_32_NavigationView_PaneCustomContent(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).PaneCustomContent;
        }

        private void set_32_NavigationView_PaneCustomContent(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).PaneCustomContent = (global::Microsoft.UI.Xaml.UIElement)Value;
        }
        private object get_33_NavigationView_PaneFooter(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).PaneFooter;
        }

        private void set_33_NavigationView_PaneFooter(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).PaneFooter = (global::Microsoft.UI.Xaml.UIElement)Value;
        }
        private object get_34_NavigationView_PaneHeader(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).PaneHeader;
        }

        private void set_34_NavigationView_PaneHeader(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).PaneHeader = (global::Microsoft.UI.Xaml.UIElement)Value;
        }
        private object get_35_NavigationView_PaneTitle(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).PaneTitle;
        }

        private void set_35_NavigationView_PaneTitle(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).PaneTitle = (global::System.String)Value;
        }
        private object get_36_NavigationView_PaneToggleButtonStyle(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).PaneToggleButtonStyle;
        }

        private void set_36_NavigationView_PaneToggleButtonStyle(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).PaneToggleButtonStyle = (global::Microsoft.UI.Xaml.Style)Value;
        }
        private object get_37_NavigationView_SelectedItem(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).SelectedItem;
        }

        private void set_37_NavigationView_SelectedItem(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).SelectedItem = (global::System.Object)Value;
        }
        private object get_38_NavigationView_SettingsItem(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).SettingsItem;
        }

        private object get_39_NavigationView_ShoulderNavigationEnabled(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).ShoulderNavigationEnabled;
        }

        private void set_39_NavigationView_ShoulderNavigationEnabled(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).ShoulderNavigationEnabled = (global::Microsoft.UI.Xaml.Controls.NavigationViewShoulderNavigationEnabled)Value;
        }
        private object get_40_NavigationView_TemplateSettings(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationView)instance).TemplateSettings;
        }
        private object get_41_CommandPalette_IsOpen(object instance)
        {
            return ((global::ArtistAssistant.App.Controls.CommandPalette)instance).IsOpen;
        }
        private object get_42_CommandPalette_ShownCommands(object instance)
        {
            return ((global::ArtistAssistant.App.Controls.CommandPalette)instance).ShownCommands;
        }
        private object get_43_CommandPalette_SelectedIndex(object instance)
        {
            return ((global::ArtistAssistant.App.Controls.CommandPalette)instance).SelectedIndex;
        }
        private object get_44_CommandPalette_Query(object instance)
        {
            return ((global::ArtistAssistant.App.Controls.CommandPalette)instance).Query;
        }
        private object get_45_CommandPalette_CommandSource(object instance)
        {
            return ((global::ArtistAssistant.App.Controls.CommandPalette)instance).CommandSource;
        }

        private void set_45_CommandPalette_CommandSource(object instance, object Value)
        {
            ((global::ArtistAssistant.App.Controls.CommandPalette)instance).CommandSource = (global::System.Func<global::System.Collections.Generic.List<global::ArtistAssistant.App.Controls.PaletteCommand>>)Value;
        }
        private object get_46_ToastHost_Cards(object instance)
        {
            return ((global::ArtistAssistant.App.Controls.ToastHost)instance).Cards;
        }
        private object get_47_ProgressBar_IsIndeterminate(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ProgressBar)instance).IsIndeterminate;
        }

        private void set_47_ProgressBar_IsIndeterminate(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ProgressBar)instance).IsIndeterminate = (global::System.Boolean)Value;
        }
        private object get_48_ProgressBar_ShowError(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ProgressBar)instance).ShowError;
        }

        private void set_48_ProgressBar_ShowError(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ProgressBar)instance).ShowError = (global::System.Boolean)Value;
        }
        private object get_49_ProgressBar_ShowPaused(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ProgressBar)instance).ShowPaused;
        }

        private void set_49_ProgressBar_ShowPaused(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.ProgressBar)instance).ShowPaused = (global::System.Boolean)Value;
        }
        private object get_50_ProgressBar_TemplateSettings(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.ProgressBar)instance).TemplateSettings;
        }
        private object get_51_NavigationViewItem_Icon(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance).Icon;
        }

        private void set_51_NavigationViewItem_Icon(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance).Icon = (global::Microsoft.UI.Xaml.Controls.IconElement)Value;
        }
        private object get_52_NavigationViewItem_SelectsOnInvoked(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance).SelectsOnInvoked;
        }

        private void set_52_NavigationViewItem_SelectsOnInvoked(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance).SelectsOnInvoked = (global::System.Boolean)Value;
        }
        private object get_53_NavigationViewItem_CompactPaneLength(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance).CompactPaneLength;
        }

        private object get_54_NavigationViewItem_HasUnrealizedChildren(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance).HasUnrealizedChildren;
        }

        private void set_54_NavigationViewItem_HasUnrealizedChildren(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance).HasUnrealizedChildren = (global::System.Boolean)Value;
        }
        private object get_55_NavigationViewItem_InfoBadge(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance).InfoBadge;
        }

        private void set_55_NavigationViewItem_InfoBadge(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance).InfoBadge = (global::Microsoft.UI.Xaml.Controls.InfoBadge)Value;
        }
        private object get_56_NavigationViewItem_IsChildSelected(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance).IsChildSelected;
        }

        private void set_56_NavigationViewItem_IsChildSelected(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance).IsChildSelected = (global::System.Boolean)Value;
        }
        private object get_57_NavigationViewItem_IsExpanded(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance).IsExpanded;
        }

        private void set_57_NavigationViewItem_IsExpanded(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance).IsExpanded = (global::System.Boolean)Value;
        }
        private object get_58_NavigationViewItem_MenuItems(object instance)
        {
            return (global::System.Collections.Generic.IList<object>)((global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance).MenuItems;
        }

        private object get_59_NavigationViewItem_MenuItemsSource(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance).MenuItemsSource;
        }

        private void set_59_NavigationViewItem_MenuItemsSource(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance).MenuItemsSource = (global::System.Object)Value;
        }
        private object get_60_NavigationViewItemBase_IsSelected(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.NavigationViewItemBase)instance).IsSelected;
        }

        private void set_60_NavigationViewItemBase_IsSelected(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.NavigationViewItemBase)instance).IsSelected = (global::System.Boolean)Value;
        }
        private object get_61_InfoBadge_IconSource(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.InfoBadge)instance).IconSource;
        }

        private void set_61_InfoBadge_IconSource(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.InfoBadge)instance).IconSource = (global::Microsoft.UI.Xaml.Controls.IconSource)Value;
        }
        private object get_62_InfoBadge_TemplateSettings(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.InfoBadge)instance).TemplateSettings;
        }
        private object get_63_InfoBadge_Value(object instance)
        {
            return ((global::Microsoft.UI.Xaml.Controls.InfoBadge)instance).Value;
        }

        private void set_63_InfoBadge_Value(object instance, object Value)
        {
            ((global::Microsoft.UI.Xaml.Controls.InfoBadge)instance).Value = (global::System.Int32)Value;
        }
        private object get_64_KeyCaps_Keys(object instance)
        {
            return ((global::ArtistAssistant.App.Controls.KeyCaps)instance).Keys;
        }

        private void set_64_KeyCaps_Keys(object instance, object Value)
        {
            ((global::ArtistAssistant.App.Controls.KeyCaps)instance).Keys = (global::System.String)Value;
        }
        private object get_65_MainWindow_IsCenterOpen(object instance)
        {
            return ((global::ArtistAssistant.App.MainWindow)instance).IsCenterOpen;
        }
        private object get_66_MainWindow_ToastLayer(object instance)
        {
            return ((global::ArtistAssistant.App.MainWindow)instance).ToastLayer;
        }
        private object get_67_MainWindow_CenterPanel(object instance)
        {
            return ((global::ArtistAssistant.App.MainWindow)instance).CenterPanel;
        }
        private object get_68_MainWindow_BannerLayer(object instance)
        {
            return ((global::ArtistAssistant.App.MainWindow)instance).BannerLayer;
        }
        private object get_69_MainWindow_InfoBarLayer(object instance)
        {
            return ((global::ArtistAssistant.App.MainWindow)instance).InfoBarLayer;
        }
        private object get_70_MainWindow_Dialogs(object instance)
        {
            return ((global::ArtistAssistant.App.MainWindow)instance).Dialogs;
        }
        private object get_71_MainWindow_Tray(object instance)
        {
            return ((global::ArtistAssistant.App.MainWindow)instance).Tray;
        }
        private object get_72_MainWindow_PluginManagerDot(object instance)
        {
            return ((global::ArtistAssistant.App.MainWindow)instance).PluginManagerDot;
        }
        private object get_73_MainWindow_PluginManagerNavItem(object instance)
        {
            return ((global::ArtistAssistant.App.MainWindow)instance).PluginManagerNavItem;
        }
        private object get_74_MainWindow_IsVisibleToUser(object instance)
        {
            return ((global::ArtistAssistant.App.MainWindow)instance).IsVisibleToUser;
        }
        private object get_75_MainWindow_WindowId(object instance)
        {
            return ((global::ArtistAssistant.App.MainWindow)instance).WindowId;
        }
        private object get_76_MainWindow_IsShellReady(object instance)
        {
            return ((global::ArtistAssistant.App.MainWindow)instance).IsShellReady;
        }
        private object get_77_MainWindow_IsStartupDone(object instance)
        {
            return ((global::ArtistAssistant.App.MainWindow)instance).IsStartupDone;
        }
        private object get_78_MainWindow_IsFirstRunActive(object instance)
        {
            return ((global::ArtistAssistant.App.MainWindow)instance).IsFirstRunActive;
        }
        private object get_79_MainWindow_Upgrade(object instance)
        {
            return ((global::ArtistAssistant.App.MainWindow)instance).Upgrade;
        }
        private object get_80_MainWindow_IsSplashVisible(object instance)
        {
            return ((global::ArtistAssistant.App.MainWindow)instance).IsSplashVisible;
        }
        private object get_81_MainWindow_SplashStatusText(object instance)
        {
            return ((global::ArtistAssistant.App.MainWindow)instance).SplashStatusText;
        }
        private object get_82_MainWindow_FirstRun(object instance)
        {
            return ((global::ArtistAssistant.App.MainWindow)instance).FirstRun;
        }
        private object get_83_MainWindow_SplashShownThisStartup(object instance)
        {
            return ((global::ArtistAssistant.App.MainWindow)instance).SplashShownThisStartup;
        }
        private object get_84_MainWindow_StartupSurface(object instance)
        {
            return ((global::ArtistAssistant.App.MainWindow)instance).StartupSurface;
        }
        private object get_85_MainWindow_CurrentDialogCompletion(object instance)
        {
            return ((global::ArtistAssistant.App.MainWindow)instance).CurrentDialogCompletion;
        }
        private object get_86_MainWindow_Plugins(object instance)
        {
            return ((global::ArtistAssistant.App.MainWindow)instance).Plugins;
        }
        private object get_87_MainWindow_PluginNavItemsList(object instance)
        {
            return ((global::ArtistAssistant.App.MainWindow)instance).PluginNavItemsList;
        }
        private object get_88_MainWindow_AddPluginItemVisible(object instance)
        {
            return ((global::ArtistAssistant.App.MainWindow)instance).AddPluginItemVisible;
        }
        private object get_89_MainWindow_CommandPalette(object instance)
        {
            return ((global::ArtistAssistant.App.MainWindow)instance).CommandPalette;
        }
        private object get_90_MainWindow_IsFullScreen(object instance)
        {
            return ((global::ArtistAssistant.App.MainWindow)instance).IsFullScreen;
        }
        private object get_91_MainWindow_CaptionInsetWidth(object instance)
        {
            return ((global::ArtistAssistant.App.MainWindow)instance).CaptionInsetWidth;
        }
        private object get_92_FlowPanel_Spacing(object instance)
        {
            return ((global::ArtistAssistant.App.Controls.FlowPanel)instance).Spacing;
        }

        private void set_92_FlowPanel_Spacing(object instance, object Value)
        {
            ((global::ArtistAssistant.App.Controls.FlowPanel)instance).Spacing = (global::System.Double)Value;
        }
        private object get_93_FlowPanel_RowSpacing(object instance)
        {
            return ((global::ArtistAssistant.App.Controls.FlowPanel)instance).RowSpacing;
        }

        private void set_93_FlowPanel_RowSpacing(object instance, object Value)
        {
            ((global::ArtistAssistant.App.Controls.FlowPanel)instance).RowSpacing = (global::System.Double)Value;
        }
        private object get_94_FlowPanel_RowAlignment(object instance)
        {
            return ((global::ArtistAssistant.App.Controls.FlowPanel)instance).RowAlignment;
        }

        private void set_94_FlowPanel_RowAlignment(object instance, object Value)
        {
            ((global::ArtistAssistant.App.Controls.FlowPanel)instance).RowAlignment = (global::Microsoft.UI.Xaml.HorizontalAlignment)Value;
        }
        private object get_95_AccentPicker_SwatchSize(object instance)
        {
            return ((global::ArtistAssistant.App.Controls.AccentPicker)instance).SwatchSize;
        }

        private void set_95_AccentPicker_SwatchSize(object instance, object Value)
        {
            ((global::ArtistAssistant.App.Controls.AccentPicker)instance).SwatchSize = (global::System.Double)Value;
        }
        private object get_96_AccentPicker_SelectedIndex(object instance)
        {
            return ((global::ArtistAssistant.App.Controls.AccentPicker)instance).SelectedIndex;
        }

        private void set_96_AccentPicker_SelectedIndex(object instance, object Value)
        {
            ((global::ArtistAssistant.App.Controls.AccentPicker)instance).SelectedIndex = (global::System.Int32)Value;
        }
        private object get_97_FirstRunPage_Step(object instance)
        {
            return ((global::ArtistAssistant.App.Pages.FirstRunPage)instance).Step;
        }
        private object get_98_BreakpointTrigger_Max(object instance)
        {
            return ((global::ArtistAssistant.App.Controls.BreakpointTrigger)instance).Max;
        }

        private void set_98_BreakpointTrigger_Max(object instance, object Value)
        {
            ((global::ArtistAssistant.App.Controls.BreakpointTrigger)instance).Max = (global::ArtistAssistant.Sdk.Breakpoint)Value;
        }
        private object get_99_BreakpointTrigger_Min(object instance)
        {
            return ((global::ArtistAssistant.App.Controls.BreakpointTrigger)instance).Min;
        }

        private void set_99_BreakpointTrigger_Min(object instance, object Value)
        {
            ((global::ArtistAssistant.App.Controls.BreakpointTrigger)instance).Min = (global::ArtistAssistant.Sdk.Breakpoint)Value;
        }
        private object get_100_PageLayout_Padding(object instance)
        {
            return global::ArtistAssistant.App.Controls.PageLayout.GetPadding((global::Microsoft.UI.Xaml.DependencyObject)instance);
        }

        private void set_100_PageLayout_Padding(object instance, object Value)
        {
            global::ArtistAssistant.App.Controls.PageLayout.SetPadding((global::Microsoft.UI.Xaml.DependencyObject)instance, (global::ArtistAssistant.App.Controls.PagePadding)Value);
        }
        private object get_101_PageLayout_IsPageTitle(object instance)
        {
            return global::ArtistAssistant.App.Controls.PageLayout.GetIsPageTitle((global::Microsoft.UI.Xaml.DependencyObject)instance);
        }
    }
}

    #pragma warning restore 1591
