/*
 * Checks the static text helpers behind the find bar and status bar: case-aware search, stepping
 * between matches, replace-all, line and column positions, and a decode-encode round trip.
 */
using ArtistAssistant.Plugins.Notes.Text;

namespace ArtistAssistant.Plugins.Notes.Tests;

/// <summary>The find bar's and the status bar's text rules (the page itself is a WinUI control, not built here).</summary>
public sealed class TextTests
{
    [Fact]
    public void Find_matches_by_case_steps_with_wrap_and_replace_all_counts()
    {
        string text = "Cat cat\rCAT dog";
        List<int> all = TextSearch.FindAll(text, "cat", matchCase: false);
        Assert.Equal([0, 4, 8], all);
        Assert.Equal([4], TextSearch.FindAll(text, "cat", matchCase: true));
        // Matches don't overlap: "aa" in "aaa" is found only at 0.
        Assert.Equal([0], TextSearch.FindAll("aaa", "aa", matchCase: true));

        // Next gives the first match after the position. Past the last match it gives null, or
        // wraps to 0, and going back from 0 wraps to 8.
        Assert.Equal(8, TextSearch.Next(all, 5, forward: true, wrapAround: false));
        Assert.Null(TextSearch.Next(all, 9, forward: true, wrapAround: false));
        Assert.Equal(0, TextSearch.Next(all, 9, forward: true, wrapAround: true));
        Assert.Equal(8, TextSearch.Next(all, 0, forward: false, wrapAround: true));

        Assert.Equal("dog dog\rdog dog", TextSearch.ReplaceAll(text, "cat", "dog", false, out int count));
        Assert.Equal(3, count);
        // With no match, the very same string instance comes back.
        Assert.Same(text, TextSearch.ReplaceAll(text, "bird", "x", false, out count));
        Assert.Equal(0, count);
    }

    [Fact]
    public void Lines_and_columns_count_each_kind_of_break_once()
    {
        string text = "ab\rcd\r\nef\ng";
        Assert.Equal((2, 2), TextFileCodec.Position(text, 4));
        Assert.Equal(4, TextFileCodec.LineCount(text));
        Assert.Equal((7, 0, text.Length), (TextFileCodec.LineStart(text, 3), TextFileCodec.LineStart(text, 1), TextFileCodec.LineStart(text, 9)));
    }

    [Fact]
    public void Only_CR_LF_and_CRLF_break_lines_so_a_form_feed_survives_open_and_save()
    {
        byte[] file = "page one\fpage two\u2028three\r\nfour"u8.ToArray();
        // The UTF-8 bytes are decoded as UTF-8, form feed and U+2028 stay as text, and CRLF
        // becomes CR. Encoding with the decoded ending gives the original bytes back.
        DecodedText decoded = TextFileCodec.Decode(file, 1252, LineEnding.Lf);
        Assert.Equal("page one\fpage two\u2028three\rfour", decoded.Text);
        Assert.Equal(file, TextFileCodec.Encode(decoded.Text, decoded.Encoding, decoded.LineEnding, 1252));
    }
}
