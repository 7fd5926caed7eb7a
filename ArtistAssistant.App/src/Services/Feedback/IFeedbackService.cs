/*
 * Routes user feedback to several surfaces: toasts, notifications that can carry a source plugin
 * id and action route, per-page info bars, app banners and dialogs.
 */
using ArtistAssistant.Sdk;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ArtistAssistant.App.Services.Feedback;

public interface IFeedbackService
{
    void Toast(Severity severity, string title, string message = null, FeedbackAction action = null);
    void Notify(Severity severity, string title, string message = null, FeedbackAction action = null, string sourcePluginId = null, string actionRoute = null);
    /// <summary>
    /// Info bars and banners return an IDisposable tied to the item shown, which callers keep.
    /// </summary>
    IDisposable ShowPageInfoBar(string pageKey, Severity severity, string title, string message = null, FeedbackAction action = null);
    /// <summary>
    /// This overload takes a list of actions instead of a single optional one.
    /// </summary>
    IDisposable ShowPageInfoBar(string pageKey, Severity severity, string title, string message, IReadOnlyList<FeedbackAction> actions);
    IDisposable ShowBanner(BannerKind kind, string version = null, Action restart = null);
    Task<DialogResult> ShowDialogAsync(DialogSpec spec);
}
