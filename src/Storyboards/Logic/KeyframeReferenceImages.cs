using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>One of the reference images handed to a generation - which library item it is, and
/// the name it can be referred to by (the render endpoints cannot send names, so the
/// instruction has to do it).</summary>
public record KeyframeReferenceImage(Guid MediaItemID, string Label);

/// <summary>Which images a generation is given - under the exact name the generation instruction
/// refers to them by, so the two can never fall out of step. Order matters: it is the order the
/// instruction numbers them in.</summary>
public static class KeyframeReferenceImages
{
    public static IReadOnlyList<KeyframeReferenceImage> Of(Storyboard storyboard, Keyframe keyframe)
    {
        var images = new List<KeyframeReferenceImage>();

        // When no one is on screen, linked characters contribute no images at all.
        if (!keyframe.NoOneOnScreen)
            images.AddRange(CharacterImages(storyboard, keyframe));

        // The order is characters, then props, then location, then style. The instruction numbers
        // the images in this order.
        images.AddRange(PropImagesByProp(storyboard, keyframe).Select(entry => entry.Image));

        // The location's reference - the chosen view's image when there is a view, otherwise
        // the location's own.
        var location = KeyframeLocation.LocationOf(storyboard, keyframe);
        var view = KeyframeLocation.ViewOf(storyboard, keyframe);
        // Once a view is chosen, only the view's image is used. A view without an image gives no
        // location image, even if the location has one of its own.
        if (location is not null && (view is null ? location.ReferenceMediaItemID : view.MediaItemID) is { } locationMediaItemID)
        {
            images.Add(new KeyframeReferenceImage(
                locationMediaItemID,
                string.Join(", ", new[] { location.Name.Trim(), view?.Name.Trim() ?? "" }
                    .Where(part => part.Length > 0))));
        }

        // The style reference, when there is one, always comes last.
        if (storyboard.BasePrompt.StyleReferenceMediaItemID is { } styleMediaItemID)
            images.Add(new KeyframeReferenceImage(styleMediaItemID, "style reference"));

        return images;
    }

    /// <summary>Each linked prop's reference image, keyed by the prop it shows.</summary>
    public static IReadOnlyList<(Guid PropID, KeyframeReferenceImage Image)> PropImagesByProp(
        Storyboard storyboard, Keyframe keyframe)
    {
        var images = new List<(Guid PropID, KeyframeReferenceImage Image)>();

        foreach (var (prop, state) in LinkedProps(storyboard, keyframe))
        {
            // The state's own picture wins over the prop's.
            if (state?.MediaItemID is { } stateMediaItemID)
            {
                images.Add((prop._id, new KeyframeReferenceImage(stateMediaItemID, PropLabels.Of(prop, state))));
                continue;
            }

            if (prop.ReferenceMediaItemID is { } mediaItemID)
                images.Add((prop._id, new KeyframeReferenceImage(mediaItemID, PropLabels.Of(prop, null))));
        }

        return images;
    }

    /// <summary>The props linked into <paramref name="keyframe"/> that have no reference image
    /// of their own - read as their name alone, which is not enough.</summary>
    public static IReadOnlyList<string> MissingPropImages(Storyboard storyboard, Keyframe keyframe)
    {
        // This uses the same choice as PropImagesByProp, the state's image and otherwise the
        // prop's. So a prop is listed here exactly when it has no entry there.
        return LinkedProps(storyboard, keyframe)
            .Where(entry => (entry.State?.MediaItemID ?? entry.Prop.ReferenceMediaItemID) is null)
            .Select(entry => PropLabels.Of(entry.Prop, entry.State))
            .ToList();
    }

    static IEnumerable<(Prop Prop, PropState? State)> LinkedProps(
        Storyboard storyboard, Keyframe keyframe)
    {
        foreach (var link in keyframe.Props)
        {
            // A link to a prop the storyboard does not hold is skipped. A state ID that matches no
            // state yields a null state, so the prop's own image is used.
            if (storyboard.Props.FirstOrDefault(candidate => candidate._id == link.PropID) is not { } prop)
                continue;

            yield return (prop, link.PropStateID is { } stateID
                ? prop.States.FirstOrDefault(candidate => candidate._id == stateID)
                : null);
        }
    }

    /// <summary>One reference image per character on camera, using the image of the outfit the
    /// clip is linked to, or else the sheet's own - so every clip of the same outfit carries the
    /// same image of it.</summary>
    public static IReadOnlyList<KeyframeReferenceImage> CharacterImages(
        Storyboard storyboard, Keyframe keyframe)
    {
        return CharacterImagesBySheet(storyboard, keyframe).Select(entry => entry.Image).ToList();
    }

    /// <summary>Each on-camera character's reference, with the sheet it comes from.</summary>
    public static IReadOnlyList<(Guid CharacterSheetID, KeyframeReferenceImage Image)> CharacterImagesBySheet(
        Storyboard storyboard, Keyframe keyframe)
    {
        var images = new List<(Guid CharacterSheetID, KeyframeReferenceImage Image)>();

        foreach (var link in keyframe.Characters)
        {
            if (storyboard.CharacterSheets.FirstOrDefault(candidate => candidate._id == link.CharacterSheetID) is not
                { } sheet)
                continue;

            var variant = link.CharacterVariantID is { } variantID
                ? sheet.Variants.FirstOrDefault(candidate => candidate._id == variantID)
                : null;

            // An unknown variant ID falls back to the sheet's image. A sheet with neither image is
            // skipped and is not reported.
            if ((variant?.MediaItemID ?? sheet.ReferenceMediaItemID) is not { } mediaItemID)
                continue;

            // Empty label parts are dropped, so an outfit-less label has no trailing comma.
            images.Add((sheet._id, new KeyframeReferenceImage(
                mediaItemID,
                string.Join(", ", new[] { sheet.Name.Trim(), variant?.Outfit.Trim() ?? "" }
                    .Where(part => part.Length > 0)))));
        }

        return images;
    }
}
