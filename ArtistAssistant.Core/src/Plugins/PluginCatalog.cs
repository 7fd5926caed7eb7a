/*
 * Keeps an in-memory list of installed plugins in step with plugins.json and the per-version
 * folders under Folder\Id\Version. Load reads the state file, finishes deletions an earlier run
 * couldn't do, then builds the list; until it runs, Plugins is empty and Plan sees nothing
 * installed. Every later change goes through Commit, which writes the state file via a temporary
 * file, rebuilds the list and raises Changed. Installs unpack into a randomly named .staging-
 * folder beside the target and move it into place. Old versions or removed plugins that can't be
 * deleted right away are recorded and retried on the next Load.
 */
using System.IO.Compression;
using System.Text.Json;

using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace ArtistAssistant.Core.Plugins;

/// <summary>
/// The plugins installed under <c>…\Plugins</c>: reading and changing what's there.
/// Nothing here loads a plugin's code, so a package can be installed and inspected
/// from a process that has nothing to do with the app.
/// </summary>
public sealed class PluginCatalog
{
    /// <summary>
    /// Rebuilt from _state by Reload; holds one entry per state record, including records whose
    /// files can't be read.
    /// </summary>
    private readonly List<InstalledPlugin> _plugins = [];
    private readonly ILogger _logger;
    /// <summary>
    /// Mirrors plugins.json; changes made here reach disk only through Save.
    /// </summary>
    private PluginStateFile _state = new();

    public PluginCatalog(string folder, ILogger<PluginCatalog>? logger = null)
    {
        Folder = folder;
        _logger = logger ?? NullLogger<PluginCatalog>.Instance;
    }

    public string Folder { get; }
    public string StateFile => Path.Combine(Folder, "plugins.json");

    public IReadOnlyList<InstalledPlugin> Plugins => _plugins;

    /// <summary>Something was installed, removed, or re-enabled.</summary>
    public event EventHandler? Changed;

    /// <summary>
    /// Ordinal id match that also returns plugins pending removal or with a Problem, so callers
    /// must check those flags themselves.
    /// </summary>
    public InstalledPlugin? Find(string id) =>
        _plugins.FirstOrDefault(p => p.Id == id);

    /// <summary>Read <c>plugins.json</c> and finish whatever an earlier process left part-way.</summary>
    public void Load()
    {
        // Pending deletions run before Reload, so plugins removed at this start never appear in
        // the list.
        _state = ReadState();
        ApplyPendingChanges();
        Reload();
    }

    // ---- Installing --------------------------------------------------------

    /// <summary>
    /// What installing <paramref name="package"/> would do. Throws a
    /// <see cref="PackageException"/> when dependencies aren't met
    /// (<see cref="PackageProblem.MissingDependency"/>) or another plugin already
    /// uses the same entry assembly name (<see cref="PackageProblem.AssemblyNameInUse"/>);
    /// downgrades are reported, not refused.
    /// </summary>
    public InstallPlan Plan(PluginPackage package)
    {
        var incoming = package.Manifest;
        var existing = Find(incoming.Id);

        foreach (var dependency in incoming.Dependencies)
        {
            // The result isn't checked here, since a manifest that went through Validate already
            // has a parseable minimum.
            dependency.TryGetMinimum(out var minimum);
            var have = Find(dependency.Id);
            // A dependency counts as missing when it is absent, waiting for removal, unreadable,
            // or too old: requiring ">=2.0.0" with 1.5.0 installed throws MissingDependency with
            // DependencyVersion "2.0.0".
            if (have is null || have.State.PendingRemoval || have.Problem is not null
                || !SemVersion.TryParse(have.Manifest.Version, out var installed) || installed < minimum)
            {
                throw new PackageException(PackageProblem.MissingDependency,
                        $"Requires {dependency.Id} {minimum} or later.")
                {
                    DependencyName = have?.Name ?? dependency.Id,
                    DependencyVersion = minimum.ToString(),
                };
            }
        }

        // Another plugin whose entry file name matches ignoring case ("lib/Foo.dll" against
        // "lib/foo.dll") blocks the install. The same id and plugins waiting for removal don't
        // count.
        var clash = _plugins.FirstOrDefault(p =>
                p.Id != incoming.Id && !p.State.PendingRemoval &&
                p.Manifest.EntryAssemblyName.Equals(incoming.EntryAssemblyName, StringComparison.OrdinalIgnoreCase));
        if (clash is not null)
        {
            throw new PackageException(PackageProblem.AssemblyNameInUse,
                    clash.Name + " already uses the assembly name " + incoming.EntryAssemblyName + ".");
        }

        if (existing is null)
        {
            return new(InstallKind.New, package, null);
        }
        // Reinstalling something marked for removal is treated as new, so InstallAsync switches it
        // back on.
        if (existing.State.PendingRemoval)
        {
            return new(InstallKind.New, package, existing);
        }
        // A broken or unparseable install is always offered as an Update, so the package can
        // repair it. The installed version is read from the state record, not from the manifest.
        if (existing.Problem is not null || !SemVersion.TryParse(existing.State.Version, out var installedVersion))
        {
            return new(InstallKind.Update, package, existing);
        }

        // For example, installing 2.0.0 over 1.5.0 gives a positive result and Update; equal
        // versions give SameVersion, which InstallAsync refuses.
        var comparison = incoming.ParsedVersion.CompareTo(installedVersion);
        return new(comparison > 0 ? InstallKind.Update
                 : comparison == 0 ? InstallKind.SameVersion
                 : InstallKind.Downgrade, package, existing);
    }

