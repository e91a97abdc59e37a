using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;
using TELTATRO.VideoProducerContext.Core.ValueObjects;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// Where one piece of imported media is used in a video.
/// </summary>
/// <param name="KeyframeNumbers">The numbered moments that use it, as their editor positions.</param>
/// <param name="Characters">The characters it shows in.</param>
/// <param name="LocationNames">The locations it shows. A name is "Location" for a location reference and "Location, View" for a specific view.</param>
/// <param name="IsStyleReference">Whether it is the video's house style reference.</param>
public record MediaUsage(IReadOnlyList<int> KeyframeNumbers, IReadOnlyList<CharacterUse> Characters, IReadOnlyList<string> LocationNames, bool IsStyleReference = false)
{
    /// <summary>
    /// The props it shows. A prop without state and its states count separately - a photo of the prop on its own, a photo of each state.
    /// </summary>
    public IReadOnlyList<PropUse> Props { get; init; } = [];

    /// <summary>
    /// Nothing uses this media.
    /// </summary>
    public bool IsUnused => KeyframeNumbers.Count == 0 && Characters.Count == 0 && LocationNames.Count == 0 && Props.Count == 0 && !IsStyleReference;

    /// <summary>
    /// Nothing uses it.
    /// </summary>
    public static readonly MediaUsage None = new([], [], [], false);
}

/// <summary>
/// Where one piece of imported media is used in one video.
/// </summary>
public static class MediaUses
{
    /// <summary>
    /// Where the media is used in the video.
    /// </summary>
    public static MediaUsage Of(Storyboard storyboard, Guid mediaID)
    {
        // An empty ID returns no uses without looking at the storyboard.
        if (mediaID == Guid.Empty) return MediaUsage.None;

        // A keyframe counts if it shows the media or was made from it. Cards that share a position
        // collapse to one number, sorted ascending for the line.
        var keyframeNumbers = storyboard.Keyframes
            .Where(card => card.ImageMediaItemID == mediaID || card.MadeFromMediaItemID == mediaID)
            .Select(card => KeyframeNeighbours.PositionOf(storyboard, card).Number)
            .Distinct()
            .OrderBy(number => number)
            .ToList();

        var characters = new List<CharacterUse>();
        foreach (var sheet in storyboard.CharacterSheets)
        {
            // A sheet whose reference and starter are both this media adds two entries, told apart
            // by the starter flag.
            if (sheet.ReferenceMediaItemID == mediaID) characters.Add(new CharacterUse(sheet.Name, "", false));
            if (sheet.StarterMediaItemID == mediaID) characters.Add(new CharacterUse(sheet.Name, "", true));
            characters.AddRange(sheet.Variants
                .Where(variant => variant.MediaItemID == mediaID)
                .Select(variant => new CharacterUse(sheet.Name, variant.Outfit, false)));
        }

        var props = new List<PropUse>();
        foreach (var prop in storyboard.Props)
        {
            // A blank state marks the prop on its own, which the line shows without brackets.
            if (prop.ReferenceMediaItemID == mediaID) props.Add(new PropUse(prop.Name, ""));
            props.AddRange(prop.States
                .Where(state => state.MediaItemID == mediaID)
                .Select(state => new PropUse(prop.Name, state.Name)));
        }

        // A location's own reference comes before its matching views. Locations keep storyboard
        // order and are not sorted.
        var locationNames = storyboard.Locations
            .SelectMany(location => (location.ReferenceMediaItemID == mediaID ? new[] { location.Name } : Array.Empty<string>())
                .Concat(location.Views
                    .Where(view => view.MediaItemID == mediaID)
                    .Select(view => $"{location.Name}, {view.Name}")))
            .ToList();

        // The house style is one flag, not a list, so it counts as at most one place.
        return new MediaUsage(keyframeNumbers, characters, locationNames, storyboard.BasePrompt.StyleReferenceMediaItemID == mediaID)
        {
            Props = props,
        };
    }
}
