using ArtistAssistant.App.Plugins;
using ArtistAssistant.App.Services;
using ArtistAssistant.App.Services.Store;
using ArtistAssistant.Core.Store;
using ArtistAssistant.Sdk;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;

namespace ArtistAssistant.App.Pages;

/// <summary>One plugin in the list: its status tags, the live enable toggle, and the tile.</summary>
public sealed partial class PluginRowViewModel : ObservableObject
{
	readonly PluginHost _host;
	readonly LayoutService _layout;
	readonly StoreService _store;
	bool _syncing;

	public PluginRowViewModel(PluginRuntime runtime, PluginHost host, LayoutService layout, StoreService store)
	{
		Runtime = runtime;
		_host = host;
		_layout = layout;
		_store = store;
		Refresh();
	}

	public PluginRuntime Runtime { get; set; }

	/// <summary>The plugin's display name.</summary>
	[ObservableProperty]
	public partial string Name { get; set; } = "";

	/// <summary>The version the manifest names.</summary>
	[ObservableProperty]
	public partial string Version { get; set; } = "";

	/// <summary>The author the manifest names.</summary>
	[ObservableProperty]
	public partial string Author { get; set; } = "";

	/// <summary>The row's one-line version and author description.</summary>
	[ObservableProperty]
	public partial string VersionAuthor { get; set; } = "";

	/// <summary>
	/// Whether the plugin is enabled. Setting it asks the host to enable or disable the plugin;
	/// <see cref="Refresh"/> writes it with <see cref="_syncing"/> set, so no host call is made then.
	/// </summary>
	[ObservableProperty]
	public partial bool IsEnabled { get; set; }

	/// <summary>Whether this is the selected row.</summary>
	[ObservableProperty]
	public partial bool IsSelected { get; set; }

	/// <summary>The status and trust tags.</summary>
	[ObservableProperty]
	public partial IReadOnlyList<PluginTag> Tags { get; set; } = Array.Empty<PluginTag>();

	/// <summary>The whole-row fill and border, switching on a problem and on selection.</summary>
	[ObservableProperty]
	public partial Brush RowFill { get; set; }
	[ObservableProperty]
	public partial Brush RowBorder { get; set; }

	/// <summary>The tile's fill and glyph brushes, by signature, and its icon, size and corner radius.</summary>
	[ObservableProperty]
	public partial Brush TileFill { get; set; }
	[ObservableProperty]
	public partial Brush TileGlyph { get; set; }
	[ObservableProperty]
	public partial ImageSource? Icon { get; set; }
	[ObservableProperty]
	public partial double TileSize { get; set; } = 44;
	[ObservableProperty]
	public partial CornerRadius TileRadius { get; set; } = new CornerRadius(10);

	/// <summary>Where this plugin's files came from; null without a catalogue or once the plugin is removed.</summary>
	[ObservableProperty]
	public partial InstalledSource? Source { get; set; }

	/// <summary>The note for a plugin installed from a file or no longer listed in the store.</summary>
	[ObservableProperty]
	public partial string SourceNote { get; set; }

	/// <summary>Who signed the plugin, or that it is unsigned.</summary>
	[ObservableProperty]
	public partial string SignatureText { get; set; } = "";

	/// <summary>The signature badge's fill and text brushes.</summary>
	[ObservableProperty]
	public partial Brush SignatureFill { get; set; }
	[ObservableProperty]
	public partial Brush SignatureForeground { get; set; }

	/// <summary>The manifest's declared permissions, one line each.</summary>
	[ObservableProperty]
	public partial IReadOnlyList<string> Permissions { get; set; } = Array.Empty<string>();

	/// <summary>The folder the plugin lives in.</summary>
	[ObservableProperty]
	public partial string Location { get; set; } = "";

	/// <summary>The toggle's automation name.</summary>
	[ObservableProperty]
	public partial string ToggleName { get; set; } = "";

	public Visibility IconVisibility => Icon is null ? Visibility.Collapsed : Visibility.Visible;
	public Visibility GlyphVisibility => Icon is null ? Visibility.Visible : Visibility.Collapsed;

