namespace TELTATRO.FilesContext.Core.Keys;

/// <summary>Bin keys: an owner kind folder and a folder name, as "Storyboards:SB-0001 Title".</summary>
public static class FileKeys
{
    public static string Bin(string ownerKindFolder, string folderName) =>
        RelativePath.Normalize(ownerKindFolder) + ":" + RelativePath.Normalize(folderName);

    /// <summary>The bin's folder, always under its owner kind folder: "Storyboards/SB-0001 Title".</summary>
    public static string Folder(string bin)
    {
        var colon = bin.IndexOf(':');
        return RelativePath.Join(bin[..colon], bin[(colon + 1)..]);
    }
}
