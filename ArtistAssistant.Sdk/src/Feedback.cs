using Microsoft.UI.Xaml;

namespace ArtistAssistant.Sdk;

/// <summary>Toasts, page info bars and dialogs, shown in the host's own style.</summary>
public interface IFeedback
{
    void Toast(Severity severity, string title, string message, FeedbackAction? action);
    IDisposable ShowPageInfoBar(string pageKey, Severity severity, string title, string message, FeedbackAction? action);
    IDisposable ShowPageInfoBar(string pageKey, Severity severity, string title, string message,
        IReadOnlyList<FeedbackAction> actions);
    Task<bool> ConfirmAsync(string title, string body, string confirmLabel, bool destructive);
    Task<int> ChooseAsync(string title, string? body, IReadOnlyList<DialogChoice> choices);
    Task<string?> PromptAsync(PromptRequest request);
    Task<int> ShowDialogAsync(string title, FrameworkElement content, IReadOnlyList<DialogChoice> choices);
    Task ShowErrorAsync(string title, string body, string? details);
    Task<IPluginDialog> OpenDialogAsync(PluginDialogRequest request);
}

/// <summary>Notifications in the host's notification centre, and the attention flag on the plugin.</summary>
public interface INotifier
{
    void Notify(Severity severity, string title, string message, FeedbackAction? action);
    void SetAttention(bool value);
}

/// <summary>A dialog the plugin opened and drives while it is open.</summary>
public interface IPluginDialog
{
    Task<int> Result { get; }
    bool IsOpen { get; }
    void SetChoices(IReadOnlyList<DialogChoice> choices);
    void Close(int result);
}

/// <summary>In the order of Core's NotificationSeverity, which the host casts it to and from.</summary>
public enum Severity { Info, Success, Warning, Error }

public enum DialogChoiceKind { Primary, Danger, Cancel }

public sealed record FeedbackAction(string Label, Func<Task> Run);

public sealed record DialogChoice(string Label, DialogChoiceKind Kind);

public sealed record PromptRequest(string Title, string ConfirmLabel, string? InitialValue, string? Body,
    string? InputLabel, Func<string, string?>? Validate);

public sealed record PluginDialogRequest(string Title, FrameworkElement Content, IReadOnlyList<DialogChoice> Choices,
    double? Width, bool FocusContent, Func<int, bool>? CanClose);
