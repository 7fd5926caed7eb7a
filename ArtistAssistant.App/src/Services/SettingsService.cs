using ArtistAssistant.Core.Settings;
using Microsoft.Extensions.Logging;

namespace ArtistAssistant.App.Services;

/// <summary>What a settings change was: the values before it and after it.</summary>
public sealed class SettingsChangedEventArgs(AppSettings previous, AppSettings current) : EventArgs
{
    public AppSettings Previous { get; } = previous;
    public AppSettings Current { get; } = current;
}

/// <summary>The settings in memory, read once at start and saved after every change.</summary>
public sealed class SettingsService : ISettingsService
{
    private readonly SettingsStore _store;
    private readonly ILogger _logger;

    public SettingsService(SettingsStore store, ILogger<SettingsService> logger)
    {
        _store = store;
        _logger = logger;
        LoadResult = store.Load();
        Current = LoadResult.Settings;
    }

    public AppSettings Current { get; }
    public SettingsLoadResult LoadResult { get; }

    public event EventHandler<SettingsChangedEventArgs>? Changed;
    public event EventHandler<Exception>? SaveFailed;

    /// <summary>A save that fails keeps the change in memory and raises SaveFailed.</summary>
    public void Update(Action<AppSettings> change)
    {
        var previous = SettingsStore.Clone(Current)!;
        change(Current);
        try
        {
            _store.Save(Current);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            _logger.LogError(ex, "Couldn't save settings to {File}", _store.FilePath);
            SaveFailed?.Invoke(this, ex);
        }
        Changed?.Invoke(this, new SettingsChangedEventArgs(previous, Current));
    }
}
