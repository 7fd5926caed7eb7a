/*
 * Builds three common dialogs: an error box with optional copyable details, a choice dialog that
 * reports the picked index, and a text prompt that validates before closing. Each one turns its
 * arguments into a DialogSpec of buttons and passes it to ShowDialogAsync or OpenDialogAsync, then
 * maps the returned ButtonId back to a value.
 */
using System.Globalization;
using ArtistAssistant.App.Controls;
using ArtistAssistant.Sdk;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Automation.Peers;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Windows.ApplicationModel.DataTransfer;
using Windows.System;

namespace ArtistAssistant.App.Services.Feedback;

public static class StandardDialogs
{
	public static Task ShowErrorAsync(IFeedbackService feedback, string title, string body, string? details)
	{
		// With details, a Copy button is added that runs CopyText without closing the dialog, so
		// the user can copy and still press OK; without details only OK is shown.
		var buttons = details is null ? [new DialogButton("ok", Loc.Get("Dialog_OK"), DialogButtonKind.Primary)] : new[]
		{
			new DialogButton("copy", Loc.Get("Dialog_CopyDetails"), DialogButtonKind.Normal, ClosesDialog: false, Run: () => CopyText(details)),
			new DialogButton("ok", Loc.Get("Dialog_OK"), DialogButtonKind.Primary)
		};
		return feedback.ShowDialogAsync(new DialogSpec(title, body, buttons, Details: details, FocusButtonId: "ok"));
	}

	public static async Task<int> ChooseAsync(IFeedbackService feedback, string title, string body, IReadOnlyList<DialogChoice> choices, UIElement? content = null)
	{
		// Button ids are the choice indices as invariant-culture strings ("0", "1", ...), so the
		// returned id parses straight back to the index.
		var buttons = choices.Select((c, i) => new DialogButton(i.ToString(CultureInfo.InvariantCulture), c.Label,
			Kind: c.Kind switch
			{
				DialogChoiceKind.Primary => DialogButtonKind.Primary,
				DialogChoiceKind.Danger => DialogButtonKind.Danger,
				_ => DialogButtonKind.Normal,
			})).ToList();
		// Focus starts on the first Primary or Danger choice; if every choice is Normal,
		// FocusButtonId is null.
		var initial = buttons.FirstOrDefault(b => b.Kind != DialogButtonKind.Normal)?.Id;
		var result = await feedback.ShowDialogAsync(new DialogSpec(title, body, buttons, FocusButtonId: initial, Content: content));
		// Any ButtonId that doesn't parse as an integer, null included, yields -1.
		return int.TryParse(result.ButtonId, out var index) ? index : -1;
	}

	public static async Task<string?> PromptAsync(IAppWindow window, PromptRequest request)
	{
		var box = new TextBox { Text = request.InitialValue, Header = request.InputLabel, MinWidth = 120 };
		var error = new TextBlock { TextWrapping = TextWrapping.Wrap, Foreground = (Brush) Application.Current.Resources["AADangerTextBrush"], Visibility = Visibility.Collapsed, Margin = new(0, 8, 0, 0) };
		AutomationProperties.SetLiveSetting(error, AutomationLiveSetting.Assertive);
		var content = new StackPanel { Children = { box, error } };
		// session is assigned only once OpenDialogAsync returns, so Submit uses session?. and
		// closes nothing if it runs earlier.
		DialogSession? session = null;
		string? accepted = null;
		// Holds the text that last failed validation, so the error stays visible until the text
		// differs from it.
		string? rejected = null;
		void Submit()
		{
			// No validator or a null result accepts the text; any returned string is shown as the
			// error and the dialog stays open with the text selected.
			var problem = request.Validate?.Invoke(box.Text);
			if (problem is not null)
			{
				rejected = box.Text;
				error.Text = problem;
				error.Visibility = Visibility.Visible;
				box.Focus(FocusState.Programmatic);
				box.SelectAll();
			}
			else
			{
				accepted = box.Text;
				session?.Close("ok");
			}
		}
		// Enter submits exactly like the OK button; marking it handled keeps the key from being
		// processed further.
		box.KeyDown += (_, e) => { if (e.Key == VirtualKey.Enter) { e.Handled = true; Submit(); } };
		box.TextChanged += (_, _) => { if (box.Text != rejected) error.Visibility = Visibility.Collapsed; };
		box.Loaded += (_, _) => { box.Focus(FocusState.Programmatic); box.SelectAll(); };
		session = await window.OpenDialogAsync(new DialogSpec(request.Title, request.Body, new[]
		{
			new DialogButton("cancel", Loc.Get("Dialog_Cancel"), ClosesDialog: true),
			new DialogButton("ok", request.ConfirmLabel, Kind: DialogButtonKind.Primary, ClosesDialog: false, Run: Submit),
		}, Content: content));
		// Cancel or any other closing id returns null; "ok" returns the accepted text.
		return (await session.Completion).ButtonId == "ok" ? accepted : null;
	}

	private static void CopyText(string text)
	{
		var package = new DataPackage();
		package.SetText(text);
		Clipboard.SetContent(package);
	}
}
