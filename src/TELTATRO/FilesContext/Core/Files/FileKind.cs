namespace TELTATRO.FilesContext.Core.Files;

/// <summary>What a media file is.</summary>
public enum FileKind
{
    Image,
    Video,
}

/// <summary>A file's kind read from its extension.</summary>
public static class FileKindByExtension
{
    private static readonly HashSet<string> Images = new(StringComparer.OrdinalIgnoreCase)
        { ".png", ".jpg", ".jpeg", ".gif", ".webp", ".bmp", ".tif", ".tiff", ".heic" };
    private static readonly HashSet<string> Videos = new(StringComparer.OrdinalIgnoreCase)
        { ".mp4", ".mov", ".m4v", ".webm", ".mkv", ".avi" };

    /// <summary>Image or Video, case ignored; null for any other extension.</summary>
    public static FileKind? Of(string relativePath)
    {
        var extension = Path.GetExtension(relativePath);
        return Images.Contains(extension) ? FileKind.Image : Videos.Contains(extension) ? FileKind.Video : null;
    }
}

/// <summary>One file found in a folder, handed to an overlay.</summary>
public sealed record FileEntry;
