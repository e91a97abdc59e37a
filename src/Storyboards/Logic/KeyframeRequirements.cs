using TELTATRO.FilesContext.Core.Files;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// The requirements a card still has before it is ready, resolved against the storyboard and
/// the project's media rows. A card can only be ready once each linked character and location
/// has a finished reference image.
/// </summary>
public static partial class KeyframeRequirements
{
    /// <summary>
    /// What a requirement card names the row that failed to resolve, so the user knows the
    /// card needs to be relinked rather than waiting on a reference picture.
    /// </summary>
    public const string MissingCharacterName = "Missing character";

    public const string MissingLocationName = "Missing location";

    /// <summary>
    /// What the card still requires. A card's own file is what makes a not-AI card ready, so
    /// its requirements are the file it still needs, plus the narration on an on-camera card.
    /// An AI card's reference pictures are the rest.
    /// </summary>
    /// <param name="storyboard">
    /// The whole storyboard, which holds the character, location and variant records the
    /// card's links point at and the story beats its scene carries.
    /// </param>
    /// <param name="keyframe">The card to check.</param>
    /// <param name="mediaRows">
    /// The project's media rows, used to tell whether the card's supplied file is still a
    /// placeholder or has a real name. Pass the project's rows for an answer that agrees with
    /// the Storyboard view; pass null when rows are not being loaded, and the link is taken at
    /// its word.
    /// </param>
    /// <returns>
    /// One requirement per file the card still needs or per link that does not yet point at a
    /// finished reference image, in the order the card links are kept.
    /// </returns>
    public static KeyframeReadiness Of(Storyboard storyboard, Keyframe keyframe, IEnumerable<MediaItem> mediaRows = null)
    {
        // Only a Generated card goes to the reference checks; every other making, including any
        // added later, is judged as a supplied file.
        var making = KeyframeMakings.Of(keyframe);
        var requirements = making == KeyframeMaking.Generated
            ? Generated(storyboard, keyframe, mediaRows)
            : SuppliedFile(keyframe, mediaRows);

        return new KeyframeReadiness(making, requirements);
    }

    /// <summary>
    /// What a supplied file still needs: the file itself, and for an on-camera card the
    /// narration as well.
    /// </summary>
    static List<KeyframeRequirement> SuppliedFile(Keyframe keyframe, IEnumerable<MediaItem> mediaRows)
    {
        // The file requirement is always first, so an on-camera card lists the file before the
        // narration.
        var requirements = new List<KeyframeRequirement>
        {
            Card(KeyframeRequirementKind.SuppliedFile, keyframe, HasSuppliedFile(keyframe, mediaRows), "Link the file."),
        };

        // Only an on-camera card needs narration. Narration that is only whitespace counts as not
        // written.
        if (keyframe.Source == KeyframeSource.OnCamera)
        {
            requirements.Add(Card(
                KeyframeRequirementKind.Narration,
                keyframe,
                !string.IsNullOrWhiteSpace(keyframe.Narration),
                "Write the narration."));
        }

        return requirements;
    }

    /// <summary>
    /// Whether the card's file is real rather than a placeholder or a name with nothing behind
    /// it. Checked against the project's rows, because the Storyboard view asks the same
    /// question when it draws the missing placeholder, and the two have to agree. With no rows
    /// to check, the link is taken at its word.
    /// </summary>
    static bool HasSuppliedFile(Keyframe keyframe, IEnumerable<MediaItem> mediaRows)
    {
        // A card with no linked file is unmet, whatever rows are passed.
        if (keyframe.AssetMediaItemID is not Guid assetID)
            return false;

        // A link whose ID is not among the passed rows is taken at its word, the same as passing
        // no rows.
        var row = mediaRows?.FirstOrDefault(row => row._id == assetID);
        if (row == null)
            return true;

        // A row that is present still fails when it is marked missing or is neither an image nor a
        // video, such as an audio file.
        return !row.IsMissing
            && (row.Kind == FileKind.Image || row.Kind == FileKind.Video);
    }

    /// <summary>
    /// Once the requirement is met, ToMeet is empty, so no old instruction is left showing.
    /// </summary>
    static KeyframeRequirement Card(KeyframeRequirementKind kind, Keyframe keyframe, bool isMet, string toMeet)
        => new(kind, keyframe._id, keyframe.ShotName(), isMet, isMet ? "" : toMeet);
}
