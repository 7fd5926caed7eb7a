using Microsoft.UI.Input;
using Windows.System;

namespace ArtistAssistant.App.Plugins;

/// <summary>
/// Parses and normalises the keyboard gestures plugins register commands with.
/// </summary>
public static class Gesture
{
    /// <summary>
    /// Order of modifiers in normalised text, independent of how they were written.
    /// </summary>
    private static readonly string[] ModifierOrder = ["Ctrl", "Shift", "Alt", "Win"];

    /// <summary>Virtual key code of the comma key (VK_OEM_COMMA).</summary>
    private const VirtualKey CommaKey = (VirtualKey)188;

    /// <summary>
    /// Parses a gesture, returning its key and modifiers only if it is accepted.
    /// A gesture is accepted if its key is a function key or it includes Ctrl or Alt.
    /// Unrecognised modifiers and keys are rejected.
    /// </summary>
    public static bool TryParse(string text, out VirtualKey key, out VirtualKeyModifiers modifiers)
    {
        key = default;
        modifiers = VirtualKeyModifiers.None;

        // RemoveEmptyEntries makes "Ctrl++" one part, so a plus key cannot be expressed.
        var parts = text.Split('+', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        if (parts.Length == 0)
            return false;

        // All parts but the last must be modifiers; repeating one just sets its flag again.
        foreach (var part in parts[..^1])
        {
            var modifier = part.ToLowerInvariant() switch
            {
                "ctrl" or "control" => VirtualKeyModifiers.Control,
                "shift" => VirtualKeyModifiers.Shift,
                "menu" or "alt" => VirtualKeyModifiers.Menu,
                "windows" or "win" => VirtualKeyModifiers.Windows,
                _ => (VirtualKeyModifiers?)null,
            };
            if (modifier is null)
                return false;

            modifiers |= modifier.Value;
        }

        var keyText = parts[^1];
        // Relies on VirtualKey A..Z and Number0..9 being contiguous, e.g. '7' gives Number0 + 7.
        if (keyText.Length == 1 && char.IsAsciiLetterOrDigit(keyText[0]))
        {
            // VirtualKey.A..Z and Number0..9.
            key = char.IsAsciiDigit(keyText[0])
                ? VirtualKey.Number0 + (keyText[0] - '0')
                : VirtualKey.A + (char.ToUpperInvariant(keyText[0]) - 'A');
        }
        else if (keyText.Equals(",", StringComparison.Ordinal) || keyText.Equals("Comma", StringComparison.OrdinalIgnoreCase))
        {
            key = CommaKey;
        }
        else if (keyText.Equals("Esc", StringComparison.OrdinalIgnoreCase))
        {
            key = VirtualKey.Escape;
        }
        else if (!Enum.TryParse(keyText, ignoreCase: true, out key) || key == default)
        {
            return false;
        }

        // Shift or Win alone with a plain key is refused, so a gesture cannot take over ordinary
        // typing.
        return key is >= VirtualKey.F1 and <= VirtualKey.F24 ||
               modifiers.HasFlag(VirtualKeyModifiers.Control) ||
               modifiers.HasFlag(VirtualKeyModifiers.Menu);
    }

    /// <summary>
    /// <see cref="VirtualKeyModifiers"/> of a canonical modifier.
    /// </summary>
    private static VirtualKeyModifiers ToModifier(string name) => name switch
    {
        "Ctrl" => VirtualKeyModifiers.Control,
        "Shift" => VirtualKeyModifiers.Shift,
        "Alt" => VirtualKeyModifiers.Menu,
        _ => VirtualKeyModifiers.Windows,
    };

    /// <summary>
    /// Returns a canonical form of a gesture: its modifiers in <see cref="ModifierOrder"/> order,
    /// followed by the key name, joined with <c>+</c>, so that differently written forms of the same
    /// gesture compare equal.
    /// </summary>
    public static bool TryNormalize(string text, out string normalized)
    {
        normalized = "";
        if (!TryParse(text, out var key, out var modifiers))
            return false;

        // Example: "shift+ctrl+s" becomes "Ctrl+Shift+S".
        var parts = ModifierOrder.Where(m => modifiers.HasFlag(ToModifier(m))).ToList();
        parts.Add(key switch
        {
            CommaKey => "Comma",
            VirtualKey.Escape => "Escape",
            _ => key.ToString(),
        });
        normalized = string.Join('+', parts);
        return true;
    }
}
