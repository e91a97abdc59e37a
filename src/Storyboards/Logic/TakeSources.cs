using System;
using System.Collections.Generic;
using System.Linq;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// One image kept in a take's lineage line: the subject its file stands for,
/// its file, and which slot of the shot supplied it.
/// </summary>
public record TakeSource(Guid SubjectID, Guid MediaItemID, TakeSlot Slot = TakeSlot.Start);

/// <summary>
/// The lineage a take of a target starts from.
/// </summary>
public static class TakeSources
{
    /// <summary>
    /// The lineage line a take of the target starts from. Only start images and clips
    /// have one. A clip takes the card's start image and its end image, or the next
    /// card's start image when the card has no end image. A start image takes the source
    /// the card's image was made from, then the references of the characters on screen
    /// (variant first, sheet otherwise) and of the props (state first, prop otherwise),
    /// skipping any whose file is the made-from source's own, and finally the location's
    /// reference unless the card is linked to the image it was made from.
    /// </summary>
    public static IReadOnlyList<TakeSource> Of(Storyboard storyboard, TakeTarget target)
    {
        // Every other target kind gets an empty lineage.
        switch (target.Kind)
        {
            case TakeTargetKind.StartImage:
            case TakeTargetKind.Clip:
                break;
            default:
                return Array.Empty<TakeSource>();
        }

        var keyframe = storyboard.Keyframes.FirstOrDefault(candidate => candidate._id == target.SubjectID);
        if (keyframe == null)
        {
            return Array.Empty<TakeSource>();
        }
        if (target.Kind == TakeTargetKind.Clip)
        {
            return ClipSources(storyboard, keyframe);
        }

        var sources = new List<TakeSource>();
        // The made-from source goes first, and it is the only entry the others are checked
        // against.
        var edited = KeyframeMadeFrom.SourceOf(storyboard, keyframe);
        if (edited != null)
        {
            sources.Add(edited);
        }

        // NoOneOnScreen drops all character links, even if some remain on the card. Props are
        // still listed.
        if (!keyframe.NoOneOnScreen)
        {
            foreach (var link in keyframe.Characters)
            {
                var sheet = storyboard.CharacterSheets.FirstOrDefault(candidate => candidate._id == link.CharacterSheetID);
                if (sheet == null)
                {
                    continue;
                }
                var outfit = link.CharacterVariantID is Guid variantID
                    ? sheet.Variants.FirstOrDefault(candidate => candidate._id == variantID)
                    : null;
                // A variant with a file wins. A missing variant ID, an unknown variant, or a
                // variant with no file falls back to the sheet's reference, and a sheet with no
                // reference adds nothing.
                if (outfit?.MediaItemID is Guid variantMediaID)
                {
                    AddUnlessSource(sources, edited, new TakeSource(outfit._id, variantMediaID));
                }
                else if (sheet.ReferenceMediaItemID is Guid sheetMediaID)
                {
                    AddUnlessSource(sources, edited, new TakeSource(sheet._id, sheetMediaID));
                }
            }
        }
        foreach (var link in keyframe.Props)
        {
            var prop = storyboard.Props.FirstOrDefault(candidate => candidate._id == link.PropID);
            if (prop == null)
            {
                continue;
            }
            var state = link.PropStateID is Guid stateID
                ? prop.States.FirstOrDefault(candidate => candidate._id == stateID)
                : null;
            if (state?.MediaItemID is Guid stateMediaID)
            {
                AddUnlessSource(sources, edited, new TakeSource(state._id, stateMediaID));
            }
            else if (prop.ReferenceMediaItemID is Guid propMediaID)
            {
                AddUnlessSource(sources, edited, new TakeSource(prop._id, propMediaID));
            }
        }

        // A linked card stops here, so its location is never listed.
        if (KeyframeMadeFrom.HasLink(keyframe))
        {
            return sources;
        }
        if (keyframe.LocationID is Guid locationID)
        {
            var location = storyboard.Locations.FirstOrDefault(candidate => candidate._id == locationID);
            if (location?.ReferenceMediaItemID is Guid locationMediaID)
            {
                sources.Add(new TakeSource(location._id, locationMediaID));
            }
        }

        return sources;
    }

    /// <summary>
    /// A candidate joins the sources unless its file is the made-from source's own,
    /// so the same file is not listed twice.
    /// </summary>
    private static void AddUnlessSource(List<TakeSource> sources, TakeSource? edited, TakeSource candidate)
    {
        // Files are compared, not subjects. Two candidates that share a file other than the
        // made-from one are both kept.
        if (edited == null || candidate.MediaItemID != edited.MediaItemID)
        {
            sources.Add(candidate);
        }
    }

    /// <summary>
    /// A card's clip: the card's own start image, then the card's own end image,
    /// or the next card's start image in its place.
    /// </summary>
    private static List<TakeSource> ClipSources(Storyboard storyboard, Keyframe keyframe)
    {
        var sources = new List<TakeSource>();
        if (keyframe.ImageMediaItemID is Guid ownStart)
        {
            sources.Add(new TakeSource(keyframe._id, ownStart, TakeSlot.Start));
        }
        if (keyframe.EndImageMediaItemID is Guid ownEnd)
        {
            // This entry has the same subject ID as the start entry. The End slot is what lets
            // provenance name it the end image.
            sources.Add(new TakeSource(keyframe._id, ownEnd, TakeSlot.End));
        }
        else
        {
            // This is only used when the card has no end image of its own. A missing next card, or
            // one with no image, leaves the clip with its start image at most.
            var (_, next) = KeyframeNeighbours.Of(storyboard, keyframe);
            if (next?.ImageMediaItemID is Guid nextStart)
            {
                sources.Add(new TakeSource(next._id, nextStart, TakeSlot.Start));
            }
        }
        return sources;
    }
}
