using System.Reflection;
using System.Text.Json;
using System.Xml.Linq;
using ArtistAssistant.Sdk;
using Microsoft.Extensions.Logging.Abstractions;

namespace ArtistAssistant.Plugins.Notes.Tests;

/// <summary>Answers an interface's calls by member name from <see cref="On"/>; anything else gets a default
/// (a completed task, a default result).</summary>
public class Proxy : DispatchProxy
{
    /// <summary>
    /// Keys are bare method names, so all overloads of a name share one answer.
    /// </summary>
    public Dictionary<string, Func<MethodInfo, object?[], object?>> On { get; } = [];

    protected override object? Invoke(MethodInfo? method, object?[]? args)
    {
        // A null argument array is passed on as an empty one, so answers can always index into it.
        if (On.TryGetValue(method!.Name, out var answer)) return answer(method, args ?? []);
        Type t = method.ReturnType;
        if (t == typeof(Task)) return Task.CompletedTask;
        // The task completes with a null result.
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Task<>)) return Done(method, null);
        // Value types get their default instance, while void and reference types get null.
        return t.IsValueType && t != typeof(void) ? Activator.CreateInstance(t) : null;
    }

    /// <summary>A finished Task&lt;T&gt; for the method's T.</summary>
    public static object Done(MethodInfo method, object? value) => typeof(Task).GetMethod(nameof(Task.FromResult))!
        .MakeGenericMethod(method.ReturnType.GenericTypeArguments[0]).Invoke(null, [value])!;

    /// <summary>
    /// Create&lt;T, Proxy&gt; yields a Proxy that also implements T. The cast through object
    /// reaches its On dictionary, and setup runs before the proxy is returned, so every answer is
    /// in place before any call.
    /// </summary>
    public static T Make<T>(Action<Proxy>? setup = null) where T : class
    {
        T proxy = Create<T, Proxy>();
        setup?.Invoke((Proxy)(object)proxy);
        return proxy;
    }
}

/// <summary>The host side of one activation, for tests: the plugin's data folder, its strings (read from its own
/// Resources.resw), settings, registrations, pickers, dialogs and the autosave timer, all inspectable.</summary>
public sealed class FakeHost
{
    /// <summary>
    /// Loaded once per test process from the Resources.resw copied next to the tests, mapping each
    /// data element's name to its value. An unknown key throws KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<string, string> Strings = XDocument
        .Load(Path.Combine(AppContext.BaseDirectory, "Strings", "Resources.resw")).Root!.Elements("data")
        .ToDictionary(d => (string)d.Attribute("name")!, d => (string)d.Element("value")!);

