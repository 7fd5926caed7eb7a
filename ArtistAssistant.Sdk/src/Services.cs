using Microsoft.UI.Dispatching;

namespace ArtistAssistant.Sdk;

/// <summary>The plugin's own data folder, secrets and settings document.</summary>
public interface IPluginStorage
{
    string DataFolder { get; }
    string? GetSecret(string name);
    void SetSecret(string name, string? value);
    T GetSettings<T>() where T : new();
    void SaveSettings<T>(T value);
}

public interface IPluginStrings
{
    string Get(string key);
}

public interface IPluginAssets
{
    Uri GetUri(string relativePath);
}

public interface IMotionPreference
{
    bool AnimationsEnabled { get; }
    event EventHandler Changed;
}

/// <summary>The UI thread; StartTimer repeats until the returned handle is disposed.</summary>
public interface IUiDispatcher
{
    bool HasThreadAccess { get; }
    bool TryEnqueue(Action callback);
    bool TryEnqueue(DispatcherQueuePriority priority, Action callback);
    Task RunAsync(Func<Task> callback);
    IDisposable StartTimer(TimeSpan interval, Action tick);
}
