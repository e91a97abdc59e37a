namespace TELTATRO.FilesContext.Core.Keys;

/// <summary>Folder names minted for bins.</summary>
public static class BinHandle
{
    private static readonly char[] NotInFolderNames = ['/', '\\', ':', '*', '?', '"', '<', '>', '|'];

    /// <summary>The friendly ID, then the name, as one folder name: characters no folder name
    /// may hold are dropped, runs of spaces folded, and a trailing dot or space trimmed.
    /// ("SB-0001", "A: B?") gives "SB-0001 A B".</summary>
    public static string Mint(string friendlyID, string name)
    {
        var text = new string($"{friendlyID} {name}"
            .Where(c => !char.IsControl(c) && Array.IndexOf(NotInFolderNames, c) < 0).ToArray());
        return string.Join(' ', text.Split(' ', StringSplitOptions.RemoveEmptyEntries)).TrimEnd('.', ' ');
    }
}
