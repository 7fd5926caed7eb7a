using Microsoft.UI;
using Microsoft.UI.Input;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Input;
using Windows.System;
using Windows.UI;

namespace ArtistAssistant.App.Controls;

/// <summary>One command the palette can run.</summary>
public sealed record PaletteCommand(
    string Id, string Label, string Group, string Keys,
    Func<Task> Run);
