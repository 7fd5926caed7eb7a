using ArtistAssistant.App.Services.Feedback;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace ArtistAssistant.App.Services;

/// <summary>The documents that ship beside the app (Docs/), shown in a dialog.</summary>
public static class AppDocuments
{
    public static Task ShowReleaseNotesAsync(IFeedbackService feedback)
        => ShowAsync(feedback, Loc.Get("Docs_ReleaseNotes_Title"), "ReleaseNotes.txt");

    public static Task ShowLicensesAsync(IFeedbackService feedback)
        => ShowAsync(feedback, Loc.Get("Docs_Licenses_Title"), "ThirdPartyNotices.txt");

    private static async Task ShowAsync(IFeedbackService feedback, string title, string name)
    {
        var file = Path.Combine(AppContext.BaseDirectory, "Docs", name);
        var text = File.Exists(file) ? await File.ReadAllTextAsync(file) : Loc.Get("Docs_Missing");
        var content = new ScrollViewer
        {
            MaxHeight = 420,
            Content = new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, IsTextSelectionEnabled = true },
        };
        await feedback.ShowDialogAsync(new DialogSpec(title, Content: content,
            Buttons: [new DialogButton("ok", Loc.Get("Dialog_OK"), DialogButtonKind.Primary)]));
    }
}
