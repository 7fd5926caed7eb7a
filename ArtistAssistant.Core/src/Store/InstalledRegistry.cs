using ArtistAssistant.Core.Plugins;

namespace ArtistAssistant.Core.Store;

/// <summary>
/// What the store remembers per installed plugin — in its own file, deliberately not in
/// <c>AppSettings</c>. The install confirm persists this *before* it extracts, because
/// a crash straddling that window must not look like a sideloaded plugin.
/// Written as one <c>id=version|enabled|signedby|fromstore|pending</c>
/// line per plugin, the same shape as the desktop's registry's.
/// </summary>
/// <param name="Version">The installed version. <see cref="StoreStatus.Resolve"/> compares
/// the *stored* pending version against it, not a flag the plugin itself keeps.</param>
/// <param name="Enabled">Whether the plugin loads at next launch. A plugin can be installed
/// and switched off, so enabled is not implied by being present.</param>
/// <param name="SignedBy">"Artist Assistant" only when the manifest verified under the
/// official key at install time; anything else is "File", and nothing that
/// says otherwise is ever shown as the official seal.</param>
/// <param name="FromStore">Whether the store knows this plugin, so a removed store entry
/// reads as "No longer in the store" rather than looking sideloaded forever.</param>
/// <param name="PendingVersion">The new version's folder name once a deferred replace has
/// been staged; cleared on the next launch when it swaps in.</param>
public sealed record InstalledInfo(
    string Id,
    SemVersion Version,
    bool Enabled,
    string SignedBy,
    bool FromStore,
    SemVersion? PendingVersion);

/// <summary>
/// Derives every per-plugin state the Store page shows — badges, banner lines, the
/// Update button's disabled reason — from the catalog identity, the installed registry
/// entry and the running version. Nothing else.
/// <para/>
/// No separate "state file" ever holds two states for one plugin, so none can disagree.
/// The title bar derives its dot from
/// `Updates()`'s count, not a listing of its own.
/// <para/>
/// <see cref="Resolve"/>, <see cref="Source"/>, <see cref="Updates"/> and
/// <see cref="NewPermissions"/> are pure functions of data — no file I/O, no network,
/// directly testable. The tiny reads/writes that build <c>InstalledInfo</c>
/// (`InstalledInfo`'s own comment above) live in the app's <c>StoreService</c>,
/// which holds the install flow they belong to — not here.
/// </summary>
public static class StoreStatus
{
    /// <summary>The exact value the desktop's own SignedBy line compares against.</summary>
    public const string OfficialPublisher = "Artist Assistant";

    /// <summary>
    /// Checks run in a fixed order: a staged restart beats an update, an update needs a
    /// store-signed install, and only then does Enabled choose between Installed and InstalledOff.
    /// </summary>
    public static StorePluginState Resolve(StoreEntry entry, InstalledInfo? installed, SemVersion appVersion)
    {
        // A catalog entry that isn't installed is gated on the app version alone. With
        // MinAppVersion 2.1.0 and a running 2.0.5 it reads NeedsNewerApp; with an equal version it
        // reads NotInstalled.
        if (installed is null)
        {
            return entry.MinAppVersion.CompareTo(appVersion) <= 0
                ? StorePluginState.NotInstalled
                : StorePluginState.NeedsNewerApp;
        }

        // A restart is still owed while the recorded pending version is newer than the
        // running copy.
        if (installed.PendingVersion is { } pending && pending.CompareTo(installed.Version) > 0)
        {
            // This runs before the update test, so a staged replace reads as a restart even when
            // the catalog already lists something newer. A PendingVersion equal to or older than
            // Version falls through to the checks below.
            return StorePluginState.RestartPending;
        }

        // An installed version newer than this catalog's entry — e.g. a side-loaded build
        // ahead of what's listed — is neither an update nor a downgrade; it just reads
        // "Installed".
        if (Source(entry, installed) == InstalledSource.Store &&
            entry.Version.CompareTo(installed.Version) > 0)
        {
            // Only store-sourced installs get here, so a File install never shows UpdateAvailable.
            // A newer catalog version that needs a newer app reads NeedsNewerApp, not
            // UpdateAvailable.
            return entry.MinAppVersion.CompareTo(appVersion) <= 0
                ? StorePluginState.UpdateAvailable
                : StorePluginState.NeedsNewerApp;
        }

        // Enabled is consulted only once no restart or update applies.
        return installed.Enabled ? StorePluginState.Installed : StorePluginState.InstalledOff;
    }

    /// <summary>
    /// With an entry present, the official signer string alone decides Store versus File. FromStore
    /// matters only when the catalog no longer lists the plugin.
    /// </summary>
    public static InstalledSource Source(StoreEntry? entry, InstalledInfo installed) =>
        entry is null
            ? installed.FromStore
                  ? InstalledSource.NotListed
                  : InstalledSource.File
            : installed.SignedBy == OfficialPublisher
                ? InstalledSource.Store
                : InstalledSource.File;

    /// <summary>
    /// Every catalog entry whose installed state is <see cref="StorePluginState.UpdateAvailable"/>
    /// — the single source for the page's "Update all (N)" banner, the title bar's dot,
    /// and "N Updates Ready".
    /// </summary>
    public static IReadOnlyList<StoreEntry> Updates(
        StoreCatalog catalog,
        IReadOnlyDictionary<string, InstalledInfo> installed,
        SemVersion appVersion)
    {
        // Catalog entries with no installed record are skipped. The result keeps catalog order,
        // and installed plugins missing from the catalog never appear.
        return
        [
            .. catalog.Plugins
                .Where(e => installed.TryGetValue(e.Id, out var i) &&
                            Resolve(e, i, appVersion) == StorePluginState.UpdateAvailable)
        ];
    }

    /// <summary>
    /// The permissions an update adds over what the installed version already held —
    /// empty means the updated confirm says "No new permissions requested".
    /// Case-/whitespace-sensitive exactly like the desktop's
    /// `Contains` — a manifest rewriting "files.read" with different casing reads as
    /// new, deliberately.
    /// </summary>
    public static IReadOnlyList<string> NewPermissions(
        IEnumerable<string> installedPermissions,
        IEnumerable<string> newPermissions)
    {
        // Matching is ordinal, so "Files.Read" and "files.read" count as different permissions. An
        // empty installed list makes every requested permission new.
        var old = installedPermissions.ToHashSet(StringComparer.Ordinal);
        // Distinct drops a permission the new manifest repeats, keeping its first occurrence. An
        // empty new list gives an empty result.
        return [.. newPermissions.Where(p => !old.Contains(p)).Distinct()];
    }

    /// <summary>
    /// The exact set a prompt-once bundled-update queue is keyed by
    /// — never today's reason count; arrive
    /// later, it doesn't re-trigger; change while shown, it re-triggers once. Sorted
    /// ordinal so an unordered source can't reorder the key's content.
    /// </summary>
    public static IReadOnlyList<string> UpdateKeys(IEnumerable<StoreEntry> updates) =>
    [
        .. updates
            .Select(u => $"{u.Id}@{u.Version}")
            .Order(StringComparer.Ordinal)
    ];
}
