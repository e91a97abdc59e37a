namespace TELTATRO.FilesContext.Core.Keys;

/// <summary>Paths relative to an owner's folder, in the form media rows store them.</summary>
public static class RelativePath
{
    /// <summary>Forward slashes, no leading or trailing slash, empty and "." segments folded;
    /// case kept. "\Shots\.\\A\" gives "Shots/A".</summary>
    public static string Normalize(string path) =>
        string.Join('/', path.Replace('\\', '/').Split('/')
            .Where(segment => segment.Length > 0 && segment != "."));

    /// <summary>Everything before the last separator: "Shots/A/x.mp4" gives "Shots/A", and a
    /// root-level file gives "".</summary>
    public static string Parent(string path)
    {
        var normal = Normalize(path);
        var slash = normal.LastIndexOf('/');
        return slash < 0 ? "" : normal[..slash];
    }

    /// <summary>One "/" between the two; the name alone when the parent is empty.</summary>
    public static string Join(string parent, string name)
    {
        var folder = Normalize(parent);
        return folder.Length == 0 ? Normalize(name) : folder + "/" + Normalize(name);
    }

    /// <summary>Whether the path lies inside the folder, both compared normalised, case ignored;
    /// a path with a ".." segment never does.</summary>
    public static bool IsUnder(string path, string folder)
    {
        var normalFolder = Normalize(folder);
        var normalPath = Normalize(path);
        return normalFolder.Length > 0 && !normalPath.Split('/').Contains("..")
            && normalPath.StartsWith(normalFolder + "/", StringComparison.OrdinalIgnoreCase);
    }
}
