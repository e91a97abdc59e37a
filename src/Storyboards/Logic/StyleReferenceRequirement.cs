using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// The video's style reference: the one image every card is drawn in. When the storyboard picks one
/// that is missing from disk, the requirement is reported as not met. Picking no image at all is a
/// choice, not a failure, so that is no requirement.
/// </summary>
public static class StyleReferenceRequirement
{
    /// <summary>
    /// The label the requirement carries, whether it is met or not.
    /// </summary>
    public const string Name = "Style reference";

    /// <summary>Null when the storyboard picked no style reference.</summary>
    public static KeyframeRequirement? Of(Storyboard storyboard, IEnumerable<MediaItem> rows)
    {
        // No picked image gives null, meaning no requirement at all, rather than an unmet one.
        if (storyboard.BasePrompt.StyleReferenceMediaItemID is not { } imageID)
        {
            return null;
        }

        // Met exactly when ReferenceImageFiles.OnDisk returns something for the picked ID.
        bool met = ReferenceImageFiles.OnDisk(rows, imageID) != null;

        // The message is empty when met and only names the fix when not.
        return new KeyframeRequirement(
            KeyframeRequirementKind.StyleReferenceImage,
            storyboard._id,
            Name,
            met,
            met ? "" : "The style reference image is missing: pick it again on the Base prompt.",
            false,
            false);
    }
}
