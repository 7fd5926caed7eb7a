/*
 * Holds the current app settings and how they loaded. Update takes a callback that changes them,
 * and Changed and SaveFailed report what followed.
 */
using ArtistAssistant.Core.Settings;
using System;

namespace ArtistAssistant.App.Services;

public interface ISettingsService
{
    AppSettings Current { get; }
    SettingsLoadResult LoadResult { get; }
    void Update(Action<AppSettings> change);
    event EventHandler<SettingsChangedEventArgs> Changed;
    event EventHandler<Exception> SaveFailed;
}