    /// <summary>
    /// Install a package — trusted, the caller has checked publisher trust.
    /// <paramref name="previousVersionInUse"/> is whether the currently installed
    /// version is loaded in a host process: when it is, it stays on disk until the
    /// next start.
    /// </summary>
    public async Task<InstalledPlugin> InstallAsync(InstallPlan plan, bool previousVersionInUse,
        IProgress<double>? progress = null, CancellationToken cancellationToken = default, string? source = null)
    {
        // Plans of kind SameVersion are refused outright.
        if (plan.Kind == InstallKind.SameVersion)
        {
            throw new InvalidOperationException("This version is already installed.");
        }

        var manifest = plan.Package.Manifest;
        var existing = plan.Existing;

        // Uninstalled a minute ago and reinstalled before the restart: put the
        // files back rather than fighting the restart for the folder.
        if (existing is { State.PendingRemoval: true } && existing.State.Version == manifest.Version
            && existing.Problem is null)
        {
            // The folder for this exact version is still on disk, so only the state flags change
            // and Update commits them; nothing is extracted.
            Update(manifest.Id, s =>
            {
                s.PendingRemoval = false;
                s.Enabled = true;
                s.Source = source;
                s.SignedBy = plan.Package.SignedBy?.Publisher;
            });
            progress?.Report(1);
            // Never null here: Update has just reloaded the list with a state record for this id.
            return Find(manifest.Id)!;
        }

        var pluginRoot = Path.Combine(Folder, manifest.Id);
        var target = Path.Combine(pluginRoot, manifest.Version);
        // Staging sits inside the plugin's own folder, so the move to target stays on one volume.
        // The random name keeps concurrent installs apart, and leftovers match the ".staging-*"
        // sweep in ApplyPendingChanges.
        var staging = Path.Combine(pluginRoot, ".staging-" + Guid.NewGuid().ToString("N"));

        // Runs on the thread pool; if extraction throws or is cancelled, the staging folder stays
        // until the next Load sweeps it.
        await Task.Run(() => Extract(plan.Package, staging, progress, cancellationToken), cancellationToken);

        try
        {
            // Directory.Move fails when the destination exists, so a folder already holding this
            // version, as when repairing a broken install, is removed first.
            if (Directory.Exists(target))
            {
                Directory.Delete(target, true);
            }
            Directory.Move(staging, target);
        }
        catch
        {
            // The half-moved staging copy is removed before the error propagates; the state file
            // is left untouched.
            TryDelete(staging);
            throw;
        }

        // A state record is created the first time an id is installed.
        var state = _state.Plugins.FirstOrDefault(p => p.Id == manifest.Id);
        if (state is null)
        {
            state = new() { Id = manifest.Id };
            _state.Plugins.Add(state);
        }

        // Empty on a first install. When updating 1.0.0 to 1.1.0 while 1.0.0 is loaded, or when
        // its folder can't be deleted, "1.0.0" is added to StaleVersions for ApplyPendingChanges
        // to remove later.
        var superseded = state.Version;
        if (superseded.Length > 0 && superseded != manifest.Version)
        {
            if (previousVersionInUse || !TryDelete(Path.Combine(pluginRoot, superseded)))
            {
                if (!state.StaleVersions.Contains(superseded))
                {
                    state.StaleVersions.Add(superseded);
                }
            }
        }

        // The version being put back now is no longer waiting to be deleted.
        state.StaleVersions.Remove(manifest.Version);

        state.Version = manifest.Version;
        state.PendingRemoval = false;
        state.SignedBy = plan.Package.SignedBy?.Publisher;
        state.InstalledAt = DateTimeOffset.Now;
        state.Source = source;
        // Only a new install is switched on; updates and downgrades keep whatever enabled setting
        // the user chose.
        if (plan.Kind == InstallKind.New)
        {
            state.Enabled = true;
        }

        // Saves, rebuilds the list and raises Changed, so the Find below sees the new version.
        Commit();
        _logger.LogInformation("Installed {Id} {Version} ({Signed})", manifest.Id, manifest.Version,
                state.SignedBy is null ? "unsigned" : "signed by " + state.SignedBy);

        return Find(manifest.Id)!;
    }

