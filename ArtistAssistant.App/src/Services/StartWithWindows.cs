using Microsoft.Extensions.Logging;
using Microsoft.Win32;

namespace ArtistAssistant.App.Services;

/// <summary>
/// Starts AA6 with Windows through the Run registry key — HKCU, no elevation — and keeps the value in
/// step with the <c>Startup.StartWithWindows</c> setting.
/// </summary>
public sealed class StartWithWindows
{
    public const string ValueName = "ArtistAssistant6";
    public const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

    /// <summary>
    /// Used instead of the real Run key while <c>--data-root</c> is in force, so a test run never touches
    /// the user's own autostart entry.
    /// </summary>
    public const string TestRunKey = @"Software\ArtistAssistant6\Test\Run";

    private readonly StartupOptions _options;
    private readonly ILogger<StartWithWindows> _logger;

    public StartWithWindows(ISettingsService settings, StartupOptions options, ILogger<StartWithWindows> logger)
    {
        _options = options;
        _logger = logger;
        // Applies the saved setting at construction, so the Run value matches even before any
        // change.
        Apply(settings.Current.Startup.StartWithWindows);
        settings.Changed += (_, e) =>
        {
            // Only a change to this one setting touches the registry.
            if (e.Previous.Startup.StartWithWindows != e.Current.Startup.StartWithWindows)
            {
                Apply(e.Current.Startup.StartWithWindows);
            }
        };
    }

    /// <summary>
    /// <b>HKCU\…\Run</b>, or <see cref="TestRunKey"/> when <c>--data-root</c> is in force.
    /// </summary>
    public string KeyPath => _options.DataRoot is not null ? TestRunKey : RunKey;

    /// <summary>
    /// Always carries the minimized switch, because a logon start is background behaviour. A
    /// <c>--data-root</c> value is carried too when one is in force, so the autostarted instance is the
    /// same one that registered it.
    /// </summary>
    public string Command
    {
        get
        {
            var quoted = $"\"{Environment.ProcessPath}\" {StartupOptions.MinimizedArg}";
            // The data root is quoted so a path with spaces stays one argument.
            return _options.DataRoot is null ? quoted : $"{quoted} --data-root \"{_options.DataRoot}\"";
        }
    }

    /// <summary>
    /// What the registry actually holds right now.
    /// </summary>
    public string? CurrentValue()
    {
        using var key = Registry.CurrentUser.OpenSubKey(KeyPath);
        return key?.GetValue(ValueName) as string;
    }

    private void Apply(bool on)
    {
        try
        {
            // CreateSubKey makes the test key exist when it is missing.
            using var key = Registry.CurrentUser.CreateSubKey(KeyPath)!;
            if (on)
            {
                // Skips the write when the value already matches, leaving the key untouched.
                if (key.GetValue(ValueName) as string != Command)
                {
                    key.SetValue(ValueName, Command);
                }
            }
            else
            {
                // Turning off when no value exists is not an error.
                key.DeleteValue(ValueName, throwOnMissingValue: false);
            }
        }
        catch (Exception ex) when (ex is UnauthorizedAccessException or System.Security.SecurityException or IOException)
        {
            // Logged rather than thrown, so a blocked registry never breaks a settings change.
            _logger.LogError(ex, "Couldn't update Start with Windows");
        }
    }

    /// <summary>
    /// After an update the exe path often changes, and a Run key still pointing at the old one silently
    /// ignores the install. <b>Never writes where nothing exists</b>: toggling Start with Windows *off* must
    /// not be undone by the very next update.
    /// </summary>
    internal static void RefreshIfPresent(string exe)
    {
        try
        {
            // Opened rather than created, so a missing Run key stays missing.
            using var key = Registry.CurrentUser.OpenSubKey(RunKey, writable: true);
            if (key?.GetValue(ValueName) is string)
            {
                // Rewrites without --data-root; this only ever targets the real Run key.
                key.SetValue(ValueName, $"\"{exe}\" {StartupOptions.MinimizedArg}");
            }
        }
        catch (Exception ex) when (ex is UnauthorizedAccessException or System.Security.SecurityException or IOException)
        { /* Not worth failing an install over. */ }
    }

    internal static void Remove()
    {
        try
        {
            // Always the real Run key; the test key is not cleared here.
            using var key = Registry.CurrentUser.OpenSubKey(RunKey, writable: true);
            key?.DeleteValue(ValueName, throwOnMissingValue: false);
        }
        catch (Exception ex) when (ex is UnauthorizedAccessException or System.Security.SecurityException or IOException)
        { /* A stuck Run value must not abort the rest of the cleanup. */ }
    }
}
