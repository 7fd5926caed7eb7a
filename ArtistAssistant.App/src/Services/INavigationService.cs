/*
 * Navigates a Frame by page key. Attach supplies the frame to drive, and Navigated reports the new
 * key.
 */
using Microsoft.UI.Xaml.Controls;
using System;

namespace ArtistAssistant.App.Services;

public interface INavigationService
{
    string CurrentKey { get; }
    bool CanGoBack { get; }
    void Attach(Frame frame);
    bool Navigate(string key, object parameter = null);
    void GoBack();
    event EventHandler<string> Navigated;
}
