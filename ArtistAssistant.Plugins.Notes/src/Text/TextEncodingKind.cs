namespace ArtistAssistant.Plugins.Notes.Text;

/// <summary>The encoding a file is written in (document model). Ansi = the system ANSI code page (legacy
/// codepage-1252 files).</summary>
public enum TextEncodingKind { Utf8, Utf8Bom, Utf16LE, Utf16BE, Ansi }
