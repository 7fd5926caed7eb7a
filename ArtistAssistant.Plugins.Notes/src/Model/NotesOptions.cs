/*
 * Turns the plugin's stored settings into one immutable options record, mapping string choices to
 * flags and a line-ending value and clamping the font size.
 */
using ArtistAssistant.Plugins.Notes.Text;
using ArtistAssistant.Sdk;

namespace ArtistAssistant.Plugins.Notes.Model;

/// <summary>Notes' settings snapshot: the window's shared font, display and startup options.</summary>
public sealed record NotesOptions(
    bool Mono, double FontSize, bool WordWrap, bool SpellCheck,
    bool StatusBar, bool ContinueSession, LineEnding DefaultLineEnding)
{
    /// <summary>
    /// Any font other than "sans" means monospace, and any startup other than "fresh" continues the
    /// session. Only "lf" yields Lf; everything else, Cr included, gives CrLf. Font size is kept
    /// within 8–48, so 60 becomes 48.
    /// </summary>
    public static NotesOptions From(IPluginSettingsBuilder s) => new(
        Mono: s.Get<string>("font") != "sans",
        FontSize: Math.Clamp(s.Get<double>("fontSize"), 8, 48),
        WordWrap: s.Get<bool>("wordWrap"),
        SpellCheck: s.Get<bool>("spellCheck"),
        StatusBar: s.Get<bool>("statusBar"),
        ContinueSession: s.Get<string>("startup") != "fresh",
        DefaultLineEnding: s.Get<string>("lineEndings") == "lf" ? LineEnding.Lf : LineEnding.CrLf);
}
