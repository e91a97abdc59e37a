/*
 * Derives a presentation bin's storage names. MintFolderName builds the folder name from the
 * presentation's friendly id and prospect through BinHandle.Mint. Bin places that name under the
 * Presentations owner folder through FileKeys, and Folder derives the folder key from that bin
 * key.
 */
using TELTATRO.FilesContext.Core.Keys;
using TELTATRO.VideoProducerContext.Core.Domain.Presentations.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Presentations.Logic;

//The names a presentation's bin is stored under. Domain knowledge, not a WebClient path.
public static class PresentationBins
{
    public const string OwnerKindFolder = "Presentations";
    public const string FolderNotFound = "Folder not found. Is Dropbox running?";

    public static string MintFolderName(Presentation presentation)
    {
        return BinHandle.Mint(presentation.FriendlyID, presentation.Prospect);
    }

    public static string Bin(string folderName)
    {
        return FileKeys.Bin(OwnerKindFolder, folderName);
    }

    public static string Folder(string folderName)
    {
        return FileKeys.Folder(Bin(folderName));
    }
}
