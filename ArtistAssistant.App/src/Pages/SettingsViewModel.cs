/*
 * Mirrors the stored application settings into bindable properties and writes each edit back at
 * once through ISettingsService.Update. Refresh copies the current settings into every property
 * while _refreshing is set, so the generated change hooks skip saving. It runs at construction and
 * on every settings Changed event, which lets resets and outside changes reach the controls. The
 * About group's labels and buttons are derived from UpdateService.State, and any update property
 * change raises a blanket PropertyChanged so all of them are read again. Dispose detaches both
 * handlers.
 */
using ArtistAssistant.App.Services;
using ArtistAssistant.App.Services.Feedback;
using ArtistAssistant.App.Services.Updates;
using ArtistAssistant.Core;
using ArtistAssistant.Core.Settings;
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace ArtistAssistant.App.Pages;

/// <summary>
/// Settings; auto-save. Every control maps to a typed
/// AppSettings property and commits on change.
/// </summary>
public sealed partial class SettingsViewModel : ObservableObject, IDisposable
{
  /// <summary>
  /// True only while Refresh is filling the properties. Save and OnBetaUpdatesChanged return early
  /// while it is set, so loading a value does not write that same value back or switch the update
  /// channel.
  /// </summary>
  private bool _refreshing;
  private readonly ISettingsService _settings;
  private readonly AppPaths _paths;
  private readonly ILauncher _launcher;
  private readonly BackupService _backup;
  private readonly IFeedbackService _feedback;

  /// <summary>
  /// Each index field holds an enum value as its int. Refresh casts the enum to int and SaveChoice
  /// converts back, so index 2 means the member whose value is 2.
  /// </summary>
  [ObservableProperty] private int _materialIndex;   // mirrors WindowMaterial
  [ObservableProperty] private int _accentIndex;     // mirrors AccentColor
  [ObservableProperty] private int _densityIndex;    // mirrors Density
  [ObservableProperty] private int _animationsIndex; // mirrors AnimationPreference
  /// <summary>
  /// No change hook saves this property. A new folder is stored only through SetPluginFolder.
  /// </summary>
  [ObservableProperty] private string _pluginFolder = "";
  [ObservableProperty] private bool _inAppPopups;
  [ObservableProperty] private bool _windowsNotifications;
  [ObservableProperty] private bool _doNotDisturb;
  [ObservableProperty] private bool _sound;
  [ObservableProperty] private bool _loadOnStartup;
  [ObservableProperty] private bool _safeMode;
  [ObservableProperty] private bool _allowUnsigned;
  [ObservableProperty] private bool _startWithWindows;
  [ObservableProperty] private int _closeActionIndex;   // mirrors CloseAction
  [ObservableProperty] private int _openOnIndex;        // mirrors StartPage
  [ObservableProperty] private bool _developerMode;
  [ObservableProperty] private bool _betaUpdates;

  /// <summary>The app version for the About group.</summary>
  public string VersionText => Loc.Format("Settings_VersionFormat", AppInfo.Version);

  public SettingsViewModel(ISettingsService settings, AppPaths paths, ILauncher launcher,
    UpdateService updates, BackupService backup, IFeedbackService feedback)
  {
    this._settings = settings;
    this._paths = paths;
    this._launcher = launcher;
    this._backup = backup;
    this._feedback = feedback;
    this.Updates = updates;
    // Refresh runs before the Changed subscription, and the _refreshing flag keeps this first fill
    // from saving anything.
    this.Refresh();
    this._settings.Changed += this.OnSettingsChanged;
    this.Updates.PropertyChanged += this.OnUpdatesChanged;
  }

  /// <summary>The shared update flow; About offers the Updates buttons from it.</summary>
  public UpdateService Updates { get; }

  private UpdateState UpdateState => this.Updates.State;
  /// <summary>
  /// An empty string stands in when no target version is known, so the Loc.Format calls always
  /// receive a non-null argument.
  /// </summary>
  private string Target => this.Updates.TargetVersion ?? "";

  // Re-derive the About offer state whenever the update state changes.
  private void OnUpdatesChanged(object? sender, PropertyChangedEventArgs e) => this.OnPropertyChanged(string.Empty);

