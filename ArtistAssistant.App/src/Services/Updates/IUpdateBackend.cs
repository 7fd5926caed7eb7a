/*
 * Backend for app updates: it reports whether it is supported and the pending version, checks for
 * an update, downloads with integer progress reports, and applies the update on exit.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ArtistAssistant.App.Services.Updates;

public interface IUpdateBackend
{
    bool IsSupported { get; }
    string PendingVersion { get; }
    Task<string> CheckAsync(CancellationToken cancellationToken);
    Task DownloadAsync(Action<int> progress, CancellationToken cancellationToken);
    void ApplyOnExit();
}
