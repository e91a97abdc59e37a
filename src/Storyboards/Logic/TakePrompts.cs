/*
 * Builds the title, prompt text and reference images for one generated take of a character sheet,
 * an outfit, a prop, a prop state, a location or a location view. For calls Of to look up the
 * subject and compose the prompt, then appends corrections from earlier takes of the same target
 * through TakeLessons.Append. Of picks which reference images go with the target via Attached and
 * passes their names to the matching composer, so the names in the text and the References list
 * come from the same images. A subject that cannot be found, or a keyframe or clip target, makes
 * both methods return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// The prompt and the reference images that go with one target.
///
/// The title names the thing itself, and for an outfit, a state or a view
/// also what it belongs to.
/// </summary>
public record TakePrompt(
    string Title,
    string Text,
    IReadOnlyList<ImagePromptReference> References);

public static class TakePrompts
{
    public static TakePrompt For(
        Storyboard storyboard,
        TakeTarget target,
        IEnumerable<MediaItem> rows,
        IReadOnlyList<string> extraLines = null)
    {
        // The rows are copied into a list once because they are read twice: by Of for the
        // reference images and again below to find earlier takes.
        var mediaRows = rows.ToList();
        var prompt = Of(storyboard, target, mediaRows, extraLines);

        // The with expression keeps Title and References and replaces only Text; rows with no Take
        // drop out through the null-conditional, so only takes of this target feed the
        // corrections.
        return prompt is null ? null : prompt with
        {
            Text = TakeLessons.Append(
                prompt.Text,
                mediaRows.Where(row => row.Take?.Target == target))
        };
    }

    static TakePrompt Of(
        Storyboard storyboard,
        TakeTarget target,
        List<MediaItem> rows,
        IReadOnlyList<string> extraLines)
    {
        // The storyboard's style reference is looked up for every kind, but the outfit case does
        // not use it.
        var attached = Attached(rows, storyboard.BasePrompt.StyleReferenceMediaItemID, "style reference");

        switch (target.Kind)
        {
            case TakeTargetKind.CharacterSheet:
            {
                var sheet = storyboard.CharacterSheets.FirstOrDefault(candidate => candidate._id == target.SubjectID);

                if (sheet is null)
                    return null;

                // The starter image comes first in References, ahead of the style reference, so a
                // sheet with both carries two images, starter then style.
                var starter = Attached(rows, sheet.StarterMediaItemID, "starter image");

                return new(
                    $"Reference image prompt for {sheet.Name.Trim()}",
                    CharacterSheetPromptComposer.ComposeMain(
                        storyboard,
                        sheet,
                        Names(attached),
                        Names(starter).FirstOrDefault(),
                        extraLines),
                    [.. starter, .. attached]);
            }

            case TakeTargetKind.CharacterVariant:
            {
                var variant = TakeTargets.FindVariant(storyboard, target.SubjectID);
                // First throws, rather than returning null, if no sheet's Variants holds the
                // variant that FindVariant returned.
                var owner = variant is null
                    ? null
                    : storyboard.CharacterSheets.First(candidate => candidate.Variants.Contains(variant));

                if (variant is null || owner is null)
                    return null;

                // An outfit's only reference is its character's main sheet, so the outfit is drawn
                // against that image.
                var main = Attached(rows, owner.ReferenceMediaItemID, "main sheet");

                return new(
                    $"Reference image prompt for {owner.Name.Trim()}, {variant.Outfit.Trim()}",
                    CharacterSheetPromptComposer.ComposeOutfit(
                        storyboard,
                        owner,
                        variant,
                        Names(main),
                        extraLines),
                    main);
            }

            case TakeTargetKind.Prop:
            {
                var prop = storyboard.Props.FirstOrDefault(candidate => candidate._id == target.SubjectID);

                return prop is null
                    ? null
                    : new(
                        $"Reference image prompt for {prop.Name.Trim()}",
                        PropPromptComposer.ComposeMain(
                            storyboard,
                            prop,
                            Names(attached).FirstOrDefault(),
                            extraLines),
                        attached);
            }

            case TakeTargetKind.PropState:
            {
                var state = TakeTargets.FindState(storyboard, target.SubjectID);
                var owner = TakeTargets.OwnerOfState(storyboard, target.SubjectID);

                if (state is null || owner is null)
                    return null;

                var main = Attached(rows, owner.ReferenceMediaItemID, "main image");

                // The owner's main image comes before the style reference; each may be absent, so
                // the list holds zero, one or two images.
                return new(
                    $"Reference image prompt for {owner.Name.Trim()}, {state.Name.Trim()}",
                    PropPromptComposer.ComposeState(
                        storyboard,
                        owner,
                        state,
                        Names(main).FirstOrDefault(),
                        Names(attached).FirstOrDefault(),
                        extraLines),
                    [.. main, .. attached]);
            }

            case TakeTargetKind.Location:
            {
                var location = storyboard.Locations.FirstOrDefault(candidate => candidate._id == target.SubjectID);

                return location is null
                    ? null
                    : new(
                        $"Reference image prompt for {location.Name.Trim()}",
                        LocationPrompt.ForBackdrop(
                            storyboard,
                            location,
                            Names(attached).FirstOrDefault(),
                            extraLines),
                        attached);
            }

            case TakeTargetKind.LocationView:
            {
                var view = TakeTargets.FindView(storyboard, target.SubjectID);
                var owner = TakeTargets.OwnerOfView(storyboard, target.SubjectID);

                if (view is null || owner is null)
                    return null;

                var main = Attached(rows, owner.ReferenceMediaItemID, "main image");

                return new(
                    $"Reference image prompt for {owner.Name.Trim()}, {view.Name.Trim()}",
                    LocationPrompt.ForView(
                        storyboard,
                        owner,
                        view,
                        Names(main).FirstOrDefault(),
                        Names(attached).FirstOrDefault(),
                        extraLines),
                    [.. main, .. attached]);
            }

            // StartImage, Clip and any other kind land here, so For returns null for them as well.
            default:
                // Keyframes and clips have no prompt built here.
                return null;
        }
    }

    /// <summary>
    /// Returns a list of zero or one entries so each case can spread it with .. into References or
    /// pass it on directly.
    /// </summary>
    static List<ImagePromptReference> Attached(
        List<MediaItem> rows,
        Guid? mediaItemID,
        string label)
    {
        // Only a reference whose file is on disk.
        var reference = ImagePromptReferences.OnDisk(rows, mediaItemID, label);

        return reference is null ? [] : [reference];
    }

    /// <summary>
    /// Keeps the order of the references, so FirstOrDefault gives the first image's name, or null
    /// when nothing was attached.
    /// </summary>
    static List<ReferenceImageName> Names(List<ImagePromptReference> references) =>
        references.Select(ImagePromptReferences.NameOf).ToList();
}
