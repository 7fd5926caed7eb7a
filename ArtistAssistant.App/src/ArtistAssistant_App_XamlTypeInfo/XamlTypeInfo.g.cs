#pragma warning disable 1591

namespace ArtistAssistant.App.ArtistAssistant_App_XamlTypeInfo
{
    using global::System;

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal partial class XamlTypeInfoProvider
    {
        private Microsoft.UI.Xaml.Markup.IXamlMember CreateXamlMember(string longMemberName)
        {
            global::Microsoft.UI.Xaml.Markup.XamlMember xamlMember = null;

            switch (longMemberName)
            {
                case  "Microsoft.UI.Xaml.Controls.XamlControlsResources.UseCompactResources":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.XamlControlsResources");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "UseCompactResources","Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_0_XamlControlsResources_UseCompactResources);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_0_XamlControlsResources_UseCompactResources);
                    break;
                }
                case  "ArtistAssistant.App.Controls.SeverityIcon.Severity":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Controls.SeverityIcon");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Severity","ArtistAssistant.Sdk.Severity");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_1_SeverityIcon_Severity);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_1_SeverityIcon_Severity);
                    break;
                }
                case  "ArtistAssistant.App.Controls.SeverityIcon.Size":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Controls.SeverityIcon");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Size","Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_2_SeverityIcon_Size);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_2_SeverityIcon_Size);
                    break;
                }
                case  "ArtistAssistant.App.Controls.NotificationCenter.VisibleItemCount":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Controls.NotificationCenter");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "VisibleItemCount","Int32");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_3_NotificationCenter_VisibleItemCount);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationView.PaneDisplayMode":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "PaneDisplayMode","Microsoft.UI.Xaml.Controls.NavigationViewPaneDisplayMode");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_4_NavigationView_PaneDisplayMode);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_4_NavigationView_PaneDisplayMode);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationView.CompactModeThresholdWidth":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "CompactModeThresholdWidth","Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_5_NavigationView_CompactModeThresholdWidth);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_5_NavigationView_CompactModeThresholdWidth);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationView.ExpandedModeThresholdWidth":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "ExpandedModeThresholdWidth","Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_6_NavigationView_ExpandedModeThresholdWidth);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_6_NavigationView_ExpandedModeThresholdWidth);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationView.OpenPaneLength":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "OpenPaneLength","Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_7_NavigationView_OpenPaneLength);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_7_NavigationView_OpenPaneLength);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationView.CompactPaneLength":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "CompactPaneLength","Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_8_NavigationView_CompactPaneLength);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_8_NavigationView_CompactPaneLength);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationView.IsBackButtonVisible":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "IsBackButtonVisible","Microsoft.UI.Xaml.Controls.NavigationViewBackButtonVisible");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_9_NavigationView_IsBackButtonVisible);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_9_NavigationView_IsBackButtonVisible);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationView.IsPaneToggleButtonVisible":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "IsPaneToggleButtonVisible","Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_10_NavigationView_IsPaneToggleButtonVisible);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_10_NavigationView_IsPaneToggleButtonVisible);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationView.IsSettingsVisible":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "IsSettingsVisible","Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_11_NavigationView_IsSettingsVisible);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_11_NavigationView_IsSettingsVisible);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationView.IsTitleBarAutoPaddingEnabled":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "IsTitleBarAutoPaddingEnabled","Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_12_NavigationView_IsTitleBarAutoPaddingEnabled);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_12_NavigationView_IsTitleBarAutoPaddingEnabled);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationView.AlwaysShowHeader":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "AlwaysShowHeader","Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_13_NavigationView_AlwaysShowHeader);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_13_NavigationView_AlwaysShowHeader);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationView.SelectionFollowsFocus":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "SelectionFollowsFocus","Microsoft.UI.Xaml.Controls.NavigationViewSelectionFollowsFocus");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_14_NavigationView_SelectionFollowsFocus);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_14_NavigationView_SelectionFollowsFocus);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationView.MenuItems":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "MenuItems","System.Collections.Generic.IList`1<Object>");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_15_NavigationView_MenuItems);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationView.FooterMenuItems":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "FooterMenuItems","System.Collections.Generic.IList`1<Object>");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_16_NavigationView_FooterMenuItems);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationView.AutoSuggestBox":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "AutoSuggestBox","Microsoft.UI.Xaml.Controls.AutoSuggestBox");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_17_NavigationView_AutoSuggestBox);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_17_NavigationView_AutoSuggestBox);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationView.ContentOverlay":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "ContentOverlay","Microsoft.UI.Xaml.UIElement");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_18_NavigationView_ContentOverlay);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_18_NavigationView_ContentOverlay);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationView.DisplayMode":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "DisplayMode","Microsoft.UI.Xaml.Controls.NavigationViewDisplayMode");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_19_NavigationView_DisplayMode);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationView.FooterMenuItemsSource":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "FooterMenuItemsSource","Object");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_20_NavigationView_FooterMenuItemsSource);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_20_NavigationView_FooterMenuItemsSource);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationView.Header":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Header","Object");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_21_NavigationView_Header);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_21_NavigationView_Header);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationView.HeaderTemplate":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "HeaderTemplate","Microsoft.UI.Xaml.DataTemplate");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_22_NavigationView_HeaderTemplate);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_22_NavigationView_HeaderTemplate);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationView.IsBackEnabled":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "IsBackEnabled","Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_23_NavigationView_IsBackEnabled);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_23_NavigationView_IsBackEnabled);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationView.IsPaneOpen":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "IsPaneOpen","Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_24_NavigationView_IsPaneOpen);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_24_NavigationView_IsPaneOpen);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationView.IsPaneVisible":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "IsPaneVisible","Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_25_NavigationView_IsPaneVisible);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_25_NavigationView_IsPaneVisible);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationView.MenuItemContainerStyle":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "MenuItemContainerStyle","Microsoft.UI.Xaml.Style");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_26_NavigationView_MenuItemContainerStyle);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_26_NavigationView_MenuItemContainerStyle);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationView.MenuItemContainerStyleSelector":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "MenuItemContainerStyleSelector","Microsoft.UI.Xaml.Controls.StyleSelector");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_27_NavigationView_MenuItemContainerStyleSelector);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_27_NavigationView_MenuItemContainerStyleSelector);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationView.MenuItemTemplate":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "MenuItemTemplate","Microsoft.UI.Xaml.DataTemplate");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_28_NavigationView_MenuItemTemplate);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_28_NavigationView_MenuItemTemplate);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationView.MenuItemTemplateSelector":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "MenuItemTemplateSelector","Microsoft.UI.Xaml.Controls.DataTemplateSelector");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_29_NavigationView_MenuItemTemplateSelector);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_29_NavigationView_MenuItemTemplateSelector);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationView.MenuItemsSource":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "MenuItemsSource","Object");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_30_NavigationView_MenuItemsSource);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_30_NavigationView_MenuItemsSource);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationView.OverflowLabelMode":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "OverflowLabelMode","Microsoft.UI.Xaml.Controls.NavigationViewOverflowLabelMode");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_31_NavigationView_OverflowLabelMode);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_31_NavigationView_OverflowLabelMode);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationView.PaneCustomContent":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "PaneCustomContent","Microsoft.UI.Xaml.UIElement");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_32_NavigationView_PaneCustomContent);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_32_NavigationView_PaneCustomContent);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationView.PaneFooter":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "PaneFooter","Microsoft.UI.Xaml.UIElement");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_33_NavigationView_PaneFooter);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_33_NavigationView_PaneFooter);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationView.PaneHeader":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "PaneHeader","Microsoft.UI.Xaml.UIElement");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_34_NavigationView_PaneHeader);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_34_NavigationView_PaneHeader);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationView.PaneTitle":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "PaneTitle","String");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_35_NavigationView_PaneTitle);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_35_NavigationView_PaneTitle);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationView.PaneToggleButtonStyle":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "PaneToggleButtonStyle","Microsoft.UI.Xaml.Style");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_36_NavigationView_PaneToggleButtonStyle);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_36_NavigationView_PaneToggleButtonStyle);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationView.SelectedItem":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "SelectedItem","Object");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_37_NavigationView_SelectedItem);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_37_NavigationView_SelectedItem);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationView.SettingsItem":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "SettingsItem","Object");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_38_NavigationView_SettingsItem);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationView.ShoulderNavigationEnabled":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "ShoulderNavigationEnabled","Microsoft.UI.Xaml.Controls.NavigationViewShoulderNavigationEnabled");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_39_NavigationView_ShoulderNavigationEnabled);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_39_NavigationView_ShoulderNavigationEnabled);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationView.TemplateSettings":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationView");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "TemplateSettings","Microsoft.UI.Xaml.Controls.NavigationViewTemplateSettings");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_40_NavigationView_TemplateSettings);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Controls.CommandPalette.IsOpen":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Controls.CommandPalette");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "IsOpen","Boolean");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_41_CommandPalette_IsOpen);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Controls.CommandPalette.ShownCommands":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Controls.CommandPalette");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "ShownCommands","System.Collections.Generic.IReadOnlyList`1<ArtistAssistant.App.Controls.PaletteCommand>");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_42_CommandPalette_ShownCommands);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Controls.CommandPalette.SelectedIndex":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Controls.CommandPalette");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "SelectedIndex","Int32");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_43_CommandPalette_SelectedIndex);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Controls.CommandPalette.Query":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Controls.CommandPalette");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Query","String");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_44_CommandPalette_Query);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Controls.CommandPalette.CommandSource":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Controls.CommandPalette");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "CommandSource","System.Func`1<System.Collections.Generic.List`1<ArtistAssistant.App.Controls.PaletteCommand>>");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_45_CommandPalette_CommandSource);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_45_CommandPalette_CommandSource);
                    break;
                }
                case  "ArtistAssistant.App.Controls.ToastHost.Cards":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Controls.ToastHost");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Cards","System.Collections.Generic.IReadOnlyList`1<ArtistAssistant.App.Controls.ToastCard>");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_46_ToastHost_Cards);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.ProgressBar.IsIndeterminate":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ProgressBar");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "IsIndeterminate","Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_47_ProgressBar_IsIndeterminate);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_47_ProgressBar_IsIndeterminate);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.ProgressBar.ShowError":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ProgressBar");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "ShowError","Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_48_ProgressBar_ShowError);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_48_ProgressBar_ShowError);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.ProgressBar.ShowPaused":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ProgressBar");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "ShowPaused","Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_49_ProgressBar_ShowPaused);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_49_ProgressBar_ShowPaused);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.ProgressBar.TemplateSettings":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ProgressBar");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "TemplateSettings","Microsoft.UI.Xaml.Controls.ProgressBarTemplateSettings");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_50_ProgressBar_TemplateSettings);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationViewItem.Icon":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationViewItem");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Icon","Microsoft.UI.Xaml.Controls.IconElement");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_51_NavigationViewItem_Icon);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_51_NavigationViewItem_Icon);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationViewItem.SelectsOnInvoked":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationViewItem");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "SelectsOnInvoked","Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_52_NavigationViewItem_SelectsOnInvoked);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_52_NavigationViewItem_SelectsOnInvoked);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationViewItem.CompactPaneLength":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationViewItem");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "CompactPaneLength","Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_53_NavigationViewItem_CompactPaneLength);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationViewItem.HasUnrealizedChildren":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationViewItem");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "HasUnrealizedChildren","Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_54_NavigationViewItem_HasUnrealizedChildren);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_54_NavigationViewItem_HasUnrealizedChildren);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationViewItem.InfoBadge":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationViewItem");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "InfoBadge","Microsoft.UI.Xaml.Controls.InfoBadge");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_55_NavigationViewItem_InfoBadge);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_55_NavigationViewItem_InfoBadge);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationViewItem.IsChildSelected":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationViewItem");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "IsChildSelected","Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_56_NavigationViewItem_IsChildSelected);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_56_NavigationViewItem_IsChildSelected);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationViewItem.IsExpanded":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationViewItem");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "IsExpanded","Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_57_NavigationViewItem_IsExpanded);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_57_NavigationViewItem_IsExpanded);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationViewItem.MenuItems":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationViewItem");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "MenuItems","System.Collections.Generic.IList`1<Object>");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_58_NavigationViewItem_MenuItems);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationViewItem.MenuItemsSource":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationViewItem");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "MenuItemsSource","Object");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_59_NavigationViewItem_MenuItemsSource);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_59_NavigationViewItem_MenuItemsSource);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.NavigationViewItemBase.IsSelected":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationViewItemBase");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "IsSelected","Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_60_NavigationViewItemBase_IsSelected);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_60_NavigationViewItemBase_IsSelected);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.InfoBadge.IconSource":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.InfoBadge");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "IconSource","Microsoft.UI.Xaml.Controls.IconSource");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_61_InfoBadge_IconSource);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_61_InfoBadge_IconSource);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.InfoBadge.TemplateSettings":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.InfoBadge");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "TemplateSettings","Microsoft.UI.Xaml.Controls.InfoBadgeTemplateSettings");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_62_InfoBadge_TemplateSettings);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.InfoBadge.Value":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.InfoBadge");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Value","Int32");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_63_InfoBadge_Value);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_63_InfoBadge_Value);
                    break;
                }
                case  "ArtistAssistant.App.Controls.KeyCaps.Keys":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Controls.KeyCaps");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Keys","String");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_64_KeyCaps_Keys);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_64_KeyCaps_Keys);
                    break;
                }
                case  "ArtistAssistant.App.MainWindow.IsCenterOpen":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.MainWindow");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "IsCenterOpen","Boolean");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_65_MainWindow_IsCenterOpen);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.MainWindow.ToastLayer":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.MainWindow");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "ToastLayer","ArtistAssistant.App.Controls.ToastHost");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_66_MainWindow_ToastLayer);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.MainWindow.CenterPanel":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.MainWindow");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "CenterPanel","ArtistAssistant.App.Controls.NotificationCenter");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_67_MainWindow_CenterPanel);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.MainWindow.BannerLayer":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.MainWindow");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "BannerLayer","Microsoft.UI.Xaml.Controls.StackPanel");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_68_MainWindow_BannerLayer);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.MainWindow.InfoBarLayer":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.MainWindow");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "InfoBarLayer","Microsoft.UI.Xaml.Controls.StackPanel");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_69_MainWindow_InfoBarLayer);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.MainWindow.Dialogs":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.MainWindow");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Dialogs","ArtistAssistant.App.Controls.DialogPresenter");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_70_MainWindow_Dialogs);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.MainWindow.Tray":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.MainWindow");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Tray","ArtistAssistant.App.Services.Feedback.TrayService");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_71_MainWindow_Tray);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.MainWindow.PluginManagerDot":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.MainWindow");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "PluginManagerDot","Microsoft.UI.Xaml.Controls.InfoBadge");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_72_MainWindow_PluginManagerDot);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.MainWindow.PluginManagerNavItem":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.MainWindow");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "PluginManagerNavItem","Microsoft.UI.Xaml.Controls.NavigationViewItem");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_73_MainWindow_PluginManagerNavItem);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.MainWindow.IsVisibleToUser":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.MainWindow");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "IsVisibleToUser","Boolean");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_74_MainWindow_IsVisibleToUser);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.MainWindow.WindowId":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.MainWindow");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "WindowId","Microsoft.UI.WindowId");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_75_MainWindow_WindowId);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.MainWindow.IsShellReady":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.MainWindow");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "IsShellReady","Boolean");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_76_MainWindow_IsShellReady);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.MainWindow.IsStartupDone":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.MainWindow");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "IsStartupDone","Boolean");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_77_MainWindow_IsStartupDone);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.MainWindow.IsFirstRunActive":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.MainWindow");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "IsFirstRunActive","Boolean");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_78_MainWindow_IsFirstRunActive);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.MainWindow.Upgrade":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.MainWindow");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Upgrade","ArtistAssistant.App.Pages.UpgradePage");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_79_MainWindow_Upgrade);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.MainWindow.IsSplashVisible":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.MainWindow");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "IsSplashVisible","Boolean");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_80_MainWindow_IsSplashVisible);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.MainWindow.SplashStatusText":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.MainWindow");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "SplashStatusText","String");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_81_MainWindow_SplashStatusText);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.MainWindow.FirstRun":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.MainWindow");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "FirstRun","ArtistAssistant.App.Pages.FirstRunPage");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_82_MainWindow_FirstRun);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.MainWindow.SplashShownThisStartup":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.MainWindow");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "SplashShownThisStartup","Boolean");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_83_MainWindow_SplashShownThisStartup);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.MainWindow.StartupSurface":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.MainWindow");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "StartupSurface","Microsoft.UI.Xaml.FrameworkElement");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_84_MainWindow_StartupSurface);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.MainWindow.CurrentDialogCompletion":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.MainWindow");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "CurrentDialogCompletion","System.Threading.Tasks.Task`1<ArtistAssistant.App.Services.Feedback.DialogResult>");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_85_MainWindow_CurrentDialogCompletion);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.MainWindow.Plugins":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.MainWindow");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Plugins","ArtistAssistant.App.Plugins.PluginHost");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_86_MainWindow_Plugins);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.MainWindow.PluginNavItemsList":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.MainWindow");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "PluginNavItemsList","System.Collections.Generic.IReadOnlyList`1<Microsoft.UI.Xaml.Controls.NavigationViewItem>");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_87_MainWindow_PluginNavItemsList);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.MainWindow.AddPluginItemVisible":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.MainWindow");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "AddPluginItemVisible","Boolean");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_88_MainWindow_AddPluginItemVisible);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.MainWindow.CommandPalette":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.MainWindow");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "CommandPalette","ArtistAssistant.App.Controls.CommandPalette");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_89_MainWindow_CommandPalette);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.MainWindow.IsFullScreen":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.MainWindow");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "IsFullScreen","Boolean");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_90_MainWindow_IsFullScreen);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.MainWindow.CaptionInsetWidth":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.MainWindow");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "CaptionInsetWidth","Double");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_91_MainWindow_CaptionInsetWidth);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Controls.FlowPanel.Spacing":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Controls.FlowPanel");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Spacing","Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_92_FlowPanel_Spacing);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_92_FlowPanel_Spacing);
                    break;
                }
                case  "ArtistAssistant.App.Controls.FlowPanel.RowSpacing":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Controls.FlowPanel");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "RowSpacing","Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_93_FlowPanel_RowSpacing);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_93_FlowPanel_RowSpacing);
                    break;
                }
                case  "ArtistAssistant.App.Controls.FlowPanel.RowAlignment":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Controls.FlowPanel");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "RowAlignment","Microsoft.UI.Xaml.HorizontalAlignment");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_94_FlowPanel_RowAlignment);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_94_FlowPanel_RowAlignment);
                    break;
                }
                case  "ArtistAssistant.App.Controls.AccentPicker.SwatchSize":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Controls.AccentPicker");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "SwatchSize","Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_95_AccentPicker_SwatchSize);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_95_AccentPicker_SwatchSize);
                    break;
                }
                case  "ArtistAssistant.App.Controls.AccentPicker.SelectedIndex":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Controls.AccentPicker");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "SelectedIndex","Int32");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_96_AccentPicker_SelectedIndex);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_96_AccentPicker_SelectedIndex);
                    break;
                }
                case  "ArtistAssistant.App.Pages.FirstRunPage.Step":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.FirstRunPage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Step","Int32");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_97_FirstRunPage_Step);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Controls.BreakpointTrigger.Max":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Controls.BreakpointTrigger");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Max","ArtistAssistant.Sdk.Breakpoint");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_98_BreakpointTrigger_Max);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_98_BreakpointTrigger_Max);
                    break;
                }
                case  "ArtistAssistant.App.Controls.BreakpointTrigger.Min":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Controls.BreakpointTrigger");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Min","ArtistAssistant.Sdk.Breakpoint");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_99_BreakpointTrigger_Min);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_99_BreakpointTrigger_Min);
                    break;
                }
                case  "ArtistAssistant.App.Controls.PageLayout.Padding":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Controls.PageLayout");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Padding","ArtistAssistant.App.Controls.PagePadding");
                    xamlMember.SetTargetTypeName("Microsoft.UI.Xaml.DependencyObject");
                    xamlMember.SetIsAttachable();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_100_PageLayout_Padding);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_100_PageLayout_Padding);
                    break;
                }
                case  "ArtistAssistant.App.Controls.PageLayout.IsPageTitle":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Controls.PageLayout");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "IsPageTitle","Boolean");
                    xamlMember.SetTargetTypeName("Microsoft.UI.Xaml.DependencyObject");
                    xamlMember.SetIsAttachable();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_101_PageLayout_IsPageTitle);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_101_PageLayout_IsPageTitle);
                    break;
                }
                case  "ArtistAssistant.App.Controls.WidgetGridPanel.Columns":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Controls.WidgetGridPanel");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Columns","Int32");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_102_WidgetGridPanel_Columns);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_102_WidgetGridPanel_Columns);
                    break;
                }
                case  "ArtistAssistant.App.Pages.HomePage.ViewModel":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.HomePage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "ViewModel","ArtistAssistant.App.Pages.HomeViewModel");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_103_HomePage_ViewModel);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.HomePage.Cards":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.HomePage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Cards","System.Collections.Generic.IReadOnlyList`1<ArtistAssistant.App.Controls.WidgetCard>");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_104_HomePage_Cards);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.HomePage.Columns":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.HomePage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Columns","Int32");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_105_HomePage_Columns);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.PluginHostPage.ShownKind":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.PluginHostPage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "ShownKind","String");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_106_PluginHostPage_ShownKind);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.PluginHostPage.PluginView":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.PluginHostPage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "PluginView","Microsoft.UI.Xaml.FrameworkElement");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_107_PluginHostPage_PluginView);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.PluginHostPage.HeaderView":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.PluginHostPage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "HeaderView","Microsoft.UI.Xaml.FrameworkElement");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_108_PluginHostPage_HeaderView);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.PluginHostPage.SubtitleView":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.PluginHostPage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "SubtitleView","Microsoft.UI.Xaml.FrameworkElement");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_109_PluginHostPage_SubtitleView);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.PluginHostPage.PageBackground":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.PluginHostPage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "PageBackground","Microsoft.UI.Xaml.Media.Brush");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_110_PluginHostPage_PageBackground);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.PluginHostPage.BodyPadding":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.PluginHostPage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "BodyPadding","Microsoft.UI.Xaml.Thickness");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_111_PluginHostPage_BodyPadding);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.PluginHostPage.GearButton":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.PluginHostPage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "GearButton","Microsoft.UI.Xaml.Controls.Button");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_112_PluginHostPage_GearButton);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.ItemContainer.Child":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ItemContainer");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Child","Microsoft.UI.Xaml.UIElement");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_113_ItemContainer_Child);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_113_ItemContainer_Child);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.SelectorBarItem.Icon":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.SelectorBarItem");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Icon","Microsoft.UI.Xaml.Controls.IconElement");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_114_SelectorBarItem_Icon);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_114_SelectorBarItem_Icon);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.SelectorBarItem.Text":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.SelectorBarItem");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Text","String");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_115_SelectorBarItem_Text);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_115_SelectorBarItem_Text);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.ItemContainer.IsSelected":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ItemContainer");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "IsSelected","Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_116_ItemContainer_IsSelected);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_116_ItemContainer_IsSelected);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.SelectorBar.Items":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.SelectorBar");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Items","System.Collections.Generic.IList`1<Microsoft.UI.Xaml.Controls.SelectorBarItem>");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_117_SelectorBar_Items);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.SelectorBar.SelectedItem":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.SelectorBar");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "SelectedItem","Microsoft.UI.Xaml.Controls.SelectorBarItem");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_118_SelectorBar_SelectedItem);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_118_SelectorBar_SelectedItem);
                    break;
                }
                case  "ArtistAssistant.App.Pages.PluginManagerPage.ViewModel":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.PluginManagerPage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "ViewModel","ArtistAssistant.App.Pages.PluginManagerViewModel");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_119_PluginManagerPage_ViewModel);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.PluginManagerPage.DetailsPane":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.PluginManagerPage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "DetailsPane","Microsoft.UI.Xaml.FrameworkElement");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_120_PluginManagerPage_DetailsPane);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.PluginManagerPage.DetailsBesideList":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.PluginManagerPage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "DetailsBesideList","Boolean");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_121_PluginManagerPage_DetailsBesideList);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.PluginManagerPage.View":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.PluginManagerPage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "View","String");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_122_PluginManagerPage_View);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.PluginManagerPage.Cards":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.PluginManagerPage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Cards","System.Collections.Generic.IReadOnlyDictionary`2<String, ArtistAssistant.App.Pages.StoreCard>");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_123_PluginManagerPage_Cards);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.PluginManagerPage.UpdateRows":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.PluginManagerPage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "UpdateRows","System.Collections.Generic.IReadOnlyDictionary`2<String, ArtistAssistant.App.Pages.StoreUpdateRow>");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_124_PluginManagerPage_UpdateRows);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.PluginManagerPage.StoreGrid":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.PluginManagerPage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "StoreGrid","ArtistAssistant.App.Controls.CardGridPanel");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_125_PluginManagerPage_StoreGrid);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.PluginManagerPage.UpdatesShown":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.PluginManagerPage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "UpdatesShown","Boolean");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_126_PluginManagerPage_UpdatesShown);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.PluginManagerPage.UpdatesTitle":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.PluginManagerPage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "UpdatesTitle","String");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_127_PluginManagerPage_UpdatesTitle);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.PluginManagerPage.UpdateAllButton":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.PluginManagerPage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "UpdateAllButton","Microsoft.UI.Xaml.Controls.Button");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_128_PluginManagerPage_UpdateAllButton);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.PluginManagerPage.InstalledBadge":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.PluginManagerPage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "InstalledBadge","String");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_129_PluginManagerPage_InstalledBadge);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.PluginManagerPage.InstalledTabName":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.PluginManagerPage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "InstalledTabName","String");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_130_PluginManagerPage_InstalledTabName);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.PluginManagerPage.SkeletonShown":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.PluginManagerPage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "SkeletonShown","Boolean");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_131_PluginManagerPage_SkeletonShown);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.PluginManagerPage.StoreBar":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.PluginManagerPage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "StoreBar","System.Nullable`1<System.ValueTuple`2<String, String>>");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_132_PluginManagerPage_StoreBar);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.PluginManagerPage.EmptyState":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.PluginManagerPage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "EmptyState","System.Nullable`1<System.ValueTuple`3<String, String, Boolean>>");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_133_PluginManagerPage_EmptyState);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.PluginManagerPage.GridStamp":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.PluginManagerPage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "GridStamp","String");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_134_PluginManagerPage_GridStamp);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.PluginManagerPage.NotListedText":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.PluginManagerPage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "NotListedText","String");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_135_PluginManagerPage_NotListedText);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.PluginManagerPage.PickOfficialShown":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.PluginManagerPage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "PickOfficialShown","Boolean");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_136_PluginManagerPage_PickOfficialShown);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.PluginManagerPage.Refresh":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.PluginManagerPage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Refresh","Microsoft.UI.Xaml.Controls.Button");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_137_PluginManagerPage_Refresh);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.BreadcrumbBar.ItemTemplate":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.BreadcrumbBar");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "ItemTemplate","Object");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_138_BreadcrumbBar_ItemTemplate);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_138_BreadcrumbBar_ItemTemplate);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.BreadcrumbBar.ItemsSource":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.BreadcrumbBar");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "ItemsSource","Object");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_139_BreadcrumbBar_ItemsSource);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_139_BreadcrumbBar_ItemsSource);
                    break;
                }
                case  "CommunityToolkit.WinUI.Controls.SettingsCard.Description":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("CommunityToolkit.WinUI.Controls.SettingsCard");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Description","Object");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_140_SettingsCard_Description);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_140_SettingsCard_Description);
                    break;
                }
                case  "CommunityToolkit.WinUI.Controls.SettingsCard.Header":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("CommunityToolkit.WinUI.Controls.SettingsCard");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Header","Object");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_141_SettingsCard_Header);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_141_SettingsCard_Header);
                    break;
                }
                case  "CommunityToolkit.WinUI.Controls.SettingsCard.HeaderIcon":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("CommunityToolkit.WinUI.Controls.SettingsCard");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "HeaderIcon","Microsoft.UI.Xaml.Controls.IconElement");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_142_SettingsCard_HeaderIcon);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_142_SettingsCard_HeaderIcon);
                    break;
                }
                case  "CommunityToolkit.WinUI.Controls.SettingsCard.ActionIcon":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("CommunityToolkit.WinUI.Controls.SettingsCard");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "ActionIcon","Microsoft.UI.Xaml.Controls.IconElement");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_143_SettingsCard_ActionIcon);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_143_SettingsCard_ActionIcon);
                    break;
                }
                case  "CommunityToolkit.WinUI.Controls.SettingsCard.ActionIconToolTip":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("CommunityToolkit.WinUI.Controls.SettingsCard");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "ActionIconToolTip","String");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_144_SettingsCard_ActionIconToolTip);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_144_SettingsCard_ActionIconToolTip);
                    break;
                }
                case  "CommunityToolkit.WinUI.Controls.SettingsCard.IsClickEnabled":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("CommunityToolkit.WinUI.Controls.SettingsCard");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "IsClickEnabled","Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_145_SettingsCard_IsClickEnabled);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_145_SettingsCard_IsClickEnabled);
                    break;
                }
                case  "CommunityToolkit.WinUI.Controls.SettingsCard.ContentAlignment":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("CommunityToolkit.WinUI.Controls.SettingsCard");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "ContentAlignment","CommunityToolkit.WinUI.Controls.ContentAlignment");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_146_SettingsCard_ContentAlignment);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_146_SettingsCard_ContentAlignment);
                    break;
                }
                case  "CommunityToolkit.WinUI.Controls.SettingsCard.IsActionIconVisible":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("CommunityToolkit.WinUI.Controls.SettingsCard");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "IsActionIconVisible","Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_147_SettingsCard_IsActionIconVisible);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_147_SettingsCard_IsActionIconVisible);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.ProgressRing.IsActive":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ProgressRing");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "IsActive","Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_148_ProgressRing_IsActive);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_148_ProgressRing_IsActive);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.ProgressRing.IsIndeterminate":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ProgressRing");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "IsIndeterminate","Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_149_ProgressRing_IsIndeterminate);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_149_ProgressRing_IsIndeterminate);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.ProgressRing.Maximum":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ProgressRing");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Maximum","Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_150_ProgressRing_Maximum);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_150_ProgressRing_Maximum);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.ProgressRing.Minimum":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ProgressRing");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Minimum","Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_151_ProgressRing_Minimum);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_151_ProgressRing_Minimum);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.ProgressRing.TemplateSettings":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ProgressRing");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "TemplateSettings","Microsoft.UI.Xaml.Controls.ProgressRingTemplateSettings");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_152_ProgressRing_TemplateSettings);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.ProgressRing.Value":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ProgressRing");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Value","Double");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_153_ProgressRing_Value);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_153_ProgressRing_Value);
                    break;
                }
                case  "CommunityToolkit.WinUI.Controls.SegmentedItem.Icon":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("CommunityToolkit.WinUI.Controls.SegmentedItem");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Icon","Microsoft.UI.Xaml.Controls.IconElement");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_154_SegmentedItem_Icon);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_154_SegmentedItem_Icon);
                    break;
                }
                case  "ArtistAssistant.App.Pages.SettingsPage.ViewModel":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.SettingsPage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "ViewModel","ArtistAssistant.App.Pages.SettingsViewModel");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_155_SettingsPage_ViewModel);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.StoreDetailPage.PluginId":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.StoreDetailPage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "PluginId","String");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_156_StoreDetailPage_PluginId);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.StoreDetailPage.PrimaryButton":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.StoreDetailPage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "PrimaryButton","Microsoft.UI.Xaml.Controls.Button");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_157_StoreDetailPage_PrimaryButton);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.StoreDetailPage.SecondaryButton":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.StoreDetailPage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "SecondaryButton","Microsoft.UI.Xaml.Controls.Button");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_158_StoreDetailPage_SecondaryButton);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.StoreDetailPage.Progress":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.StoreDetailPage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Progress","ArtistAssistant.App.Pages.StoreProgress");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_159_StoreDetailPage_Progress);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.StoreDetailPage.NeedsAppShown":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.StoreDetailPage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "NeedsAppShown","Boolean");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_160_StoreDetailPage_NeedsAppShown);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.StoreDetailPage.InstalledFact":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.StoreDetailPage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "InstalledFact","String");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_161_StoreDetailPage_InstalledFact);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.StoreDetailPage.ScreenshotButtons":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.StoreDetailPage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "ScreenshotButtons","System.Collections.Generic.IReadOnlyList`1<Microsoft.UI.Xaml.Controls.Button>");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_162_StoreDetailPage_ScreenshotButtons);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.StoreDetailPage.TwoColumns":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.StoreDetailPage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "TwoColumns","Boolean");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_163_StoreDetailPage_TwoColumns);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.UpgradePage.Screen":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.UpgradePage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Screen","ArtistAssistant.App.Pages.UpgradeScreen");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_164_UpgradePage_Screen);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.UpgradePage.TitleText":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.UpgradePage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "TitleText","String");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_165_UpgradePage_TitleText);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.UpgradePage.PrimaryButton":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.UpgradePage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "PrimaryButton","Microsoft.UI.Xaml.Controls.Button");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_166_UpgradePage_PrimaryButton);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.UpgradePage.Tools":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.UpgradePage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Tools","System.Collections.Generic.IReadOnlyList`1<ArtistAssistant.App.Services.Upgrade.UpgradeTool>");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_167_UpgradePage_Tools);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.UpgradePage.Selected":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.UpgradePage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Selected","System.Collections.Generic.IReadOnlyCollection`1<String>");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_168_UpgradePage_Selected);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "ArtistAssistant.App.Pages.UpgradePage.CardPanel":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("ArtistAssistant.App.Pages.UpgradePage");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "CardPanel","Microsoft.UI.Xaml.FrameworkElement");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_169_UpgradePage_CardPanel);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "Windows.UI.Color.A":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Windows.UI.Color");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "A","Byte");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_170_Color_A);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_170_Color_A);
                    break;
                }
                case  "Windows.UI.Color.R":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Windows.UI.Color");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "R","Byte");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_171_Color_R);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_171_Color_R);
                    break;
                }
                case  "Windows.UI.Color.G":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Windows.UI.Color");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "G","Byte");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_172_Color_G);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_172_Color_G);
                    break;
                }
                case  "Windows.UI.Color.B":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Windows.UI.Color");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "B","Byte");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_173_Color_B);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_173_Color_B);
                    break;
                }
                case  "Microsoft.UI.Xaml.CornerRadius.TopLeft":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.CornerRadius");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "TopLeft","Double");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_174_CornerRadius_TopLeft);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_174_CornerRadius_TopLeft);
                    break;
                }
                case  "Microsoft.UI.Xaml.CornerRadius.TopRight":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.CornerRadius");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "TopRight","Double");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_175_CornerRadius_TopRight);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_175_CornerRadius_TopRight);
                    break;
                }
                case  "Microsoft.UI.Xaml.CornerRadius.BottomRight":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.CornerRadius");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "BottomRight","Double");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_176_CornerRadius_BottomRight);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_176_CornerRadius_BottomRight);
                    break;
                }
                case  "Microsoft.UI.Xaml.CornerRadius.BottomLeft":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.CornerRadius");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "BottomLeft","Double");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_177_CornerRadius_BottomLeft);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_177_CornerRadius_BottomLeft);
                    break;
                }
                case  "Microsoft.UI.Xaml.Thickness.Left":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Thickness");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Left","Double");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_178_Thickness_Left);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_178_Thickness_Left);
                    break;
                }
                case  "Microsoft.UI.Xaml.Thickness.Top":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Thickness");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Top","Double");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_179_Thickness_Top);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_179_Thickness_Top);
                    break;
                }
                case  "Microsoft.UI.Xaml.Thickness.Right":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Thickness");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Right","Double");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_180_Thickness_Right);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_180_Thickness_Right);
                    break;
                }
                case  "Microsoft.UI.Xaml.Thickness.Bottom":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Thickness");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Bottom","Double");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_181_Thickness_Bottom);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_181_Thickness_Bottom);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.TreeViewNode.Children":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.TreeViewNode");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Children","System.Collections.Generic.IList`1<Microsoft.UI.Xaml.Controls.TreeViewNode>");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_182_TreeViewNode_Children);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.TreeViewNode.Content":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.TreeViewNode");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Content","Object");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_183_TreeViewNode_Content);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_183_TreeViewNode_Content);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.TreeViewNode.Depth":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.TreeViewNode");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Depth","Int32");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_184_TreeViewNode_Depth);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.TreeViewNode.HasChildren":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.TreeViewNode");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "HasChildren","Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_185_TreeViewNode_HasChildren);
                    xamlMember.SetIsReadOnly();
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.TreeViewNode.HasUnrealizedChildren":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.TreeViewNode");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "HasUnrealizedChildren","Boolean");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_186_TreeViewNode_HasUnrealizedChildren);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_186_TreeViewNode_HasUnrealizedChildren);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.TreeViewNode.IsExpanded":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.TreeViewNode");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "IsExpanded","Boolean");
                    xamlMember.SetIsDependencyProperty();
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_187_TreeViewNode_IsExpanded);
                    xamlMember.Setter = (global::Microsoft.UI.Xaml.Markup.Setter)(set_187_TreeViewNode_IsExpanded);
                    break;
                }
                case  "Microsoft.UI.Xaml.Controls.TreeViewNode.Parent":
                {
                    global::Microsoft.UI.Xaml.Markup.XamlUserType userType0 = (global::Microsoft.UI.Xaml.Markup.XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.TreeViewNode");
                    xamlMember = new global::Microsoft.UI.Xaml.Markup.XamlMember(this, "Parent","Microsoft.UI.Xaml.Controls.TreeViewNode");
                    xamlMember.Getter = (global::Microsoft.UI.Xaml.Markup.Getter)(get_188_TreeViewNode_Parent);
                    xamlMember.SetIsReadOnly();
                    break;
                }
            }
            return xamlMember;
        }
    }
}

#pragma warning restore 1591