    public FakeHost(string dataFolder, string? legacyFolder = null)
    {
        // Created up front so settings files can be written without further checks.
        Directory.CreateDirectory(dataFolder);
        Context = Proxy.Make<IPluginContext>(c =>
        {
            Add(c, "get_Info", new PluginInfo("com.artistassistant.notes", "Notes", "1.0.0", "Artist Assistant", false, []));
            Add(c, "get_Logger", NullLogger.Instance);
            Add(c, "get_Strings", Proxy.Make<IPluginStrings>(p => p.On["Get"] = (_, a) => Strings[(string)a[0]!]));
            Add(c, "get_Storage", Proxy.Make<IPluginStorage>(p =>
            {
                p.On["get_DataFolder"] = (_, _) => dataFolder;
                // Each settings type is stored as JSON in a file named after the type's simple
                // name. When no file exists, a new instance comes from its parameterless
                // constructor.
                p.On["GetSettings"] = (m, _) => File.Exists(Path.Combine(dataFolder, m.ReturnType.Name))
                    ? JsonSerializer.Deserialize(File.ReadAllText(Path.Combine(dataFolder, m.ReturnType.Name)), m.ReturnType)
                    : Activator.CreateInstance(m.ReturnType);
                p.On["SaveSettings"] = (_, a) =>
                {
                    File.WriteAllText(Path.Combine(dataFolder, a[0]!.GetType().Name), JsonSerializer.Serialize(a[0], a[0]!.GetType()));
                    return null;
                };
            }));
            Add(c, "get_Settings", Proxy.Make<IPluginSettingsBuilder>(p =>
            {
                foreach (string kind in new[] { "Toggle", "Choice", "Number", "Text" })
                    p.On[kind] = (_, a) => { Settings.TryAdd((string)a[0]!, a[^1]); return p; };
                // The stored object is converted to the type the caller asked for.
                p.On["Get"] = (m, a) => Convert.ChangeType(Settings[(string)a[0]!], m.ReturnType);
                p.On["Set"] = (_, a) => Settings[(string)a[0]!] = a[1];
            }));
            Add(c, "get_Pages", Proxy.Make<IPageRegistry>(p =>
            {
                p.On["Register"] = (_, a) => Register(a[0]!);
                p.On["Navigate"] = (_, a) => { Navigations.Add((string)a[0]!); return null; };
            }));
            Add(c, "get_Widgets", Proxy.Make<IWidgetRegistry>(p => p.On["Register"] = (_, a) => Register(a[0]!)));
            Add(c, "get_Commands", Proxy.Make<ICommandRegistry>(p => p.On["Register"] = (_, a) => Register(a[0]!)));
            Add(c, "get_Files", Proxy.Make<IFilePickers>(p =>
            {
                // Each pick consumes one queued entry, and an empty queue throws
                // InvalidOperationException. Tests therefore enqueue the path before the action.
                p.On["PickOpenFileAsync"] = (m, _) => Proxy.Done(m, Picks.Dequeue());
                p.On["PickSaveFileAsync"] = (m, a) => { SuggestedNames.Add((string)a[0]!); return Proxy.Done(m, Picks.Dequeue()); };
            }));
            Add(c, "get_Feedback", Proxy.Make<IFeedback>(p =>
            {
                p.On["ChooseAsync"] = (m, _) => Proxy.Done(m, Choices.Dequeue());
                // The second argument is recorded as the error text.
                p.On["ShowErrorAsync"] = (_, a) => { Errors.Add((string)a[1]!); return Task.CompletedTask; };
            }));
            Add(c, "get_Dispatcher", Proxy.Make<IUiDispatcher>(p =>
            {
                // TryEnqueue goes unanswered: file-watcher notices never run, so none races a test.
                p.On["StartTimer"] = (_, a) =>
                {
                    // Only the latest timer action is kept. Its disposable clears Timer only while
                    // Timer still holds that action, so disposing an older timer cannot drop a
                    // newer one.
                    Action tick = (Action)a[1]!;
                    Timer = tick;
                    return new Undo(() => { if (Timer == tick) Timer = null; });
                };
            }));
            // Backslashes become forward slashes so Windows-style relative names resolve here. A
            // missing folder or file answers null.
            Add(c, "get_LegacyData", Proxy.Make<ILegacyData>(p => p.On["OpenRead"] = (_, a) =>
                legacyFolder is not null && Path.Combine(legacyFolder, ((string)a[0]!).Replace('\\', '/')) is var f && File.Exists(f)
                    ? File.OpenRead(f) : null));
        });
    }

    public IPluginContext Context { get; }
    public Dictionary<string, object?> Settings { get; } = [];
    public List<object> Registered { get; } = [];
    public List<string> Navigations { get; } = [];
    public Queue<string?> Picks { get; } = new();
    public List<string> SuggestedNames { get; } = [];
    public Queue<int> Choices { get; } = new();
    public List<string> Errors { get; } = [];
    /// <summary>The pending autosave, if any.</summary>
    public Action? Timer { get; private set; }

    public IEnumerable<CommandRegistration> Commands => Registered.OfType<CommandRegistration>();

    /// <summary>
    /// Single throws if no command, or more than one, has the id.
    /// </summary>
    public CommandRegistration Command(string id) => Commands.Single(c => c.Id == id);

    private static void Add(Proxy context, string getter, object value) => context.On[getter] = (_, _) => value;

    private Undo Register(object registration)
    {
        Registered.Add(registration);
        return new Undo(() => Registered.Remove(registration));
    }

    private sealed class Undo(Action undo) : IDisposable
    {
        public void Dispose() => undo();
    }
}
