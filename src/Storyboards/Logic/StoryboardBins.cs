using TELTATRO.FilesContext.Core.Keys;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>The bin keys a storyboard's uploaded pictures
/// belong under. Pure.</summary>
public static class StoryboardBins
{
    /// <summary>The owner kind the pictures group under. One
    /// folder group per storyboard.</summary>
    public const string OwnerKindFolder = "Storyboards";

    /// <summary>The folder of a storyboard's default
    /// bin.</summary>
    public static string Default(Storyboard storyboard) =>
        FileKeys.Folder(FileKeys.Bin(
            OwnerKindFolder,
            BinHandle.Mint(
                storyboard.FriendlyID,
                storyboard.Title)));
}
