namespace TELTATRO.FilesContext.Core.Files;

/// <summary>What a media file is.</summary>
public enum FileKind
{
    Image,
    Video,
    Audio,
}

/// <summary>A file's kind read from its extension.</summary>
public static class FileKindByExtension
{
    private static readonly HashSet<string> Images = new(StringComparer.OrdinalIgnoreCase)
        { ".png", ".jpg", ".jpeg", ".gif", ".webp", ".bmp", ".tif", ".tiff", ".heic" };
    private static readonly HashSet<string> Videos = new(StringComparer.OrdinalIgnoreCase)
        { ".mp4", ".mov", ".m4v", ".webm", ".mkv", ".avi" };
    private static readonly HashSet<string> Audios = new(StringComparer.OrdinalIgnoreCase)
        { ".mp3", ".wav", ".m4a", ".aac", ".ogg", ".flac" };

    /// <summary>Image, Video or Audio, case ignored; null for any other extension.</summary>
    public static FileKind? Of(string relativePath)
    {
        var extension = Path.GetExtension(relativePath);
        return Images.Contains(extension) ? FileKind.Image : Videos.Contains(extension) ? FileKind.Video
            : Audios.Contains(extension) ? FileKind.Audio : null;
    }
}

/// <summary>One file found in a folder, handed to an overlay.</summary>
public sealed record FileEntry;