  /// <summary>
  /// Picks the subtitle from the update state. For example, Available with target "2.1" formats
  /// About_Available with "2.1". Idle, Checking, Unsupported and any other state fall to the plain
  /// version text.
  /// </summary>
  public string AboutSubtitle => this.UpdateState switch
  {
    UpdateState.Available => Loc.Format("About_Available", this.Target),
    UpdateState.Downloading => Loc.Format("About_Downloading", this.Target),
    UpdateState.Ready => Loc.Format("About_Ready", this.Target),
    UpdateState.UpToDate => Loc.Format("About_Latest", AppInfo.Version),
    _ => Loc.Format("Settings_VersionFormat", AppInfo.Version),
  };

  /// <summary>
  /// The check button stays visible in Unsupported, but CanCheck disables it and CheckToolTip
  /// supplies the reason.
  /// </summary>
  public bool ShowCheckButton => this.UpdateState is UpdateState.Unsupported or UpdateState.Idle;
  public bool CanCheck => this.UpdateState != UpdateState.Unsupported;
  public string? CheckToolTip => this.CanCheck ? null : Loc.Get("About_Unsupported");

  public bool ShowChecking => this.UpdateState == UpdateState.Checking;
  public bool ShowDownloadButton => this.UpdateState == UpdateState.Available;
  public string DownloadLabel => Loc.Format("About_Download", this.Target);
  public bool ShowProgress => this.UpdateState == UpdateState.Downloading;
  public double Percent => this.Updates.Percent;
  /// <summary>
  /// Uses the same Updates.Percent value as Percent, so the bar and its text always agree.
  /// </summary>
  public string PercentText => Loc.Format("About_Percent", this.Updates.Percent);
  public bool ShowRestartButton => this.UpdateState == UpdateState.Ready;
  public bool ShowUpToDate => this.UpdateState == UpdateState.UpToDate;

  [RelayCommand]
  private Task CheckForUpdates() => this.Updates.CheckAsync(userInitiated: true);
  [RelayCommand]
  private Task DownloadUpdate() => this.Updates.DownloadAsync();
  [RelayCommand]
  private void RestartToUpdate() => this.Updates.RestartToUpdate();
  [RelayCommand]
  private Task ShowReleaseNotes() => AppDocuments.ShowReleaseNotesAsync(this._feedback);
  [RelayCommand]
  private Task ShowLicenses() => AppDocuments.ShowLicensesAsync(this._feedback);
  [RelayCommand]
  private Task ImportBackup() => this._backup.ImportAsync();

  [RelayCommand]
  private Task ExportBackup() => this._backup.ExportAsync();

  [RelayCommand]
  private void OpenPluginFolder() => this._launcher.OpenFolder(this.PluginFolder);
  [RelayCommand]
  private void OpenLogsFolder() => this._launcher.OpenFolder(this._paths.LogsFolder);

  /// <summary>Applies a chosen plugin folder and saves it at once.</summary>
  public void SetPluginFolder(string path) =>
    this.Save(settings => settings.Plugins.Folder = path);

  /// <summary>Restores every setting to its default (used by the reset confirmation).</summary>
  public void ResetToDefaults() => this._settings.Update(settings => settings.ResetToDefaults());

  // Map a settings-page index onto a typed settings enum and save it. The
  // IsDefined guard rejects a stale SelectedIndex (-1) or any out-of-range index,
  // so no undefined enum value is ever stored.
  private void SaveChoice<T>(int index, Action<AppSettings, T> apply) where T : struct, Enum
  {
    // Enum.ToObject accepts any int, even one with no matching member, so the cast cannot fail and
    // must be checked afterwards. The index < 0 test rejects negatives even if the enum defines a
    // negative member.
    var value = (T)Enum.ToObject(typeof(T), index);
    if (index < 0 || !Enum.IsDefined(value)) return;
    this.Save(settings => apply(settings, value));
  }

  /// <summary>
  /// Every setting except the plugin folder and reset passes through here on its way to the
  /// settings service.
  /// </summary>
  private void Save(Action<AppSettings> change)
  {
    if (this._refreshing) return;
    this._settings.Update(change);
  }

  /// <summary>
  /// Reloads on every Changed event without looking at the sender or the arguments, so edits made
  /// by this view model are reloaded as well.
  /// </summary>
  private void OnSettingsChanged(object? sender, SettingsChangedEventArgs e) => this.Refresh();

