namespace ArtistAssistant.Plugins.Notes.Text;

/// <summary>A file's text as the editor holds it (line breaks as CR), with the encoding and line ending it was read in.</summary>
public sealed record DecodedText(string Text, TextEncodingKind Encoding, LineEnding LineEnding);
