/*
 * Holds everything the host gives one activation of a plugin, as one object per activation: its
 * identity, storage, strings, assets, the page, widget and command registries, settings, feedback,
 * file pickers, layout, motion preference, logging, UI dispatch, 5.x data and windows. A plugin
 * receives it in IPlugin.ActivateAsync.
 */
using Microsoft.Extensions.Logging;

namespace ArtistAssistant.Sdk;

/// <summary>Everything the host hands one activation of a plugin.</summary>
public interface IPluginContext
{
    PluginInfo Info { get; }
    IPluginStorage Storage { get; }
    IPluginStrings Strings { get; }
    IPluginAssets Assets { get; }
    IPageRegistry Pages { get; }
    IWidgetRegistry Widgets { get; }
    ICommandRegistry Commands { get; }
    IPluginSettingsBuilder Settings { get; }
    IFeedback Feedback { get; }
    INotifier Notifier { get; }
    IFilePickers Files { get; }
    ILayout Layout { get; }
    IMotionPreference Motion { get; }
    ILogger Logger { get; }
    IUiDispatcher Dispatcher { get; }
    ILegacyData LegacyData { get; }
    IPluginWindows Windows { get; }
}

public sealed record PluginInfo(string Id, string Name, string Version, string Author, bool IsSigned,
    IReadOnlyList<string> Permissions);