  private void Refresh()
  {
    // The finally block clears the flag even if reading the settings throws. A flag left stuck at
    // true would silently stop every later save.
    this._refreshing = true;
    try
    {
      var settings = this._settings.Current;
      this.MaterialIndex = (int)settings.Appearance.Material;
      this.AccentIndex = (int)settings.Appearance.Accent;
      this.DensityIndex = (int)settings.Appearance.Density;
      this.AnimationsIndex = (int)settings.Appearance.Animations;
      this.InAppPopups = settings.Notifications.InAppPopups;
      this.WindowsNotifications = settings.Notifications.WindowsNotifications;
      this.DoNotDisturb = settings.Notifications.DoNotDisturb;
      this.Sound = settings.Notifications.Sound;
      // A null stored folder displays the default plugins folder from AppPaths instead.
      this.PluginFolder = settings.Plugins.Folder ?? this._paths.PluginsFolder;
      this.LoadOnStartup = settings.Plugins.LoadOnStartup;
      this.SafeMode = settings.Plugins.SafeMode;
      this.AllowUnsigned = settings.Plugins.AllowUnsigned;
      this.StartWithWindows = settings.Startup.StartWithWindows;
      // CloseAction and OpenOn round-trip through the same int casts as the appearance enums, and
      // SaveChoice guards them on the way back.
      this.CloseActionIndex = (int)settings.Startup.CloseAction;
      this.OpenOnIndex = (int)settings.Startup.OpenOn;
      this.DeveloperMode = settings.Advanced.DeveloperMode;
      this.BetaUpdates = settings.Updates.Beta;
    }
    finally
    {
      this._refreshing = false;
    }
  }

  /// <summary>
  /// Unhooks both services so their events no longer call into this view model after disposal.
  /// </summary>
  public void Dispose()
  {
    this._settings.Changed -= this.OnSettingsChanged;
    this.Updates.PropertyChanged -= this.OnUpdatesChanged;
  }

  /// <summary>
  /// The toolkit calls these hooks from the generated setters after a value changes. Each one saves
  /// only the single setting that the property mirrors.
  /// </summary>
  partial void OnMaterialIndexChanged(int value) => this.SaveChoice<WindowMaterial>(value, (settings, v) => settings.Appearance.Material = v);
  partial void OnAccentIndexChanged(int value) => this.SaveChoice<AccentColor>(value, (settings, v) => settings.Appearance.Accent = v);
  partial void OnDensityIndexChanged(int value) => this.SaveChoice<Density>(value, (settings, v) => settings.Appearance.Density = v);
  partial void OnAnimationsIndexChanged(int value) => this.SaveChoice<AnimationPreference>(value, (settings, v) => settings.Appearance.Animations = v);
  partial void OnInAppPopupsChanged(bool value) => this.Save(settings => settings.Notifications.InAppPopups = value);
  partial void OnWindowsNotificationsChanged(bool value) => this.Save(settings => settings.Notifications.WindowsNotifications = value);
  partial void OnDoNotDisturbChanged(bool value) => this.Save(settings => settings.Notifications.DoNotDisturb = value);
  partial void OnSoundChanged(bool value) => this.Save(settings => settings.Notifications.Sound = value);
  partial void OnLoadOnStartupChanged(bool value) => this.Save(settings => settings.Plugins.LoadOnStartup = value);
  partial void OnSafeModeChanged(bool value) => this.Save(settings => settings.Plugins.SafeMode = value);
  partial void OnAllowUnsignedChanged(bool value) => this.Save(settings => settings.Plugins.AllowUnsigned = value);
  partial void OnStartWithWindowsChanged(bool value) => this.Save(settings => settings.Startup.StartWithWindows = value);
  partial void OnCloseActionIndexChanged(int value) => this.SaveChoice<CloseAction>(value, (settings, v) => settings.Startup.CloseAction = v);
  partial void OnOpenOnIndexChanged(int value) => this.SaveChoice<StartPage>(value, (settings, v) => settings.Startup.OpenOn = v);
  partial void OnDeveloperModeChanged(bool value) => this.Save(settings => settings.Advanced.DeveloperMode = value);

  // Beta opt-in: saves the channel choice and switches the update flow to it.
  partial void OnBetaUpdatesChanged(bool value)
  {
    // This check is needed here as well as in Save, because Save's early return would not stop the
    // channel switch that follows.
    if (this._refreshing) return;
    this.Save(settings => settings.Updates.Beta = value);
    // Runs only after the Beta choice has been handed to the settings service, so the switch
    // follows the newly saved choice.
    this.Updates.SwitchChannelAsync();
  }
}
