/*
 * Mirrors a NotesController's open documents as TabView tabs, and routes menus, keyboard
 * accelerators, a find/replace bar, info bars and a status bar to the controller or to the active
 * editor. The controller's events drive the UI, and user actions on tabs and editors call back
 * into the controller. The _syncingTabs flag is set around every change the page makes itself to
 * the tab collection or selection, so those changes are not echoed back as user moves or
 * activations. Editors are created lazily, one per document Id, the first time a document is
 * shown. Detach must be called to drop the controller and layout subscriptions made in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Threading.Tasks;
using ArtistAssistant.Plugins.Notes.Model;
using ArtistAssistant.Plugins.Notes.Text;
using ArtistAssistant.Sdk;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Automation.Peers;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Hosting;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation.Collections;
using Windows.Storage;
using Windows.System;

namespace ArtistAssistant.Plugins.Notes.Views;

/// <summary>The Notes tab area: tabs, editors, menus, find/replace bar and status bar over a <see cref="NotesController"/>.</summary>
public sealed partial class NotesPage : UserControl
{
	/// <summary>
	/// Page width below which ApplyStatusWidth collapses the character count, line ending and
	/// encoding with their separators; an unmeasured width of 0 keeps them visible.
	/// </summary>
	private const double NarrowStatusWidth = 560d;

	/// <summary>
	/// Registered beside the keypad Add and Subtract keys in RegisterShortcuts, so both key sets
	/// drive the same Ctrl zoom steps.
	/// </summary>
	private const VirtualKey OemPlus = (VirtualKey)187;
	private const VirtualKey OemMinus = (VirtualKey)189;

	private readonly NotesController _controller;
	private readonly IPluginContext _context;
	/// <summary>
	/// Handle of the changed-on-disk info bar; disposing it removes the bar, so at most one is held
	/// at a time.
	/// </summary>
	private IDisposable? _diskBar;
	/// <summary>
	/// Handle of the recover offer info bar, cleared in OnArchiveChanged once the controller no
	/// longer has an offer.
	/// </summary>
	private IDisposable? _offerBar;
	/// <summary>
	/// True while the page itself edits Tabs.TabItems or Tabs.SelectedItem; OnTabSelectionChanged
	/// and OnTabItemsChanged ignore events raised in that window.
	/// </summary>
	private bool _syncingTabs;
	private bool _findVisible;
	/// <summary>
	/// Set only between TabDragStarting and TabDragCompleted, which lets the strip drag handlers
	/// tell a tab reorder from a file drag.
	/// </summary>
	private TabViewItem? _draggedTab;

	/// <summary>
	/// Editors keyed by document Id, filled in EditorFor and emptied in OnDocumentRemoved; a
	/// document that has never been shown has no entry.
	/// </summary>
	private readonly Dictionary<Guid, TextBoxEditor> _editors = new();
	private readonly Dictionary<Guid, TabViewItem> _tabs = new();
	/// <summary>
	/// Every toggle item paired with the option it reflects. MenuModel's builders run twice, so the
	/// bar copy and the flyout copy are both listed, and ApplyOptions re-checks all of them.
	/// </summary>
	private readonly List<(ToggleMenuFlyoutItem Item, Func<NotesOptions, bool> Read)> _toggles = new();
	/// <summary>
	/// Both the menu-bar and the overflow-flyout Recent submenus, so one refresh rewrites both.
	/// </summary>
	private readonly List<MenuFlyoutSubItem> _recentMenus = new();
	private readonly List<MenuFlyoutSubItem> _recoverMenus = new();

	public NotesPage(NotesController controller)
	{
		_controller = controller;
		_context = controller.Context;
		InitializeComponent();
		// Hides the accelerator tooltips that the many KeyboardAccelerators on Root would
		// otherwise show.
		Root.KeyboardAcceleratorPlacementMode = KeyboardAcceleratorPlacementMode.Hidden;
		// Menus are built before ApplyOptions runs at the end of the constructor, because
		// ApplyOptions syncs the toggle items that BuildMenus registers.
		BuildMenus();
		RegisterShortcuts();
		// Tabs for documents already open are created before the events are subscribed, so each
		// document gets exactly one tab here and later ones come through OnDocumentAdded.
		foreach (var doc in _controller.Documents)
		{
			AddTab(doc);
		}
		if (_controller.Active is { } active)
		{
			ShowDocument(active);
		}
		_controller.DocumentAdded += OnDocumentAdded;
		_controller.DocumentRemoved += OnDocumentRemoved;
		_controller.ActiveChanged += OnActiveChanged;
		_controller.DocumentChanged += OnDocumentChanged;
		_controller.TextReplaced += OnTextReplaced;
		_controller.ZoomChanged += OnZoomChanged;
		_controller.RecentChanged += OnRecentChanged;
		_controller.FindRequested += OnFindRequested;
		_controller.OptionsChanged += OnOptionsChanged;
		_controller.ArchiveChanged += OnArchiveChanged;
		_context.Layout.Changed += OnLayoutChanged;
		// Passing true for handledEventsToo lets file drags reach OnDragOverFile and OnDropFile
		// even when the editor or another child has already marked the event handled.
		AddHandler(DragOverEvent, new DragEventHandler(OnDragOverFile), true);
		AddHandler(DropEvent, new DragEventHandler(OnDropFile), true);
		SizeChanged += (_, _) => ApplyStatusWidth();
		Loaded += OnLoaded;
		ApplyLayout();
		ApplyOptions();
	}

	/// <summary>
	/// Reverses every subscription made in the constructor and removes both info bars. Without it,
	/// the controller's and layout's event lists keep a reference to this page and keep calling
	/// into it.
	/// </summary>
	public void Detach()
	{
		_controller.DocumentAdded -= OnDocumentAdded;
		_controller.DocumentRemoved -= OnDocumentRemoved;
		_controller.ActiveChanged -= OnActiveChanged;
		_controller.DocumentChanged -= OnDocumentChanged;
		_controller.TextReplaced -= OnTextReplaced;
		_controller.ZoomChanged -= OnZoomChanged;
		_controller.RecentChanged -= OnRecentChanged;
		_controller.FindRequested -= OnFindRequested;
		_controller.OptionsChanged -= OnOptionsChanged;
		_controller.ArchiveChanged -= OnArchiveChanged;
		_context.Layout.Changed -= OnLayoutChanged;
		_diskBar?.Dispose();
		_offerBar?.Dispose();
	}

	/// <summary>
	/// Resolves a string key through the context's string table; all visible texts and format
	/// strings on the page come from here.
	/// </summary>
	private string S(string key) => _context.Strings.Get(key);

	private NoteDocument? Active => _controller.Active;

	/// <summary>
	/// Null when nothing is active or when the active document's editor has not been created yet.
	/// </summary>
	private TextBoxEditor? ActiveEditor => Active is { } active ? _editors.GetValueOrDefault(active.Id) : null;

	/// <summary>
	/// Returns null for a document that has not been shown yet, since editors are created only in
	/// EditorFor.
	/// </summary>
	public IEditorSurface? EditorOf(NoteDocument doc) => _editors.GetValueOrDefault(doc.Id);

	public bool IsFindVisible => _findVisible;

	public bool IsReplaceVisible => _findVisible && ReplaceBox.Visibility == Visibility.Visible;

	public string FindCountText => FindCount.Text;

	public bool IsMenuBarShown => Menu.Visibility == Visibility.Visible;

	/// <summary>
	/// Texts of the status items that are currently visible, in bar order; on a narrow page this
	/// leaves only position and zoom.
	/// </summary>
	public IReadOnlyList<string> StatusTexts =>
		[.. new[] { StatusPosition, StatusCharacters, StatusZoom, StatusLineEnding, StatusEncoding }
			.Where(t => t.Visibility == Visibility.Visible)
			.Select(t => t.Text)];

	public bool IsStatusBarShown => StatusBar.Visibility == Visibility.Visible;

	public TabView TabStrip => Tabs;

	/// <summary>
	/// Reads only the first Recover submenu, whose copy is built the same way as the other. Any
	/// entry that is not a MenuFlyoutItem, such as a separator, is reported as a dash.
	/// </summary>
	public IReadOnlyList<string> RecoverMenuTexts =>
		_recoverMenus.Count == 0
			? []
			: [.. _recoverMenus[0].Items.Select(i => i is MenuFlyoutItem item ? item.Text : "—")];

	/// <summary>
	/// Layout is applied again because actual sizes exist only once the page has loaded. The info
	/// bars are shown here because ShowDiskBar returns early until IsLoaded is true.
	/// </summary>
	private void OnLoaded(object sender, RoutedEventArgs e)
	{
		ApplyLayout();
		// A find request that OnFindRequested ignored before loading is honored now; ShowFind
		// clears the pending flag.
		if (_controller.FindPending)
		{
			ShowFind(false);
		}
		else
		{
			ActiveEditor?.FocusEditor();
		}
		ShowDiskBar();
		ShowOfferBar();
	}

	/// <summary>
	/// Builds the header as a StackPanel whose child 0 is the title and child 1 is the unsaved dot;
	/// UpdateTabChrome depends on that order.
	/// </summary>
	private void AddTab(NoteDocument doc)
	{
		var title = new TextBlock
		{
			MaxWidth = 220,
			TextTrimming = TextTrimming.CharacterEllipsis,
			VerticalAlignment = VerticalAlignment.Center,
		};
		var dirtyDot = new TextBlock
		{
			Text = "●",
			FontSize = 10,
			VerticalAlignment = VerticalAlignment.Center,
			Foreground = (Brush)Application.Current.Resources["AATextSecondaryBrush"],
			Visibility = Visibility.Collapsed,
		};
		// Hides the dot from assistive technology; the unsaved state is instead carried in the
		// tab's automation name set in UpdateTabChrome.
		AutomationProperties.SetAccessibilityView(dirtyDot, AccessibilityView.Raw);
		var header = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
		header.Children.Add(title);
		header.Children.Add(dirtyDot);
		var tab = new TabViewItem { Header = header, Tag = doc };
		tab.PointerEntered += (_, _) => UpdateTabChrome(doc, true);
		tab.PointerExited += (_, _) => UpdateTabChrome(doc, false);
		// The tab is not removed here; it goes only when the controller raises DocumentRemoved, so
		// a close that the controller does not complete leaves the tab in place.
		tab.PointerReleased += async (_, e) =>
		{
			// Middle-click closes the tab.
			if (e.GetCurrentPoint(tab).Properties.PointerUpdateKind == PointerUpdateKind.MiddleButtonReleased)
			{
				e.Handled = true;
				await _controller.CloseAsync(doc);
			}
		};
		_tabs[doc.Id] = tab;
		// Suppresses OnTabItemsChanged, which would otherwise report this insert to the controller
		// as a Move.
		_syncingTabs = true;
		// Keeps the insert position valid. An index of -1 becomes 0, and a document at index 3
		// while only 2 tabs exist is inserted at 2.
		var index = Math.Clamp(_controller.Documents.IndexOf(doc), 0, Tabs.TabItems.Count);
		Tabs.TabItems.Insert(index, tab);
		_syncingTabs = false;
		UpdateTabChrome(doc, false);
	}

	/// <summary>
	/// Refreshes the title, dot, closability, tooltip and automation name from the document; a tab
	/// whose header is not the StackPanel built in AddTab is left alone.
	/// </summary>
	private void UpdateTabChrome(NoteDocument doc, bool hovered)
	{
		if (!_tabs.TryGetValue(doc.Id, out var tab) || tab.Header is not StackPanel header)
		{
			return;
		}
		var title = _controller.Title(doc);
		((TextBlock)header.Children[0]).Text = title;
		// A dirty tab shows its dot instead of the close button, except while hovered.
		var showDirty = doc.IsDirty && !hovered;
		header.Children[1].Visibility = showDirty ? Visibility.Visible : Visibility.Collapsed;
		tab.IsClosable = !showDirty;
		ToolTipService.SetToolTip(tab, doc.FilePath ?? title);
		// The unsaved format string receives the title as its argument, so screen readers hear the
		// unsaved state that the raw dot does not expose.
		AutomationProperties.SetName(tab, doc.IsDirty ? string.Format(S("TabUnsavedName"), title) : title);
	}

	private void OnAddTabClick(TabView sender, object args) => _controller.NewDocument(false);

	/// <summary>
	/// As with middle-click, only the controller is asked to close; tab removal follows from its
	/// DocumentRemoved event.
	/// </summary>
	private async void OnTabCloseRequested(TabView sender, TabViewTabCloseRequestedEventArgs args)
	{
		if (args.Tab.Tag is NoteDocument doc)
		{
			await _controller.CloseAsync(doc);
		}
	}

	private void OnTabSelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		// Returns when the page itself set the selection, or when the selected tab already matches
		// the controller. Without this, Activate would raise ActiveChanged, and ShowDocument would
		// set the selection again.
		if (_syncingTabs || Tabs.SelectedItem is not TabViewItem { Tag: NoteDocument doc } || doc == _controller.Active)
		{
			return;
		}
		_controller.Activate(doc);
	}

	/// <summary>
	/// The TabView's own drag reorder reports an insert at the new position, which is forwarded as
	/// a Move; removals are ignored because the insert carries the final index.
	/// </summary>
	private void OnTabItemsChanged(TabView sender, IVectorChangedEventArgs args)
	{
		if (_syncingTabs || args.CollectionChange != CollectionChange.ItemInserted)
		{
			return;
		}
		if (Tabs.TabItems[(int)args.Index] is TabViewItem { Tag: NoteDocument doc })
		{
			_controller.Move(doc, (int)args.Index);
		}
	}

	private void OnTabDragStarting(TabView sender, TabViewTabDragStartingEventArgs args) => _draggedTab = args.Tab;

	private void OnTabDragCompleted(TabView sender, TabViewTabDragCompletedEventArgs args) => _draggedTab = null;

	/// <summary>
	/// Accepts a move only during a tab drag whose payload has no files, which leaves file drops to
	/// OnDragOverFile.
	/// </summary>
	private void OnTabStripDragOver(object sender, DragEventArgs e)
	{
		if (_draggedTab is null || e.DataView.Contains(StandardDataFormats.StorageItems))
		{
			return;
		}
		e.AcceptedOperation = DataPackageOperation.Move;
	}

	private void OnTabStripDrop(object sender, DragEventArgs e)
	{
		var tab = _draggedTab;
		if (tab is null || e.DataView.Contains(StandardDataFormats.StorageItems))
		{
			return;
		}
		var x = e.GetPosition(Tabs).X;
		var others = Tabs.TabItems.OfType<TabViewItem>().Where(t => t != tab).ToList();
		// The drop index is the number of other tabs whose midpoint lies left of the pointer.
		var target = others.Count(t => t.TransformToVisual(Tabs).TransformPoint(default).X + t.ActualWidth / 2 < x);
		var before = Tabs.TabItems.IndexOf(tab);
		// Runs after this handler returns. It does nothing if the tab has already moved from where
		// it was at drop time, if the target equals its old index, or if the tab carries no
		// document.
		DispatcherQueue.TryEnqueue(() =>
		{
			if (Tabs.TabItems.IndexOf(tab) != before || before == target || tab.Tag is not NoteDocument doc)
			{
				return;
			}
			// The tab is moved and selected with syncing on, so the controller receives exactly
			// one Move and at most one Activate, both made explicitly below.
			_syncingTabs = true;
			Tabs.TabItems.Remove(tab);
			Tabs.TabItems.Insert(target, tab);
			Tabs.SelectedItem = tab;
			_syncingTabs = false;
			_controller.Move(doc, target);
			if (doc != _controller.Active)
			{
				_controller.Activate(doc);
			}
		});
	}

	private void OnDocumentAdded(object? sender, NoteDocument doc) => AddTab(doc);

	/// <summary>
	/// Removes the tab silently and forgets the document's editor; a document with no tab or editor
	/// is tolerated.
	/// </summary>
	private void OnDocumentRemoved(object? sender, NoteDocument doc)
	{
		if (_tabs.Remove(doc.Id, out var tab))
		{
			_syncingTabs = true;
			Tabs.TabItems.Remove(tab);
			_syncingTabs = false;
		}
		_editors.Remove(doc.Id);
	}

	private void OnActiveChanged(object? sender, NoteDocument doc) => ShowDocument(doc);

	/// <summary>
	/// Selects the document's tab without echoing, swaps its editor into EditorHost, and refreshes
	/// the status, disk bar and find count.
	/// </summary>
	private void ShowDocument(NoteDocument doc)
	{
		if (_tabs.TryGetValue(doc.Id, out var tab) && Tabs.SelectedItem != tab)
		{
			_syncingTabs = true;
			Tabs.SelectedItem = tab;
			_syncingTabs = false;
		}
		var editor = EditorFor(doc);
		EditorHost.Content = editor.Element;
		UpdateStatus();
		ShowDiskBar();
		if (_findVisible)
		{
			RefreshFindCount();
		}
		// Focus is deferred and skipped while the find bar is open, so the find box keeps keyboard
		// focus when switching tabs during a search.
		if (IsLoaded && !_findVisible)
		{
			DispatcherQueue.TryEnqueue(editor.FocusEditor);
		}
	}

	/// <summary>
	/// Returns the cached editor, or creates one, loads the document's text and caret, applies the
	/// current options and zoom, and wires its events back to the controller.
	/// </summary>
	private TextBoxEditor EditorFor(NoteDocument doc)
	{
		if (_editors.TryGetValue(doc.Id, out var existing))
		{
			return existing;
		}
		var editor = new TextBoxEditor(Resources["NotesEditorStyle"] as Style);
		AutomationProperties.SetName(editor.Element, S("EditorName"));
		editor.Load(doc.Text, doc.Caret);
		editor.Apply(_controller.Options, _controller.Zoom);
		// Each edit pushes the editor's full text to the controller. Status and find count update
		// only for the active document.
		editor.TextChanged += (_, _) =>
		{
			_controller.Edited(doc, editor.Text);
			if (doc == Active)
			{
				UpdateStatus();
				if (_findVisible)
				{
					RefreshFindCount();
				}
			}
		};
		editor.SelectionChanged += (_, _) =>
		{
			// The caret position is stored on the controller so that a later Load, or UpdateStatus
			// before an editor exists, can use it.
			_controller.CaretMoved(doc, editor.SelectionStart);
			if (doc == Active)
			{
				UpdateStatus();
			}
		};
		// Each zoom step moves the zoom by 10, the same increment as the menu and shortcuts; for
		// example, one step up from 100 asks for 110.
		editor.ZoomRequested += (_, step) => _controller.SetZoom(_controller.Zoom + step * 10);
		_editors[doc.Id] = editor;
		return editor;
	}

	private void OnDocumentChanged(object? sender, NoteDocument doc)
	{
		UpdateTabChrome(doc, false);
		if (doc == Active)
		{
			UpdateStatus();
			ShowDiskBar();
		}
	}

	/// <summary>
	/// Reloads the editor with the controller's new text while keeping the caret, clamped to the
	/// new length; a caret at 500 in a 120-character text lands at 120.
	/// </summary>
	private void OnTextReplaced(object? sender, NoteDocument doc)
	{
		if (_editors.TryGetValue(doc.Id, out var editor))
		{
			editor.Load(doc.Text, Math.Min(editor.SelectionStart, doc.Text.Length));
		}
		if (doc == Active)
		{
			UpdateStatus();
		}
	}

	/// <summary>
	/// Always removes the previous bar first, so switching to a document that has not changed on
	/// disk hides it. Nothing is shown before the page has loaded.
	/// </summary>
	private void ShowDiskBar()
	{
		_diskBar?.Dispose();
		_diskBar = null;
		if (!IsLoaded || Active is not { ChangedOnDisk: true } doc)
		{
			return;
		}
		// Both actions capture the document active at the time the bar is shown, not whichever
		// document is active when they are clicked.
		_diskBar = _context.Feedback.ShowPageInfoBar("main", Severity.Warning, S("ChangedOnDiskTitle"), S("ChangedOnDiskMessage"),
		[
			new FeedbackAction(S("Reload"), () =>
			{
				_controller.Reload(doc);
				return Task.CompletedTask;
			}),
			new FeedbackAction(S("KeepMine"), () =>
			{
				_controller.KeepMine(doc);
				return Task.CompletedTask;
			}),
		]);
	}

	private void BuildMenus()
	{
		// The items builder is called twice because a XAML element can have only one parent. Each
		// call creates fresh items, and with them a second Recent submenu, Recover submenu and set
		// of toggles.
		foreach (var (title, items) in MenuModel())
		{
			// The same model fills both the wide menu bar and the narrow overflow flyout.
			var barItem = new MenuBarItem { Title = S(title) };
			foreach (var item in items())
			{
				barItem.Items.Add(item);
			}
			Menu.Items.Add(barItem);
			var subItem = new MenuFlyoutSubItem { Text = S(title) };
			foreach (var item in items())
			{
				subItem.Items.Add(item);
			}
			MoreFlyout.Items.Add(subItem);
		}
		// Fills the Recent and Recover submenus only after both copies have been registered by the
		// builders above.
		RefreshRecentMenus();
		RefreshRecoverMenus();
	}

	/// <summary>
	/// The gesture texts here only label the items; the keys that actually fire are registered in
	/// RegisterShortcuts, so a change to one must be mirrored in the other.
	/// </summary>
	private IEnumerable<(string Title, Func<IEnumerable<MenuFlyoutItemBase>> Items)> MenuModel()
	{
		yield return ("MenuFile", () =>
		[
			Item("MenuNewTab", "Ctrl+N", () => _controller.NewDocument(false)),
			Item("MenuOpen", "Ctrl+O", () => _ = _controller.OpenWithPickerAsync()),
			RecentMenu(),
			RecoverMenu(),
			new MenuFlyoutSeparator(),
			Item("MenuSave", "Ctrl+S", () => _ = SaveActiveAsync()),
			Item("MenuSaveAs", "Ctrl+Shift+S", () => _ = SaveActiveAsAsync()),
			Item("MenuSaveAll", "Ctrl+Alt+S", () => _ = _controller.SaveAllAsync()),
			new MenuFlyoutSeparator(),
			Item("MenuCloseTab", "Ctrl+W", () => _ = CloseActiveAsync()),
		]);
		yield return ("MenuEdit", () =>
		[
			Item("MenuUndo", "Ctrl+Z", () => ActiveEditor?.Undo()),
			Item("MenuRedo", "Ctrl+Y", () => ActiveEditor?.Redo()),
			new MenuFlyoutSeparator(),
			Item("MenuCut", "Ctrl+X", () => ActiveEditor?.Cut()),
			Item("MenuCopy", "Ctrl+C", () => ActiveEditor?.Copy()),
			Item("MenuPaste", "Ctrl+V", () => ActiveEditor?.Paste()),
			Item("MenuDelete", "Del", () => ActiveEditor?.ReplaceSelection("")),
			new MenuFlyoutSeparator(),
			Item("MenuFind", "Ctrl+F", () => ShowFind(false)),
			Item("MenuFindNext", "F3", () => FindStep(true)),
			Item("MenuFindPrevious", "Shift+F3", () => FindStep(false)),
			Item("MenuReplace", "Ctrl+H", () => ShowFind(true)),
			Item("MenuGoToLine", "Ctrl+G", () => _ = GoToLineAsync()),
			new MenuFlyoutSeparator(),
			Item("MenuSelectAll", "Ctrl+A", () => ActiveEditor?.SelectAll()),
			Item("MenuTimeDate", "F5", InsertTimeDate),
		]);
		yield return ("MenuView", () =>
		{
			var zoom = new MenuFlyoutSubItem { Text = S("MenuZoom") };
			zoom.Items.Add(Item("MenuZoomIn", "Ctrl+Plus", () => _controller.SetZoom(_controller.Zoom + 10)));
			zoom.Items.Add(Item("MenuZoomOut", "Ctrl+Minus", () => _controller.SetZoom(_controller.Zoom - 10)));
			zoom.Items.Add(Item("MenuZoomReset", "Ctrl+0", () => _controller.SetZoom(100)));
			return
			[
				zoom,
				Toggle("MenuWordWrap", o => o.WordWrap, on => _context.Settings.Set("wordWrap", on)),
				Toggle("MenuStatusBar", o => o.StatusBar, on => _context.Settings.Set("statusBar", on)),
			];
		});
	}

	/// <summary>
	/// A non-null keys string replaces only the displayed accelerator text; the item itself
	/// registers no key.
	/// </summary>
	private MenuFlyoutItem Item(string key, string? keys, Action run)
	{
		var item = new MenuFlyoutItem { Text = S(key) };
		if (keys != null)
		{
			item.KeyboardAcceleratorTextOverride = keys;
		}
		item.Click += (_, _) => run();
		return item;
	}

	/// <summary>
	/// Clicking flips IsChecked before the handler runs, so write receives the new state. The
	/// item's initial state comes from the controller's options, and ApplyOptions later re-syncs
	/// it.
	/// </summary>
	private ToggleMenuFlyoutItem Toggle(string key, Func<NotesOptions, bool> read, Action<bool> write)
	{
		var item = new ToggleMenuFlyoutItem { Text = S(key), IsChecked = read(_controller.Options) };
		item.Click += (_, _) => write(item.IsChecked);
		_toggles.Add((item, read));
		return item;
	}

	private MenuFlyoutSubItem RecentMenu()
	{
		var menu = new MenuFlyoutSubItem { Text = S("MenuRecent") };
		_recentMenus.Add(menu);
		return menu;
	}

	/// <summary>
	/// Each recent path appears by file name with the full path as its tooltip. An empty list shows
	/// a single disabled placeholder item.
	/// </summary>
	private void RefreshRecentMenus()
	{
		foreach (var menu in _recentMenus)
		{
			menu.Items.Clear();
			if (_controller.RecentFiles.Count == 0)
			{
				menu.Items.Add(new MenuFlyoutItem { Text = S("MenuRecentEmpty"), IsEnabled = false });
				continue;
			}
			foreach (var path in _controller.RecentFiles)
			{
				var item = new MenuFlyoutItem { Text = Path.GetFileName(path) };
				ToolTipService.SetToolTip(item, path);
				item.Click += (_, _) => _ = _controller.OpenAsync(path);
				menu.Items.Add(item);
			}
		}
	}

	private void OnRecentChanged(object? sender, EventArgs e) => RefreshRecentMenus();

	private MenuFlyoutSubItem RecoverMenu()
	{
		var menu = new MenuFlyoutSubItem { Text = S("MenuRecover") };
		_recoverMenus.Add(menu);
		return menu;
	}

	/// <summary>
	/// Builds each submenu as the kept notes, then a separator and the FiveX import item when
	/// available, then a separator and the clear item when notes exist. The disabled placeholder
	/// appears only if nothing else was added.
	/// </summary>
	private void RefreshRecoverMenus()
	{
		foreach (var menu in _recoverMenus)
		{
			menu.Items.Clear();
			foreach (var kept in _controller.Archive.Notes)
			{
				// The kept time is shown in local time with the current culture's short date and
				// time.
				var when = kept.KeptAt.LocalDateTime.ToString("g", CultureInfo.CurrentCulture);
				var item = new MenuFlyoutItem { Text = string.Format(CultureInfo.CurrentCulture, S("RecoverItem"), kept.Title, when) };
				var tip = string.Format(CultureInfo.CurrentCulture, S(kept.Reason == KeptReason.Session ? "RecoverTipSession" : "RecoverTipDiscarded"), when);
				ToolTipService.SetToolTip(item, kept.FilePath is { } path ? path + "\n" + tip : tip);
				item.Click += (_, _) => _controller.Recover(kept);
				menu.Items.Add(item);
			}
			if (_controller.FiveXNoteAvailable)
			{
				// With no kept notes, the FiveX item stands alone without a leading separator.
				if (menu.Items.Count > 0)
				{
					menu.Items.Add(new MenuFlyoutSeparator());
				}
				var fiveX = new MenuFlyoutItem { Text = S("RecoverFiveX") };
				ToolTipService.SetToolTip(fiveX, S("RecoverFiveXTip"));
				fiveX.Click += (_, _) => _controller.ImportFiveXNote();
				menu.Items.Add(fiveX);
			}
			if (_controller.Archive.Notes.Count > 0)
			{
				menu.Items.Add(new MenuFlyoutSeparator());
				var clear = new MenuFlyoutItem { Text = S("MenuClearKept") };
				clear.Click += (_, _) => _ = _controller.ClearKeptAsync();
				menu.Items.Add(clear);
			}
			if (menu.Items.Count == 0)
			{
				menu.Items.Add(new MenuFlyoutItem { Text = S("MenuRecoverEmpty"), IsEnabled = false });
			}
		}
	}

	private void OnArchiveChanged(object? sender, EventArgs e)
	{
		RefreshRecoverMenus();
		if (!_controller.HasOffer)
		{
			_offerBar?.Dispose();
			_offerBar = null;
		}
	}

	/// <summary>
	/// OfferShown is set before the bar appears, so the offer is shown at most once per controller
	/// even if OnLoaded runs again.
	/// </summary>
	private void ShowOfferBar()
	{
		if (_controller.OfferShown || !_controller.HasOffer)
		{
			return;
		}
		_controller.OfferShown = true;
		var count = _controller.PendingKept.Count;
		var parts = new List<string>();
		if (count == 1)
		{
			parts.Add(S("OfferKeptOne"));
		}
		else if (count > 1)
		{
			// Example: 3 kept notes plus the FiveX offer gives the kept-count text, the FiveX text
			// and the later text, joined by single spaces.
			parts.Add(string.Format(CultureInfo.CurrentCulture, S("OfferKept"), count));
		}
		if (_controller.OfferFiveX)
		{
			parts.Add(S("OfferFiveX"));
		}
		parts.Add(S("OfferLater"));
		_offerBar = _context.Feedback.ShowPageInfoBar("main", Severity.Info, S("OfferTitle"), string.Join(" ", parts),
		[
			new FeedbackAction(S("OfferBringBack"), () =>
			{
				_controller.BringBackOffer();
				return Task.CompletedTask;
			}),
			new FeedbackAction(S("OfferNotNow"), () =>
			{
				_controller.DismissOffer();
				return Task.CompletedTask;
			}),
		]);
	}

	/// <summary>
	/// All accelerators are scoped to Root. Zoom has both main-row and keypad variants for plus,
	/// minus and zero.
	/// </summary>
	private void RegisterShortcuts()
	{
		Key(VirtualKey.N, VirtualKeyModifiers.Control, () => _controller.NewDocument(false));
		Key(VirtualKey.O, VirtualKeyModifiers.Control, () => _ = _controller.OpenWithPickerAsync());
		Key(VirtualKey.S, VirtualKeyModifiers.Control, () => _ = SaveActiveAsync());
		Key(VirtualKey.S, VirtualKeyModifiers.Control | VirtualKeyModifiers.Shift, () => _ = SaveActiveAsAsync());
		// The Menu modifier is the Alt key, matching the Ctrl+Alt+S label shown in the File menu.
		Key(VirtualKey.S, VirtualKeyModifiers.Control | VirtualKeyModifiers.Menu, () => _ = _controller.SaveAllAsync());
		Key(VirtualKey.W, VirtualKeyModifiers.Control, () => _ = CloseActiveAsync());
		Key(VirtualKey.F, VirtualKeyModifiers.Control, () => ShowFind(false));
		Key(VirtualKey.H, VirtualKeyModifiers.Control, () => ShowFind(true));
		Key(VirtualKey.F3, VirtualKeyModifiers.None, () => FindStep(true));
		Key(VirtualKey.F3, VirtualKeyModifiers.Shift, () => FindStep(false));
		Key(VirtualKey.G, VirtualKeyModifiers.Control, () => _ = GoToLineAsync());
		Key(VirtualKey.F5, VirtualKeyModifiers.None, InsertTimeDate);
		Key(VirtualKey.Add, VirtualKeyModifiers.Control, () => _controller.SetZoom(_controller.Zoom + 10));
		Key(OemPlus, VirtualKeyModifiers.Control, () => _controller.SetZoom(_controller.Zoom + 10));
		Key(VirtualKey.Subtract, VirtualKeyModifiers.Control, () => _controller.SetZoom(_controller.Zoom - 10));
		Key(OemMinus, VirtualKeyModifiers.Control, () => _controller.SetZoom(_controller.Zoom - 10));
		Key(VirtualKey.Number0, VirtualKeyModifiers.Control, () => _controller.SetZoom(100));
		Key(VirtualKey.NumberPad0, VirtualKeyModifiers.Control, () => _controller.SetZoom(100));

		void Key(VirtualKey key, VirtualKeyModifiers modifiers, Action action)
		{
			var accelerator = new KeyboardAccelerator { Key = key, Modifiers = modifiers, ScopeOwner = Root };
			accelerator.Invoked += (_, e) =>
			{
				// Marking the event handled keeps the key from also reaching the focused editor or
				// find box.
				e.Handled = true;
				action();
			};
			Root.KeyboardAccelerators.Add(accelerator);
		}
	}

	/// <summary>
	/// Formats each accelerator as its modifier flags and key; for example, Control with Shift on S
	/// gives "Control, Shift+S".
	/// </summary>
	public IEnumerable<string> ShortcutGestures => Root.KeyboardAccelerators.Select(a => $"{a.Modifiers}+{a.Key}");

	private async Task SaveActiveAsync()
	{
		if (Active is { } doc)
		{
			await _controller.SaveAsync(doc);
		}
	}

	private async Task SaveActiveAsAsync()
	{
		if (Active is { } doc)
		{
			await _controller.SaveAsAsync(doc);
		}
	}

	private async Task CloseActiveAsync()
	{
		if (Active is { } doc)
		{
			await _controller.CloseAsync(doc);
		}
	}

	/// <summary>
	/// Prompts with the current line prefilled. The validator rejects anything that is not an
	/// integer between 1 and the line count, naming the count in its error. The returned text is
	/// parsed again before the caret is placed at the start of that line.
	/// </summary>
	public async Task GoToLineAsync()
	{
		var editor = ActiveEditor;
		if (editor is null)
		{
			return;
		}
		var text = editor.Text;
		var lines = TextFileCodec.LineCount(text);
		var (line, _) = TextFileCodec.Position(text, editor.SelectionStart);
		var error = string.Format(CultureInfo.CurrentCulture, S("GoToLineError"), lines);
		var input = await _context.Feedback.PromptAsync(new PromptRequest(
			S("GoToLineTitle"),
			S("GoToLineConfirm"),
			line.ToString(CultureInfo.CurrentCulture),
			null,
			S("GoToLineLabel"),
			value => !int.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.CurrentCulture, out var number) || number < 1 || number > lines
				? error
				: null));
		if (input is null || !int.TryParse(input.Trim(), NumberStyles.Integer, CultureInfo.CurrentCulture, out var target))
		{
			return;
		}
		editor.Select(TextFileCodec.LineStart(editor.Text, target), 0);
		editor.FocusEditor();
	}

	/// <summary>
	/// Inserts the current culture's short time, a space and the short date, replacing any
	/// selection.
	/// </summary>
	private void InsertTimeDate()
	{
		var now = DateTime.Now;
		ActiveEditor?.ReplaceSelection(now.ToString("t", CultureInfo.CurrentCulture) + " " + now.ToString("d", CultureInfo.CurrentCulture));
	}

	private void OnFindRequested(object? sender, EventArgs e)
	{
		if (IsLoaded)
		{
			ShowFind(false);
		}
	}

	/// <summary>
	/// Clears the controller's pending-find flag, shows the bar, and shows the replace row only
	/// when asked. A single-line selection becomes the query.
	/// </summary>
	public void ShowFind(bool replace)
	{
		_controller.FindPending = false;
		var wasVisible = _findVisible;
		_findVisible = true;
		FindBar.Visibility = Visibility.Visible;
		ReplaceBox.Visibility = replace ? Visibility.Visible : Visibility.Collapsed;
		ReplaceButtons.Visibility = ReplaceBox.Visibility;
		var editor = ActiveEditor;
		if (editor != null && editor.SelectionLength > 0)
		{
			// A single-line selection seeds the search.
			var selected = editor.Text.Substring(editor.SelectionStart, editor.SelectionLength);
			// A selection containing a carriage return is treated as multi-line and leaves the
			// existing query unchanged.
			if (!selected.Contains('\r'))
			{
				FindBox.Text = selected;
			}
		}
		RefreshFindCount();
		// The bar animates only when it newly appears; a repeated Ctrl+F or Ctrl+H while it is
		// open just refocuses the box.
		if (!wasVisible)
		{
			AnimateFindBar();
		}
		// Focus is deferred so it is applied after the visibility changes above, and the query is
		// selected for overtyping.
		DispatcherQueue.TryEnqueue(() =>
		{
			FindBox.Focus(FocusState.Programmatic);
			FindBox.SelectAll();
		});
	}

	/// <summary>
	/// Fades the bar in from 0 to 1 while sliding it down from 8 units above, both over 250 ms with
	/// the same easing. Nothing happens when the context disables animations.
	/// </summary>
	private void AnimateFindBar()
	{
		if (!_context.Motion.AnimationsEnabled)
		{
			return;
		}
		ElementCompositionPreview.SetIsTranslationEnabled(FindBar, true);
		var visual = ElementCompositionPreview.GetElementVisual(FindBar);
		var compositor = visual.Compositor;
		var easing = compositor.CreateCubicBezierEasingFunction(new Vector2(0f, 0f), new Vector2(0f, 1f));
		var fade = compositor.CreateScalarKeyFrameAnimation();
		fade.InsertKeyFrame(0f, 0f);
		fade.InsertKeyFrame(1f, 1f, easing);
		fade.Duration = TimeSpan.FromMilliseconds(250);
		var slide = compositor.CreateVector3KeyFrameAnimation();
		slide.InsertKeyFrame(0f, new Vector3(0f, -8f, 0f));
		slide.InsertKeyFrame(1f, Vector3.Zero, easing);
		slide.Duration = TimeSpan.FromMilliseconds(250);
		visual.StartAnimation("Opacity", fade);
		visual.StartAnimation("Translation", slide);
	}

	public void CloseFind()
	{
		_findVisible = false;
		FindBar.Visibility = Visibility.Collapsed;
		ActiveEditor?.FocusEditor();
	}

	private bool MatchCase => MatchCaseItem.IsChecked;

	private bool WrapAround => WrapAroundItem.IsChecked;

	/// <summary>
	/// An empty query opens the find bar instead of searching.
	/// </summary>
	public void FindStep(bool forward)
	{
		var editor = ActiveEditor;
		if (editor is null)
		{
			return;
		}
		if (FindBox.Text.Length == 0)
		{
			ShowFind(false);
			return;
		}
		var matches = TextSearch.FindAll(editor.Text, FindBox.Text, MatchCase);
		// A forward search starts after the current selection, so the selected match is skipped; a
		// backward search starts at its start. With a selection at 10 of length 3, forward
		// searches from 13.
		var from = forward ? editor.SelectionStart + editor.SelectionLength : editor.SelectionStart;
		if (TextSearch.Next(matches, from, forward, WrapAround) is { } next)
		{
			editor.Select(next, FindBox.Text.Length);
		}
		RefreshFindCount();
	}

	/// <summary>
	/// Shows empty for no editor or query, the no-results text for zero matches, and otherwise the
	/// total count.
	/// </summary>
	private void RefreshFindCount()
	{
		var editor = ActiveEditor;
		if (editor is null || FindBox.Text.Length == 0)
		{
			FindCount.Text = "";
			return;
		}
		var matches = TextSearch.FindAll(editor.Text, FindBox.Text, MatchCase);
		if (matches.Count == 0)
		{
			FindCount.Text = S("FindNoResults");
			return;
		}
		var index = matches.IndexOf(editor.SelectionStart);
		// A match counts as current only when the selection starts on a match and spans the query
		// length. With matches at 4, 20 and 37 and a 5-character selection at 20, the text reads 2
		// of 3.
		var current = index >= 0 && editor.SelectionLength == FindBox.Text.Length ? index + 1 : 0;
		FindCount.Text = current > 0
			? string.Format(CultureInfo.CurrentCulture, S("FindCountOf"), current, matches.Count)
			: string.Format(CultureInfo.CurrentCulture, S("FindCount"), matches.Count);
	}

	/// <summary>
	/// Replaces only when the selection equals the query under the same case rule as the search,
	/// then moves to the next match. With nothing matching selected, the first press only finds.
	/// </summary>
	public void ReplaceCurrent()
	{
		var editor = ActiveEditor;
		if (editor is null || FindBox.Text.Length == 0)
		{
			return;
		}
		var selected = editor.SelectionLength > 0 ? editor.Text.Substring(editor.SelectionStart, editor.SelectionLength) : "";
		var comparison = MatchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
		if (string.Equals(selected, FindBox.Text, comparison))
		{
			editor.ReplaceSelection(ReplaceBox.Text);
		}
		FindStep(true);
	}

	public int ReplaceAll()
	{
		var editor = ActiveEditor;
		if (editor is null || FindBox.Text.Length == 0)
		{
			return 0;
		}
		// The count comes from TextSearch. When matches exist, the whole text is replaced through
		// the editor, so its TextChanged handler pushes the result to the controller.
		var replaced = TextSearch.ReplaceAll(editor.Text, FindBox.Text, ReplaceBox.Text, MatchCase, out var count);
		if (count > 0)
		{
			editor.SelectAll();
			editor.ReplaceSelection(replaced);
		}
		RefreshFindCount();
		return count;
	}

	/// <summary>
	/// Sets all find inputs at once without showing the bar, then recounts.
	/// </summary>
	public void SetFind(string query, string replacement, bool matchCase, bool wrapAround)
	{
		FindBox.Text = query;
		ReplaceBox.Text = replacement;
		MatchCaseItem.IsChecked = matchCase;
		WrapAroundItem.IsChecked = wrapAround;
		RefreshFindCount();
	}

	private void OnFindTextChanged(object sender, TextChangedEventArgs e) => RefreshFindCount();

	private void OnFindOptionClick(object sender, RoutedEventArgs e) => RefreshFindCount();

	private void OnFindNextClick(object sender, RoutedEventArgs e) => FindStep(true);

	private void OnFindPreviousClick(object sender, RoutedEventArgs e) => FindStep(false);

	private void OnFindCloseClick(object sender, RoutedEventArgs e) => CloseFind();

	private void OnReplaceClick(object sender, RoutedEventArgs e) => ReplaceCurrent();

	private void OnReplaceAllClick(object sender, RoutedEventArgs e) => ReplaceAll();

	/// <summary>
	/// Enter finds the next match, or the previous one while Shift is held down; Escape closes the
	/// bar.
	/// </summary>
	private void OnFindKeyDown(object sender, KeyRoutedEventArgs e)
	{
		if (e.Key == VirtualKey.Enter)
		{
			var shift = InputKeyboardSource.GetKeyStateForCurrentThread(VirtualKey.Shift).HasFlag(Windows.UI.Core.CoreVirtualKeyStates.Down);
			FindStep(!shift);
			e.Handled = true;
			return;
		}
		if (e.Key == VirtualKey.Escape)
		{
			CloseFind();
			e.Handled = true;
		}
	}

	/// <summary>
	/// In the replace box, Enter replaces the current match and moves on; Escape closes the bar.
	/// </summary>
	private void OnReplaceKeyDown(object sender, KeyRoutedEventArgs e)
	{
		if (e.Key == VirtualKey.Enter)
		{
			ReplaceCurrent();
			e.Handled = true;
			return;
		}
		if (e.Key == VirtualKey.Escape)
		{
			CloseFind();
			e.Handled = true;
		}
	}

	/// <summary>
	/// Falls back to the document's stored text and caret when its editor has not been created yet.
	/// A one-character text uses the singular key.
	/// </summary>
	private void UpdateStatus()
	{
		var doc = Active;
		if (doc is null)
		{
			return;
		}
		var editor = ActiveEditor;
		var text = editor?.Text ?? doc.Text;
		var (line, column) = TextFileCodec.Position(text, editor?.SelectionStart ?? doc.Caret);
		StatusPosition.Text = string.Format(CultureInfo.CurrentCulture, S("StatusPosition"), line, column);
		StatusCharacters.Text = string.Format(CultureInfo.CurrentCulture, S(text.Length == 1 ? "StatusCharacter" : "StatusCharacters"), text.Length);
		StatusZoom.Text = string.Format(CultureInfo.CurrentCulture, S("StatusZoom"), _controller.Zoom);
		StatusLineEnding.Text = S(doc.LineEnding switch
		{
			LineEnding.Lf => "LineEndingLf",
			LineEnding.Cr => "LineEndingCr",
			_ => "LineEndingCrLf",
		});
		StatusEncoding.Text = S(doc.Encoding switch
		{
			TextEncodingKind.Utf8Bom => "EncodingUtf8Bom",
			TextEncodingKind.Utf16LE => "EncodingUtf16LE",
			TextEncodingKind.Utf16BE => "EncodingUtf16BE",
			TextEncodingKind.Ansi => "EncodingAnsi",
			_ => "EncodingUtf8",
		});
	}

	/// <summary>
	/// Example: a width of 400 collapses the extra items, 800 shows them, and 0 before the first
	/// measure keeps them visible.
	/// </summary>
	private void ApplyStatusWidth()
	{
		// A narrow page keeps only the position and zoom.
		var visibility = ActualWidth > 0 && ActualWidth < NarrowStatusWidth ? Visibility.Collapsed : Visibility.Visible;
		StatusSep1.Visibility = StatusCharacters.Visibility = StatusSep2.Visibility = StatusLineEnding.Visibility =
			StatusSep3.Visibility = StatusEncoding.Visibility = visibility;
	}

	/// <summary>
	/// Applies the zoom to every editor, hidden ones included, so a tab shows the current zoom as
	/// soon as it is switched to.
	/// </summary>
	private void OnZoomChanged(object? sender, EventArgs e)
	{
		foreach (var editor in _editors.Values)
		{
			editor.Apply(_controller.Options, _controller.Zoom);
		}
		UpdateStatus();
	}

	private void OnOptionsChanged(object? sender, EventArgs e) => ApplyOptions();

	/// <summary>
	/// Pushes the options to all editors, shows or hides the status bar, and re-checks every toggle
	/// item in both menu copies.
	/// </summary>
	private void ApplyOptions()
	{
		var options = _controller.Options;
		foreach (var editor in _editors.Values)
		{
			editor.Apply(options, _controller.Zoom);
		}
		StatusBar.Visibility = options.StatusBar ? Visibility.Visible : Visibility.Collapsed;
		foreach (var (item, read) in _toggles)
		{
			item.IsChecked = read(options);
		}
	}

	private void OnLayoutChanged(object? sender, Breakpoint e) => ApplyLayout();

	/// <summary>
	/// The full menu bar is shown at the Expanded breakpoint or wider; below it, the More button
	/// with the overflow flyout takes its place.
	/// </summary>
	private void ApplyLayout()
	{
		var wide = _context.Layout.Current >= Breakpoint.Expanded;
		Menu.Visibility = wide ? Visibility.Visible : Visibility.Collapsed;
		MoreButton.Visibility = wide ? Visibility.Collapsed : Visibility.Visible;
		ApplyStatusWidth();
	}

	/// <summary>
	/// Only drags that carry storage items are accepted, as copies with a drop caption; tab drags
	/// are left to the strip handlers.
	/// </summary>
	private void OnDragOverFile(object sender, DragEventArgs e)
	{
		if (!e.DataView.Contains(StandardDataFormats.StorageItems))
		{
			return;
		}
		e.AcceptedOperation = DataPackageOperation.Copy;
		e.DragUIOverride.Caption = S("DropCaption");
		e.Handled = true;
	}

	private async void OnDropFile(object sender, DragEventArgs e)
	{
		if (!e.DataView.Contains(StandardDataFormats.StorageItems))
		{
			return;
		}
		e.Handled = true;
		// The deferral keeps the drop operation open across the awaits below, and it is completed
		// in finally even if an open throws.
		var deferral = e.GetDeferral();
		try
		{
			var items = await e.DataView.GetStorageItemsAsync();
			// Files are opened one at a time in drop order; items that are not files, such as
			// folders, are skipped.
			foreach (var file in items.OfType<StorageFile>())
			{
				await _controller.OpenAsync(file.Path);
			}
		}
		finally
		{
			deferral.Complete();
		}
	}
}