    // ---- Uninstalling ------------------------------------------------------

    public void MarkPendingRemoval(string id) => Update(id, s => s.PendingRemoval = true);

    /// <summary>
    /// Clears the flag only; files that were still on disk are used again as they are.
    /// </summary>
    public void UndoRemoval(string id) => Update(id, s => s.PendingRemoval = false);

    /// <summary>
    /// An unknown id is ignored without saving or raising Changed. Any field the callback changes
    /// is persisted by Commit.
    /// </summary>
    public void Update(string id, Action<InstalledPluginState> change)
    {
        var state = _state.Plugins.FirstOrDefault(p => p.Id == id);
        if (state is null)
        {
            return;
        }

        change(state);
        Commit();
    }

    private void Commit()
    {
        // Saved before the rebuild, and Changed raised last, so handlers see the new list and a
        // matching file on disk.
        Save();
        Reload();
        Changed?.Invoke(this, EventArgs.Empty);
    }

    private void Reload()
    {
        _plugins.Clear();
        foreach (var state in _state.Plugins)
        {
            // The folder comes from the recorded version, so a version's files are read only while
            // the state points at it.
            var folder = Path.Combine(Folder, state.Id, state.Version);
            var manifestPath = Path.Combine(folder, "manifest.json");

            try
            {
                var manifest = ManifestReader.Parse(File.ReadAllText(manifestPath));
                // A manifest belonging to another id is still listed, with the mismatch as its
                // Problem.
                string? problem = manifest.Id != state.Id ? $"The manifest in {folder} belongs to {manifest.Id}." : null;
                _plugins.Add(new(state, manifest, folder, problem));
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or ManifestException)
            {
                _logger.LogWarning(ex, "Installed plugin {Id} {Version} can't be read", state.Id, state.Version);
                // Placeholder manifest: the id doubles as the name and it has no permissions, so
                // HasPermission is false for every key.
                var manifest = new PluginManifest { Id = state.Id, Name = state.Id, Version = state.Version };
                _plugins.Add(new(state, manifest, folder,
                        ex is ManifestException ? ex.Message : "Its files are missing (" + folder + ")."));
            }
        }
    }

    private void ApplyPendingChanges()
    {
        var changed = false;
        // Iterates over a copy because records are removed inside the loop.
        foreach (var state in _state.Plugins.ToList())
        {
            var pluginRoot = Path.Combine(Folder, state.Id);

            if (state.PendingRemoval)
            {
                // Deletes the whole plugin folder, every version included. When that fails, the
                // record keeps PendingRemoval and is retried on the next start.
                if (TryDelete(pluginRoot))
                {
                    _state.Plugins.Remove(state);
                    _logger.LogInformation("Removed uninstalled plugin {Id}", state.Id);
                    changed = true;
                }
                continue;
            }

            foreach (var stale in state.StaleVersions.ToList())
            {
                // A stale entry equal to the current version is dropped without deleting anything,
                // so the live install folder is never removed.
                if (stale == state.Version || TryDelete(Path.Combine(pluginRoot, stale)))
                {
                    state.StaleVersions.Remove(stale);
                    changed = true;
                }
            }
        }

        if (Directory.Exists(Folder))
        {
            // Removes staging folders left by interrupted installs at any depth; folders that
            // can't be deleted are logged and left for the next start.
            foreach (var staging in Directory.EnumerateDirectories(Folder, ".staging-*", SearchOption.AllDirectories).ToList())
            {
                TryDelete(staging);
            }
        }

        // Saves only when something changed; Load rebuilds the list afterwards, and no Changed
        // event is raised here.
        if (changed)
        {
            Save();
        }
    }