	/// <summary>Re-reads everything the row shows from the runtime, the store and the layout.</summary>
	public void Refresh()
	{
		var runtime = Runtime;
		var res = Application.Current.Resources;
		// Throws if a key is missing from the application resources or does not hold a Brush.
		Brush B(string key) => (Brush)res[key];
		// Raising the flag around the IsEnabled write keeps OnIsEnabledChanged from sending the
		// runtime's own state back to the host as a user toggle; the flag is cleared straight
		// after, so later writes do call the host.
		_syncing = true;
		Name = runtime.Name;
		Version = runtime.Manifest.Version;
		Author = runtime.Manifest.Author;
		VersionAuthor = Loc.Format("Plugin_VersionAuthor", runtime.Manifest.Version, runtime.Manifest.Author);
		IsEnabled = runtime.IsEnabled;
		ToggleName = Loc.Format("PluginManager_ToggleName", runtime.Name);
		_syncing = false;

		// Status tags: unsigned first, then the plugin's state, then off/paused, then where it came
		// from, then a pending restart or an available update.
		var tags = new List<PluginTag>();
		if (!runtime.IsSigned)
		{
			tags.Add(new PluginTag(Loc.Get("PluginTag_Unsigned"), B("AATagWarningFillBrush"), B("AATagWarningTextBrush")));
		}
		switch (runtime.State)
		{
			case PluginState.Running:
				// A running plugin gets a tag only when it is official; other running plugins get
				// none from this switch, and states not listed add nothing.
				if (runtime.IsOfficial)
				{
					tags.Add(new PluginTag(Loc.Get("PluginTag_Official"), B("AATagSuccessFillBrush"), B("AATagSuccessTextBrush")));
				}
				break;
			case PluginState.Crashed:
				tags.Add(new PluginTag(Loc.Get("PluginTag_Crashed"), B("AATagErrorFillBrush"), B("AATagErrorTextBrush")));
				break;
			case PluginState.Failed:
				tags.Add(new PluginTag(Loc.Get("PluginTag_Failed"), B("AATagErrorFillBrush"), B("AATagErrorTextBrush")));
				break;
			case PluginState.Loading:
				tags.Add(new PluginTag(Loc.Get("PluginTag_Loading"), B("AATagNeutralFillBrush"), B("AATagNeutralTextBrush")));
				break;
		}
		// Off takes precedence over paused: a disabled plugin shows Off whatever its state, and
		// Paused appears only while it is enabled.
		if (!runtime.IsEnabled)
		{
			tags.Add(new PluginTag(Loc.Get("PluginTag_Off"), B("AATagNeutralFillBrush"), B("AATagOffTextBrush")));
		}
		else if (runtime.State == PluginState.Paused)
		{
			tags.Add(new PluginTag(Loc.Get("PluginTag_Paused"), B("AATagWarningFillBrush"), B("AATagWarningTextBrush")));
		}
		// With no catalogue loaded, or for a removed plugin, Source stays null, so neither source
		// tag nor a SourceNote appears.
		Source = _store.Current?.Catalog is null || runtime.IsRemoved ? null : _store.SourceOf(runtime);
		if (Source == InstalledSource.File)
		{
			tags.Add(new PluginTag(Loc.Get("PluginTag_FromFile"), B("AATagNeutralFillBrush"), B("AATagNeutralTextBrush")));
		}
		if (Source == InstalledSource.NotListed)
		{
			tags.Add(new PluginTag(Loc.Get("PluginTag_NotInStore"), B("AATagNeutralFillBrush"), B("AATagNeutralTextBrush")));
		}
		if (runtime.RestartPending)
		{
			tags.Add(new PluginTag(Loc.Get("PluginTag_RestartPending"), B("AAWarningBackgroundBrush"), B("AATagWarningTextBrush")));
		}
		else if (_store.Find(runtime.Id) is { } entry && _store.StateOf(entry) == StorePluginState.UpdateAvailable)
		{
			tags.Add(new PluginTag(Loc.Format("PluginTag_Update", entry.Version), B("AAInfoBackgroundBrush"), B("AATagInfoTextBrush")));
		}
		Tags = tags;
		SourceNote = Source switch
		{
			InstalledSource.File => Loc.Get("Store_FromFileNote"),
			InstalledSource.NotListed => Loc.Get("Store_NotListedNote"),
			_ => null!
		};
		var hasProblem = runtime.HasProblem;
		// A problem overrides selection, so a crashed or failed row keeps its warning colours even
		// when selected.
		RowFill = hasProblem ? B("AARowCrashedFillBrush") : IsSelected ? B("AARowSelectedFillBrush") : B("AACardFillBrush");
		RowBorder = hasProblem ? B("AARowCrashedBorderBrush") : IsSelected ? B("AARowSelectedBorderBrush") : B("AAStrokeCardBrush");
		TileFill = B(runtime.IsSigned ? "AAPluginTileSignedFillBrush" : "AAPluginTileUnsignedFillBrush");
		TileGlyph = B(runtime.IsSigned ? "AAPluginTileSignedGlyphBrush" : "AAPluginTileUnsignedGlyphBrush");
		// ??= loads the icon only once per row; later refreshes keep the first bitmap even if
		// IconPath changes. Decoding at 112 pixels wide covers the 44-pixel tile at higher display
		// scales without decoding the full image.
		Icon ??= runtime.Installed.IconPath is { } iconPath
			? new BitmapImage(new Uri(iconPath)) { DecodePixelWidth = 112 }
			: null;
		// IconVisibility and GlyphVisibility are computed from Icon and raise no notification of
		// their own, so both are raised here after every refresh.
		OnPropertyChanged(nameof(IconVisibility));
		OnPropertyChanged(nameof(GlyphVisibility));
		// Compact layout gives 38, where the radius is Math.Round(38 * 0.22) = Math.Round(8.36) =
		// 8; at 44 or more it is fixed at 10.
		TileSize = _layout.Current == Breakpoint.Compact ? 38 : 44;
		TileRadius = new CornerRadius(TileSize >= 44 ? 10 : Math.Round(TileSize * 0.22));
		var vendor = runtime.Installed.State.SignedBy;
		// The text follows SignedBy, while the badge colours follow IsSigned; the two are read
		// separately.
		SignatureText = vendor is null ? Loc.Get("PluginManager_Unsigned") : Loc.Format("PluginManager_SignedBy", vendor);
		SignatureFill = B(runtime.IsSigned ? "AATagSuccessFillBrush" : "AAWarningBackgroundBrush");
		SignatureForeground = B(runtime.IsSigned ? "AATagSuccessTextBrush" : "AATagWarningTextBrush");
		Permissions = PermissionText.ConsentLines(runtime.Manifest.Permissions).ToList();
		Location = runtime.Installed.Folder;
	}

	partial void OnIsEnabledChanged(bool value)
	{
		if (_syncing)
		{
			return;
		}
		// Only a user-driven change reaches here. The returned task is not awaited, so the setter
		// returns at once and the row shows the new value until the next Refresh reads the runtime
		// again.
		_host.SetEnabledAsync(Runtime, value);
	}

	partial void OnIsSelectedChanged(bool value)
	{
		// Row fill and border depend on IsSelected, so every selection change rebuilds the whole
		// row, tags included.
		Refresh();
	}
}
