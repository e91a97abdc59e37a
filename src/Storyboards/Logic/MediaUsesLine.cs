using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;
using TELTATRO.VideoProducerContext.Core.ValueObjects;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// The "Used on ..." line for imported media: the keyframes, characters, props, locations and house style that use it.
/// </summary>
public static class MediaUsesLine
{
    /// <summary>
    /// How many places the line names before it counts the rest.
    /// </summary>
    public const int MaxPlaces = 8;

    /// <summary>
    /// <paramref name="mediaIDs"/> together: one line for several answers, counting a keyframe both use once.
    /// </summary>
    public static string? For(Storyboard storyboard, IEnumerable<Guid> mediaIDs) =>
        For(mediaIDs.Select(mediaID => MediaUses.Of(storyboard, mediaID)));

    /// <summary>
    /// <paramref name="uses"/> together: one line for several answers, counting a keyframe both use once.
    /// </summary>
    public static string? For(IEnumerable<MediaUsage> uses)
    {
        // Materialised once because it is read five times below. With the storyboard overload,
        // each read would otherwise run the lookup again.
        var all = uses.ToList();

        // Distinct across answers, so a keyframe that two media share counts once.
        var keyframes = all.SelectMany(usage => usage.KeyframeNumbers).Distinct().OrderBy(number => number).ToList();
        var characters = all.SelectMany(usage => usage.Characters).Distinct().Select(CharacterPlace).ToList();
        var props = all.SelectMany(usage => usage.Props).Distinct().Select(PropPlace).ToList();
        var locations = all.SelectMany(usage => usage.LocationNames).Distinct().ToList();
        var style = all.Any(usage => usage.IsStyleReference);

        var total = keyframes.Count + characters.Count + props.Count + locations.Count + (style ? 1 : 0);
        if (total == 0) return null;

        // Each keyframe number counts as a place, though all of them share one item. For example,
        // 5 keyframes, 4 characters and the style make 10 places: 8 are shown and "2 more" is
        // added.
        var hidden = Math.Max(0, total - MaxPlaces);
        // The eight slots fill in a fixed order: keyframes, characters, props, locations, then
        // style. Later kinds get only what is left.
        var shownKeyframes = keyframes.Take(MaxPlaces).ToList();
        var shownCharacters = characters.Take(MaxPlaces - shownKeyframes.Count).ToList();
        var shownProps = props.Take(MaxPlaces - shownKeyframes.Count - shownCharacters.Count).ToList();
        var shownLocations = locations.Take(MaxPlaces - shownKeyframes.Count - shownCharacters.Count - shownProps.Count).ToList();
        var shownStyle = style && shownKeyframes.Count + shownCharacters.Count + shownProps.Count + shownLocations.Count < MaxPlaces;

        var items = new List<string>();
        if (shownKeyframes.Count > 0) items.Add(KeyframesText(shownKeyframes, hidden > 0));
        items.AddRange(shownCharacters);
        items.AddRange(shownProps);
        items.AddRange(shownLocations.Select(text => $"location {text}"));
        if (shownStyle) items.Add("the house style");

        // When cut off, items are joined by commas only, so the single "and" falls before the
        // count.
        return hidden > 0
            ? $"Used on {string.Join(", ", items)} and {hidden} more."
            : $"Used on {JoinWithAnd(items)}.";
    }

    private static string CharacterPlace(CharacterUse use) => use.IsStarter
        ? use.Name + "'s starter image"
        : "character " + (string.IsNullOrWhiteSpace(use.Outfit) ? use.Name : use.Name + " (" + use.Outfit + ")");

    private static string PropPlace(PropUse use) => "prop " + (string.IsNullOrWhiteSpace(use.State) ? use.Name : use.Name + " (" + use.State + ")");

    /// <summary>
    /// "keyframe 12", "keyframes 1, 2 and 3", and "keyframes 1, 2, 3, 4" once the line is cut off.
    /// </summary>
    private static string KeyframesText(List<int> numbers, bool truncated)
    {
        // A cut-off line lists keyframes with commas only, leaving its "and" for the hidden count.
        var text = truncated ? string.Join(", ", numbers) : JoinWithAnd(numbers.Select(number => number.ToString()).ToList());
        return (numbers.Count == 1 ? "keyframe " : "keyframes ") + text;
    }

    /// <summary>
    /// An empty list gives "", and one item stands alone.
    /// </summary>
    private static string JoinWithAnd(List<string> items) =>
        items.Count > 1 ? $"{string.Join(", ", items.Take(items.Count - 1))} and {items[^1]}" : string.Concat(items);
}

/// <summary>
/// A missing frame: its slot and its file name.
/// </summary>
public record MissingFrame(string Slot, string FileName);
