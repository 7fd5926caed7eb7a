using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Automation.Peers;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Controls;
using ArtistAssistant.App.Services;
using ArtistAssistant.App.Services.Store;
using ArtistAssistant.App.Plugins;
using ArtistAssistant.Core.Plugins;
using ArtistAssistant.Core.Store;
using System;
using System.Threading.Tasks;

namespace ArtistAssistant.App.Pages;

/// <summary>Everything one store surface paints for one state: a chip, a button, who answers it.</summary>
public sealed record StoreChipSpec(string Label, string FillKey, string TextKey);

public sealed record StoreActionSpec(string Label, bool Accent, bool Enabled,
								     string Name, string? Tooltip, Func<Task> Run);

public sealed record StoreBusySpec(string Text, double Percent, bool CanCancel, string CancelName, Action Cancel);

public static class StorePresenter {
	/// <summary>"0.6", not "0.6.0": a store never ships a three-part version.</summary>
	public static string Short(SemVersion v) => v.Patch == 0 && v.Prerelease is null
											  ? $"{v.Major}.{v.Minor}" : v.ToString();

	/// <summary>StateOf, except that a NeedsNewerApp listing that is already installed
	/// shows as Installed or InstalledOff.</summary>
	public static StorePluginState Shown(StoreService store, StoreEntry entry) {
		var state = store.StateOf(entry);
		// Only NeedsNewerApp is looked at again. An installed copy still runs, so it shows its own
		// state and not the warning.
		if (state != StorePluginState.NeedsNewerApp) return state;
		var info = store.InstalledInfoOf(entry.Id);
		if (info is null) return state;
		return info.Enabled ? StorePluginState.Installed : StorePluginState.InstalledOff;
	}

	public static StoreChipSpec? Chip(StoreEntry entry, StorePluginState state) => state switch {
		StorePluginState.Installed or StorePluginState.InstalledOff =>
			new(Loc.Get("Store_ChipInstalled"), "AASuccessBackgroundBrush", "AATagSuccessTextBrush"),
		StorePluginState.UpdateAvailable =>
			new(Loc.Format("Store_ChipUpdate", entry.Version), "AAInfoBackgroundBrush", "AATagInfoTextBrush"),
		StorePluginState.RestartPending =>
			new(Loc.Get("PluginTag_RestartPending"), "AAWarningBackgroundBrush", "AATagWarningTextBrush"),
		StorePluginState.NeedsNewerApp =>
			new(Loc.Format("Store_ChipNeedsApp", Short(entry.MinAppVersion)), "AAWarningBackgroundBrush", "AATagWarningTextBrush"),
		_ => null
	};

	/// <summary>One button per state, so no caller decides what a state looks like.
	/// Offline disables exactly what would touch the network, and labels it; Open and Turn on
	/// work without a connection.
	/// "Update to {the version it is going to get}", not a bare "Update", on the detail view.</summary>
	public static StoreActionSpec Action(StoreService store, StoreEntry entry, StorePluginState state, bool detail) {
		bool offline = store.IsOffline;
		// The reason is made only when offline and is given just to the two states that reach the
		// network.
		string? why = offline ? Loc.Get("Store_NeedsInternet") : null;
		switch (state) {
			case StorePluginState.NotInstalled:
				return new(Loc.Get("Store_Install"), true, !offline,
						   Loc.Format("Store_InstallName", entry.Name), why, () => store.InstallAsync(entry));
			case StorePluginState.UpdateAvailable:
				return new(detail ? Loc.Format("Store_UpdateTo", entry.Version) : Loc.Get("Store_Update"),
						   true, !offline,
						   Loc.Format("Store_UpdateName", entry.Name, entry.Version), why, () => store.UpdateAsync(entry));
			case StorePluginState.NeedsNewerApp: {
				string need = Short(entry.MinAppVersion);
				// The button is always disabled here, whatever the connection, and its action does
				// nothing. The tooltip names the app version it needs in place of the offline
				// reason.
				return new(Loc.Get("Store_Install"), true, false,
						   Loc.Format("Store_InstallUnavailableName", entry.Name, need),
						   Loc.Format("Store_NeedsAppTip", need), () => Task.CompletedTask);
			}
			default:
				// Any state not handled above lands here. A listing with no installed info, or one
				// that is installed but not enabled, is offered Turn on. Only an enabled install
				// gets Open.
				if (store.InstalledInfoOf(entry.Id) is not { Enabled: true })
					return new(Loc.Get("Store_TurnOn"), false, true,
							   Loc.Format("Store_TurnOnName", entry.Name), null, () => store.TurnOnAsync(entry.Id));
				return new(Loc.Get("Store_Open"), false, true,
						   Loc.Format("Store_OpenName", entry.Name), null,
						   () => { store.Open(entry.Id); return Task.CompletedTask; });
		}
	}

