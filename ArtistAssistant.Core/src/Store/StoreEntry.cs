using System;
using System.Collections.Generic;
using ArtistAssistant.Core.Plugins;

namespace ArtistAssistant.Core.Store;

/// <summary>
/// One plugin in the store catalog — everything the
/// store page shows and the download needs. <c>DownloadUrl</c> may be a file:
/// address: the end-to-end test serves a .aaplugin from a local folder.
/// </summary>
public sealed record StoreEntry(
    string Id,
    string Name,
    string Publisher,
    SemVersion Version,
    SemVersion MinAppVersion,
    string Summary,
    IReadOnlyList<string> Description,
    IReadOnlyList<string> WhatsNew,
    Uri? Icon,
    IReadOnlyList<Uri> Screenshots,
    IReadOnlyList<string> Permissions,
    Uri DownloadUrl,
    long DownloadSize,
    string Sha256,
    /// <summary>The 5.x plugin this one replaces, if any.</summary>
    string? Replaces5x);
