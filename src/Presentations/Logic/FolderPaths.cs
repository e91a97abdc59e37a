namespace TELTATRO.VideoProducerContext.Core.Domain.Presentations.Logic;

/// <summary>
/// Picks the path rules a media folder entry lives—and can be searched—under.
///
/// A folder known from Windows is UNC (\\NAS\…) or drive-letter shaped, and those
/// have their own rules: separators, case blindness, a share as a two-part root
/// the browser must not climb past.  Anything else is handed to the platform's own
/// rules.  On a POSIX host Path.GetFullPath reads drive letters as relative
/// segments, so a path normalized there for storage never comes back as the folder
/// it was.  Deciding by shape rather than by platform is what lets one build keep
/// both worlds straight.
/// </summary>
public static class FolderPaths
{
    /// <summary>
    /// A drive letter counts only with a separator after the colon, so "C:" and "C:foo" go to host
    /// rules. &amp;&amp; binds before ||, so the UNC test stands on its own.
    /// </summary>
    public static bool IsWindowsShaped(string path) =>
        path.Length >= 3 && char.IsAsciiLetter(path[0]) && path[1] == ':'
                         && path[2] is '/' or '\\'
        || path.StartsWith("\\\\", StringComparison.Ordinal);

    /// <summary>True when a path names a location outright rather than one found
    /// underneath some other root.</summary>
    public static bool IsFullPath(string path)
    {
        if (string.IsNullOrWhiteSpace(path)) return false;

        var raw = path.Trim();
        return IsWindowsShaped(raw) || Path.IsPathFullyQualified(raw);
    }

    /// <summary>Strips trailing separators without trying to resolve the path--used
    /// to climb a Windows path a step at a time while it browses.</summary>
    public static string TrimEnd(string path)
    {
        var trimmed = path.Trim();

        if (!IsWindowsShaped(trimmed))
            return Path.TrimEndingDirectorySeparator(trimmed);

        // Trimming stops at the root, so "C:\" keeps its separator while "\\NAS\Music\" becomes
        // "\\NAS\Music".
        var floor = RootLength(trimmed);
        var end = trimmed.Length;

        while (end > floor && trimmed[end - 1] is '/' or '\\')
            end--;

        return trimmed[..end];
    }

    /// <summary>
    /// Turns a path the client gave us into the one we store and compare by:
    /// trimmed, resolved against the server's filesystem when it is POSIX-shaped,
    /// dot segments resolved and separators normalized otherwise.
    /// </summary>
    public static string Normalize(string path)
    {
        var trimmed = path.Trim();

        if (!IsWindowsShaped(trimmed))
            return Path.TrimEndingDirectorySeparator(Path.GetFullPath(trimmed));

        // Root segments that ".." may never pop: server and share for UNC, "C:" for a drive.
        // "C:\a\..\..\b" gives "C:\b".
        var floor = trimmed.StartsWith("\\\\", StringComparison.Ordinal) ? 2 : 1;
        // Dropping empty entries folds doubled and mixed separators and swallows the UNC lead-in,
        // which is put back below.
        var parts = trimmed.Split(_separators, StringSplitOptions.RemoveEmptyEntries);
        var resolved = new List<string>(parts.Take(floor));

        foreach (var part in parts.Skip(floor))
        {
            if (part == "..")
            {
                if (resolved.Count > floor)
                    resolved.RemoveAt(resolved.Count - 1);
                continue;
            }

            if (part == ".") continue;

            resolved.Add(part);
        }

        if (floor == 2) return @"\\" + string.Join('\\', resolved);
        // A lone drive keeps its backslash, since bare "C:" would not name the root.
        return resolved.Count == 1 ? resolved[0] + @"\" : string.Join('\\', resolved);
    }

    /// <summary>The folder above <paramref name="path"/>, or null at a drive root or
    /// share root--the boundary the browser must not climb past.</summary>
    public static string? ParentOf(string path)
    {
        var trimmed = TrimEnd(path);

        if (!IsWindowsShaped(trimmed))
            return Path.GetDirectoryName(trimmed);

        var floor       = RootLength(trimmed);
        var lastSlash   = trimmed.LastIndexOfAny(_separators);

        if (trimmed.Length <= floor || lastSlash < 0) return null;

        // A last separator inside the root means the parent is the root itself: "C:\a" gives
        // "C:\".
        return lastSlash >= floor ? trimmed[..lastSlash] : trimmed[..floor];
    }

    /// <summary>The last segment of <paramref name="path"/>; "" at a drive or share
    /// root.</summary>
    public static string NameOf(string path)
    {
        var trimmed = TrimEnd(path);

        if (!IsWindowsShaped(trimmed))
            return Path.GetFileName(trimmed);

        if (trimmed.Length <= RootLength(trimmed)) return "";

        var lastSlash = trimmed.LastIndexOfAny(_separators) + 1;
        return trimmed[lastSlash..];
    }

    /// <summary>One segment onto a path, with a single separator between them
    /// however those were terminated.</summary>
    public static string Combine(string parent, string name)
    {
        var trimmed = TrimEnd(parent);

        if (!IsWindowsShaped(trimmed))
            return Path.Combine(trimmed, name);

        // After TrimEnd only a drive root still ends in a separator, so Combine("C:\", "x") gives
        // "C:\x" with no doubled separator.
        return trimmed.EndsWith('\\') || trimmed.EndsWith('/') ? trimmed + name
                                                               : $@"{trimmed}\{name}";
    }

    /// <summary>How many characters at the front make up the root itself: three for
    /// a drive (C:\) and the server plus the share for UNC (\\NAS\Music), so a
    /// browser climbing the tree can stop at the boundary rather than .. out of the
    /// share.</summary>
    private static int RootLength(string path)
    {
        // Callers check the shape first, so anything not UNC here is a drive.
        if (!path.StartsWith("\\\\", StringComparison.Ordinal)) return 3;

        var server = path.IndexOfAny(_separators, 2);
        // "\\NAS" with no share is all root.
        if (server < 0) return path.Length;

        var share = path.IndexOfAny(_separators, server + 1);
        // The root stops before the separator that follows the share.
        return share < 0 ? path.Length : share;
    }

    private static readonly char[] _separators = ['\\', '/'];
}