    // ---- Extraction and state files ---------------------------------------

    private static void Extract(PluginPackage package, string destination, IProgress<double>? progress,
        CancellationToken cancellationToken)
    {
        Directory.CreateDirectory(destination);
        // The prefix ends with a separator, so a sibling like "…\1.0.0-x" doesn't pass the
        // StartsWith check below.
        var full = Path.GetFullPath(destination);
        var prefix = full + Path.DirectorySeparatorChar;

        using var archive = ZipFile.OpenRead(package.SourcePath);

        // Each name is checked again below, so "../evil.exe" inside a package is
        // reported, not unpacked.
        var entries = PluginPackageReader.SafeEntries(archive);
        long done = 0;
        // At least 1 avoids division by zero when every entry is empty. With entries of 300 and
        // 700 bytes, progress reports 0.3, then 1.0.
        var total = Math.Max(1, entries.Sum(e => e.Length));
        var buffer = new byte[81920];

        foreach (var entry in entries)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // GetFullPath collapses any ".." segments before the prefix check, so an entry
            // resolving outside the destination throws Damaged.
            var target = Path.GetFullPath(Path.Combine(destination, entry.FullName.Replace('/', Path.DirectorySeparatorChar)));
            if (!target.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                throw new PackageException(PackageProblem.Damaged, "Unsafe path in the package: " + entry.FullName);
            }

            Directory.CreateDirectory(Path.GetDirectoryName(target)!);

            using var source = entry.Open();
            // File.Create overwrites a file of the same name written earlier in the loop.
            using var output = File.Create(target);
            int read;
            while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, read);
                done += read;
            }
            // Reported once per entry, not once per chunk read.
            progress?.Report(done / (double)total);
        }

        progress?.Report(1);
    }

    private PluginStateFile ReadState()
    {
        if (!File.Exists(StateFile))
        {
            return new();
        }

        try
        {
            // A file holding JSON null yields an empty state; records without an id or version are
            // dropped and null lists are replaced, so later code needn't check them.
            var state = JsonSerializer.Deserialize(File.ReadAllText(StateFile), PluginJsonContext.Default.PluginStateFile) ?? new();
            state.Plugins ??= [];

            state.Plugins.RemoveAll(p => p is null || string.IsNullOrWhiteSpace(p.Id) || string.IsNullOrWhiteSpace(p.Version));
            foreach (var plugin in state.Plugins)
            {
                plugin.RevokedPermissions ??= [];
                plugin.StaleVersions ??= [];
            }

            return state;
        }
        catch (Exception ex) when (ex is JsonException or IOException or UnauthorizedAccessException)
        {
            _logger.LogError(ex, "plugins.json is unreadable; set aside, starting with no plugins");
            try
            {
                // Kept as plugins.json.damaged, replacing any earlier copy. If that move fails it
                // is ignored, and the next Save overwrites the bad file.
                File.Move(StateFile, StateFile + ".damaged", true);
            }
            catch (Exception moveEx) when (moveEx is IOException or UnauthorizedAccessException)
            {
            }

            return new();
        }
    }

    private void Save()
    {
        Directory.CreateDirectory(Folder);
        // Written to a temporary file and then moved over the old one, so a failed write leaves
        // the previous plugins.json whole.
        var temp = StateFile + ".tmp";
        File.WriteAllText(temp, JsonSerializer.Serialize(_state, PluginJsonContext.Default.PluginStateFile));
        File.Move(temp, StateFile, true);
    }

    private bool TryDelete(string folder)
    {
        try
        {
            // A folder that doesn't exist counts as deleted.
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            return true;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            // False tells callers to keep the record so the deletion is retried on the next Load.
            _logger.LogWarning(ex, "Couldn't delete {Folder}; will retry on the next start", folder);
            return false;
        }
    }
}
