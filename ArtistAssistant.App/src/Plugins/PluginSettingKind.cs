/*
 * Kinds of entry a plugin setting can be, from toggles to groups.
 */
namespace ArtistAssistant.App.Plugins;

public enum PluginSettingKind
{
    Toggle = 0,
    Choice = 1,
    Number = 2,
    Text = 3,
    Button = 4,
    Info = 5,
    Secret = 6,
    Custom = 7,
    Group = 8,
}
