using TELTATRO.FilesContext.Core.Files;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

public static partial class KeyframeRequirements
{
    /// <summary>
    /// What a generated card still needs, in work order: who is in it and their reference
    /// images, where it is set and that place's images, links to records the storyboard no longer
    /// holds, then the start image prompt, the start image, the video prompt and the clip.
    /// </summary>
    static List<KeyframeRequirement> Generated(Storyboard storyboard, Keyframe keyframe, IEnumerable<MediaItem> mediaRows)
    {
        var requirements = new List<KeyframeRequirement>();
        var broken = new List<KeyframeRequirement>();
        var rows = mediaRows?.ToList();

        // A shot with no one on screen needs no characters at all.
        if (!keyframe.NoOneOnScreen)
        {
            if (keyframe.Characters.Count == 0)
                requirements.Add(Card(KeyframeRequirementKind.CharacterLinked, keyframe, false, "Say who is in the shot."));
            foreach (var link in keyframe.Characters.Distinct())
            {
                var sheet = storyboard.CharacterSheets.FirstOrDefault(candidate => candidate._id == link.CharacterSheetID);
                if (sheet is null)
                {
                    broken.Add(Broken(KeyframeRequirementKind.CharacterLinked, link.CharacterSheetID, MissingCharacterName,
                        "The character is gone: link the shot to another character."));
                    continue;
                }
                // An outfit of another sheet, or none, falls back to the sheet's own image.
                var outfit = sheet.Variants.FirstOrDefault(variant => variant._id == link.CharacterVariantID);
                var met = Finished(outfit is null ? sheet.ReferenceMediaItemID : outfit.MediaItemID, rows, FileKind.Image);
                requirements.Add(new(KeyframeRequirementKind.CharacterReferenceImage, sheet._id, sheet.Name, met,
                    met ? "" : "Make the reference image."));
            }
        }

        var location = KeyframeLocation.LocationOf(storyboard, keyframe);
        if (keyframe.LocationID is not { } locationID)
            requirements.Add(Card(KeyframeRequirementKind.LocationLinked, keyframe, false, "Say where the shot is set."));
        else if (location is null)
            broken.Add(Broken(KeyframeRequirementKind.LocationLinked, locationID, MissingLocationName,
                "The location is gone: link the shot to another location."));
        else
        {
            var met = Finished(location.ReferenceMediaItemID, rows, FileKind.Image);
            requirements.Add(new(KeyframeRequirementKind.LocationReferenceImage, location._id, location.Name, met,
                met ? "" : "Make the reference image."));
            if (KeyframeLocation.ViewOf(storyboard, keyframe) is { } view)
            {
                met = Finished(view.MediaItemID, rows, FileKind.Image);
                requirements.Add(new(KeyframeRequirementKind.LocationViewReferenceImage, view._id, location.Name + ", " + view.Name,
                    met, met ? "" : "Make the reference image."));
            }
        }
        requirements.AddRange(broken);

        var madeFrom = KeyframeMadeFrom.HasLink(keyframe);
        requirements.Add(madeFrom
            ? Card(KeyframeRequirementKind.StartImagePrompt, keyframe, !string.IsNullOrWhiteSpace(keyframe.ChangeFromSource), "Say what to change.")
            : Card(KeyframeRequirementKind.StartImagePrompt, keyframe, !string.IsNullOrWhiteSpace(keyframe.Prompt), "Write the start image prompt."));

        var startImage = Card(KeyframeRequirementKind.StartImage, keyframe, Finished(keyframe.ImageMediaItemID, rows, FileKind.Image),
            "Make the start image.");
        // A made-from card cannot have its start image before the image it is edited from.
        var firstDo = !madeFrom || startImage.IsMet ? null
            : keyframe.MadeFromMediaItemID is not null
                ? rows is not null && KeyframeMadeFrom.FixedImageIsGone(keyframe, rows)
                    ? "The project image it is made from is gone: pick another source image." : null
                : KeyframeMadeFrom.SourceShotOf(storyboard, keyframe) is not { } source
                    ? "The shot it is made from is gone: pick another source image."
                    : source.ImageMediaItemID is null ? $"Make shot {source.ShotName()}'s start image first." : null;
        requirements.Add(firstDo is null ? startImage : startImage with { ToMeet = firstDo, IsBlocked = true });

        requirements.Add(Card(KeyframeRequirementKind.VideoPrompt, keyframe,
            !string.IsNullOrWhiteSpace(keyframe.Motion) && !string.IsNullOrWhiteSpace(keyframe.CameraMovement),
            "Write the motion and the camera movement."));
        requirements.Add(Card(KeyframeRequirementKind.Clip, keyframe, Finished(keyframe.AssetMediaItemID, rows, FileKind.Video),
            "Make the clip."));
        return requirements;
    }

    /// <summary>
    /// The rule HasSuppliedFile uses, for one kind of file: an empty slot is unmet, a link the rows
    /// don't hold is taken at its word, and a row marked missing or of another kind fails.
    /// </summary>
    static bool Finished(Guid? mediaItemID, IEnumerable<MediaItem>? rows, FileKind kind)
    {
        if (mediaItemID is not Guid id)
            return false;
        var row = rows?.FirstOrDefault(row => row._id == id);
        return row is null || (!row.IsMissing && row.Kind == kind);
    }

    /// <summary>A link to a record the storyboard no longer holds: to relink, never met.</summary>
    static KeyframeRequirement Broken(KeyframeRequirementKind kind, Guid deadID, string name, string toMeet)
        => new(kind, deadID, name, false, toMeet, IsBrokenLink: true);
}