	/// <summary>null when this entry is idle.</summary>
	public static StoreBusySpec? Busy(StoreService store, StoreEntry entry) {
		StoreOperation? op = store.OperationOf(entry.Id);
		if (op is null) return null;
		string text = op.Step switch {
			StoreStep.Downloading  => Loc.Format("Store_Downloading", (int)Math.Round(op.Fraction * 100)),
			StoreStep.Checking     => Loc.Get("Store_Checking"),
			StoreStep.WaitingForOk => Loc.Get("Store_Waiting"),
			_                      => Loc.Get("Store_Installing")
		};
		// Only a download has a real fraction; every other step reports 100 so the bar reads as
		// full, not empty. A half-done download gives 0.5 * 100 = 50.
		double pct = op.Step == StoreStep.Downloading ? op.Fraction * 100 : 100;
		// Only a download can be cancelled.
		return new(text, pct, op.Step == StoreStep.Downloading,
				   Loc.Format("Store_CancelDownloadName", entry.Name), () => store.Cancel(entry.Id));
	}

	/// <summary>The chip, as one element.</summary>
	public static Border Chip(StoreChipSpec spec) {
		ResourceDictionary res = Application.Current.Resources;
		return new Border {
			Height = 20,
			Padding = new(8, 0, 8, 0),
			CornerRadius = new(10),
			Background = (Brush)res[spec.FillKey],
			VerticalAlignment = VerticalAlignment.Center,
			Child = new TextBlock {
				Text = spec.Label,
				FontSize = 11,
				FontWeight = Microsoft.UI.Text.FontWeights.SemiBold,
				Foreground = (Brush)res[spec.TextKey],
				VerticalAlignment = VerticalAlignment.Center,
			},
		};
	}

	/// <summary>The loading square, lettered, then the listing's icon once it has been fetched.</summary>
	public static FrameworkElement Tile(StoreService store, StoreEntry entry, double size) {
		var host = new Grid { Width = size, Height = size, VerticalAlignment = VerticalAlignment.Center };
		AutomationProperties.SetAccessibilityView(host, AccessibilityView.Raw);
		host.Children.Add(PluginTile.Create(signed: true, size, icon: null, iconPath: null));
		Uri? url = entry.Icon;
		// The fetch is not awaited, so the tile returns at once with the lettered square and is
		// swapped later.
		if (url is not null) _ = Swap(url);
		return host;

		async Task Swap(Uri u) {
			string? path = await store.Client.GetImageAsync(u);
			// A null path keeps the lettered square in place.
			if (path is null) return;
			FrameworkElement art = PluginTile.Create(true, size, icon: null, iconPath: path);
			switch (art) {
				// Only an Image inside a Border gets the failure hook, and that hook puts the
				// lettered square back if the file cannot be shown.
				case Border { Child: Image img }:
					img.ImageFailed += (_, _) => {
						host.Children.Clear();
						host.Children.Add(PluginTile.Create(true, size, null, null));
					};
					break;
			}
			// The old tile is cleared first so the host never holds two tiles at once.
			host.Children.Clear();
			host.Children.Add(art);
		}
	}

	/// <summary>The one place a StoreActionSpec's Name and Accent reach a button.
	/// The handler reads the spec from the Tag, not from a closure.
	/// The tooltip is NOT set here: a tooltip on a disabled button never shows, so the wrapper owns it.</summary>
	public static Button ActionButton(StoreActionSpec spec, Button? button = null) {
		ResourceDictionary res = Application.Current.Resources;
		button ??= new Button { MinHeight = 32 };
		// The label and style are only assigned when they change, so an existing button can be
		// reused.
		if (!Equals(button.Content, spec.Label)) button.Content = spec.Label;
		var style = (Style)res[spec.Accent ? "AAAccentButtonStyle" : "AAButtonStyle"];
		if (!ReferenceEquals(button.Style, style)) button.Style = style;
		button.IsEnabled = spec.Enabled;
		// The Tag holds the current spec, so reusing a button with a new spec also changes what
		// its click runs.
		button.Tag = spec;
		AutomationProperties.SetName(button, spec.Name);
		return button;
	}

	/// <summary>The ToolTipService rule: a tooltip on a disabled control never shows, so "why is
	/// this greyed out" needs the transparent wrapper to hover instead of the control.</summary>
	public static Border Wrap(Button button) => new() {
		Child = button,
		Background = new SolidColorBrush(Colors.Transparent),
		VerticalAlignment = VerticalAlignment.Center
	};

	public static void SetWrapperTooltip(Border wrapper, string? tooltip) =>
		ToolTipService.SetToolTip(wrapper, tooltip);

	/// <summary>A card's or update row's action area: the progress while the plugin is busy, else its action.</summary>
	public static void ShowActionOrProgress(StoreService store, StoreEntry entry, StorePluginState state,
		Border wrapper, Button button, StoreProgress progress) {
		var busy = Busy(store, entry);
		progress.Visibility = busy is null ? Visibility.Collapsed : Visibility.Visible;
		wrapper.Visibility = busy is null ? Visibility.Visible : Visibility.Collapsed;
		if (busy is not null) {
			progress.Update(busy);
			return;
		}
		var action = Action(store, entry, state, detail: false);
		ActionButton(action, button);
		SetWrapperTooltip(wrapper, action.Enabled ? null : action.Tooltip);
	}

	/// <summary>The spec is already in the Tag, so the handler takes nothing and cannot capture
	/// the wrong plugin.</summary>
	public static void Hook(Button button) {
		// The handler is added on every call, so call this once per button. Calling it again on a
		// reused button would run the action twice.
		button.Click += async (_, _) => {
			// A Tag that is not a spec makes the click do nothing.
			if (button.Tag is StoreActionSpec spec) await spec.Run();
		};
	}

}
