using System.Text;
using System.Text.RegularExpressions;

namespace ArtistAssistant.Plugins.Notes.Text;

/// <summary>Bytes to editor text and back: BOM or UTF-8 or the ANSI code page, and the file's line ending. The editor
/// (a TextBox) breaks lines with a lone CR, so decoded text uses CR and encoding writes the document's own ending.</summary>
public static class TextFileCodec
{
    static TextFileCodec() => Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

    private static readonly UTF8Encoding StrictUtf8 = new(false, throwOnInvalidBytes: true);

    public static DecodedText Decode(byte[] bytes, int ansiCodePage, LineEnding defaultLineEnding)
    {
        ReadOnlySpan<byte> b = bytes;
        (TextEncodingKind kind, string raw) = b switch
        {
            [0xEF, 0xBB, 0xBF, ..] => (TextEncodingKind.Utf8Bom, Encoding.UTF8.GetString(b[3..])),
            [0xFF, 0xFE, ..] => (TextEncodingKind.Utf16LE, Encoding.Unicode.GetString(b[2..])),
            [0xFE, 0xFF, ..] => (TextEncodingKind.Utf16BE, Encoding.BigEndianUnicode.GetString(b[2..])),
            _ => Utf8OrAnsi(b, ansiCodePage)
        };
        return new DecodedText(ToEditor(raw), kind, DetectLineEnding(raw) ?? defaultLineEnding);
    }

    private static (TextEncodingKind, string) Utf8OrAnsi(ReadOnlySpan<byte> b, int ansiCodePage)
    {
        try { return (TextEncodingKind.Utf8, StrictUtf8.GetString(b)); }
        catch (DecoderFallbackException) { return (TextEncodingKind.Ansi, Encoding.GetEncoding(ansiCodePage).GetString(b)); }
    }

    /// <summary>The first line break decides; none leaves it to the caller's default.</summary>
    private static LineEnding? DetectLineEnding(string text)
    {
        int i = text.AsSpan().IndexOfAny('\r', '\n');
        if (i < 0) return null;
        if (text[i] == '\n') return LineEnding.Lf;
        return i + 1 < text.Length && text[i + 1] == '\n' ? LineEnding.CrLf : LineEnding.Cr;
    }

    private static string ToEditor(string text) => ReplaceLineBreaks(text, "\r");

    /// <summary>Only CR LF, LF and CR: string.ReplaceLineEndings would also break at form feed, NEL, U+2028 and U+2029.</summary>
    private static string ReplaceLineBreaks(string text, string ending) => Regex.Replace(text, "\r\n|\r|\n", ending);

    public static bool FitsAnsi(string text, int ansiCodePage)
    {
        Encoding ansi = Encoding.GetEncoding(ansiCodePage, EncoderFallback.ExceptionFallback, DecoderFallback.ExceptionFallback);
        try { ansi.GetByteCount(text); return true; }
        catch (EncoderFallbackException) { return false; }
    }

    public static byte[] Encode(string text, TextEncodingKind encoding, LineEnding lineEnding, int ansiCodePage)
    {
        string body = ReplaceLineBreaks(text, lineEnding switch { LineEnding.Lf => "\n", LineEnding.Cr => "\r", _ => "\r\n" });
        Encoding enc = encoding switch
        {
            TextEncodingKind.Utf8Bom => new UTF8Encoding(true),
            TextEncodingKind.Utf16LE => new UnicodeEncoding(false, true),
            TextEncodingKind.Utf16BE => new UnicodeEncoding(true, true),
            TextEncodingKind.Ansi => Encoding.GetEncoding(ansiCodePage),
            _ => new UTF8Encoding(false)
        };
        return [.. enc.GetPreamble(), .. enc.GetBytes(body)];
    }

    // ---- Lines, 1-based, for the status bar and Go to line; CR, LF and CRLF each break once ----

    public static int LineCount(string text) => Position(text, text.Length).Line;

    public static (int Line, int Column) Position(string text, int offset)
    {
        offset = Math.Clamp(offset, 0, text.Length);
        int line = 1, start = 0;
        for (int i = 0; i < offset; i++)
        {
            if (EndsLine(text, i))
            {
                line++;
                start = i + 1;
            }
        }
        return (line, offset - start + 1);
    }

    public static int LineStart(string text, int line)
    {
        int current = 1;
        for (int i = 0; i < text.Length && current < line; i++)
            if (EndsLine(text, i) && ++current == line) return i + 1;
        return line <= 1 ? 0 : text.Length;
    }

    private static bool EndsLine(string text, int i) =>
        text[i] == '\n' || (text[i] == '\r' && (i + 1 >= text.Length || text[i + 1] != '\n'));
}
