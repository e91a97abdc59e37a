using System.Text.RegularExpressions;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// Reads a card's own words for the character, outfit and location it names, so a pasted-in
/// plan can be linked from what it already says rather than from memory.
/// </summary>
public static class LinkGuesses
{
    /// <summary>
    /// Which links the card's words suggest. Case never matters. Within a character found in
    /// the words, the outfit follows the same rules; the location asks for its whole name or
    /// its last word.
    /// </summary>
    public static LinkGuess Of(Storyboard storyboard, Keyframe card)
    {
        // The fields are joined with newlines, so a name split across two fields, such as "Old"
        // and "Mill", does not match "Old Mill".
        var words = string.Join("\n", new[]
        {
            card.Title ?? "", card.Label, card.Prompt, card.SourceReference, card.Why, card.Notes,
            card.Narration,
        });

        // The first sheet in storyboard order that matches wins. Matching is by substring, so a
        // name found inside a longer word also counts.
        var character = storyboard.CharacterSheets
            .FirstOrDefault(candidate => Mentions(words, candidate.Name));
        // The outfit is looked for only among the chosen character's variants. With no character,
        // there is no variant.
        var variant = character?.Variants.FirstOrDefault(candidate => Mentions(words, candidate.Outfit));
        // The first location in order that matches either way wins, so an earlier one found only
        // by its last word beats a later one named in full.
        var location = storyboard.Locations.FirstOrDefault(candidate =>
            Mentions(words, candidate.Name) || MentionsLastWord(words, candidate.Name));

        return new LinkGuess(character?._id, variant?._id, location?._id);
    }

    /// <summary>
    /// Whether the card's words contain the whole name, ignoring case. A blank name matches
    /// nothing, so a row that has not been named yet cannot link every card.
    /// </summary>
    static bool Mentions(string words, string name)
        => name.Trim().Length > 0 && words.Contains(name.Trim(), StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Whether the card's words contain the name's last word on its own, ignoring case, when
    /// that word is longer than two letters; a Location is often called by its last word in a
    /// card's own words.
    /// </summary>
    static bool MentionsLastWord(string words, string name)
    {
        // The name is split on spaces only. "Old Mill" tests "Mill", and the word bounds match
        // "the mill at dawn" but not "Millbrook".
        var lastWord = name.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries).LastOrDefault();
        return lastWord is { Length: >= 3 } && Regex.IsMatch(
            words, @"\b" + Regex.Escape(lastWord) + @"\b", RegexOptions.IgnoreCase);
    }
}
