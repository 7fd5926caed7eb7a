namespace ArtistAssistant.Sdk;

/// <summary>The system file pickers; each returns null (or an empty list) when nothing is picked.</summary>
public interface IFilePickers
{
    Task<string?> PickOpenFileAsync(IReadOnlyList<string> extensions);
    Task<string?> PickSaveFileAsync(string suggestedName, IReadOnlyList<string> extensions);
    Task<string?> PickOpenFileAsync(IReadOnlyList<FileTypeChoice> choices);
    Task<IReadOnlyList<string>> PickOpenFilesAsync(IReadOnlyList<FileTypeChoice> choices, IPluginWindow? owner);
    Task<string?> PickSaveFileAsync(string suggestedName, IReadOnlyList<FileTypeChoice> choices, string? suggestedFolder);
    Task<string?> PickFolderAsync();
}

public sealed record FileTypeChoice(string Label, IReadOnlyList<string> Extensions);

/// <summary>Read access to the 5.x data, through copies, and the plugin's importer for it.</summary>
public interface ILegacyData
{
    string? Folder { get; }
    bool Exists { get; }
    bool Contains(string relativePath);
    Stream? OpenRead(string relativePath);
    string? CopyToDataFolder(string relativePath, string? destination);
    IDisposable SetImporter(ILegacyImporter importer);
    Task<string?> ImportAsync(IProgress<double> progress, CancellationToken cancellationToken);
    DateTimeOffset? LastImport { get; }
}

/// <summary>Implemented by a plugin that imports 5.x data: the paths to copy, and the import run over the copy.</summary>
public interface ILegacyImporter
{
    IReadOnlyList<string> LegacyPaths { get; }
    Task<string> ImportAsync(string folder, IProgress<double> progress, CancellationToken cancellationToken);
}
