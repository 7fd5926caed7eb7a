using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.UI.Xaml.Markup;

namespace ArtistAssistant.Sdk;

/// <summary>The host registers each plugin's strings against its assembly, so the plugin's XAML can find them.</summary>
public static class PluginStringRegistry
{
    private static readonly ConditionalWeakTable<Assembly, IPluginStrings> Strings = new();

    public static void Register(Assembly assembly, IPluginStrings strings) => Strings.AddOrUpdate(assembly, strings);

    /// <summary>A key of an assembly nothing was registered for comes back bracketed, as a missing string does.</summary>
    internal static string Get(Assembly assembly, string key)
        => Strings.TryGetValue(assembly, out var strings) ? strings.Get(key) : "[" + key + "]";
}

/// <summary>A plugin's string in its XAML: a plugin derives its own (e.g. <c>Str</c>) and writes
/// <c>{local:Str Key=Title}</c>; the key is looked up in the strings registered for the derived type's assembly.</summary>
public class PluginStringExtension : MarkupExtension
{
    public string Key { get; set; } = "";

    protected override object ProvideValue() => PluginStringRegistry.Get(GetType().Assembly, Key);
}
