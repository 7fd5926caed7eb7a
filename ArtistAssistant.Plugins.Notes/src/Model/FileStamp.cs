namespace ArtistAssistant.Plugins.Notes.Model;

/// <summary>A file's identity at a point in time: last write and length. Equal stamps mean the file wasn't touched.</summary>
public sealed record FileStamp(DateTime LastWriteUtc, long Length)
{
    /// <summary>Null when the file is missing or can't be read.</summary>
    public static FileStamp? Of(string path)
    {
        try
        {
            FileInfo info = new(path);
            return info.Exists ? new FileStamp(info.LastWriteTimeUtc, info.Length) : null;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            return null;
        }
    }
}
