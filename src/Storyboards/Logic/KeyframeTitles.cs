using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// A card's title when the card was made without one: the text already present, cut at its
/// first sentence, cleaned for a name, and capped at 60 characters.
/// </summary>
public static class KeyframeTitles
{
    /// <summary>
    /// The 60-character cap on a settled title.
    /// </summary>
    private const int MaximumLength = 60;

    /// <summary>
    /// Gives a card with no title the text already present: the prompt first, then the why,
    /// the narration and the label. Returns whether the card changed.
    /// </summary>
    public static bool SettleTitle(Keyframe keyframe)
    {
        // Only a null title is filled. An empty title counts as set and is left alone.
        if (keyframe.Title != null) return false;

        var title = Derive(keyframe);
        // When no text yields a title, Title stays null and the card reports no change.
        if (title.Length == 0) return false;

        keyframe.Title = title;
        return true;
    }

    /// <summary>
    /// The title the card's own text yields: its prompt first, then the why, the narration
    /// and the label, each cut at its first sentence.
    /// </summary>
    public static string Derive(Keyframe keyframe)
        => Derive(keyframe.Prompt, keyframe.Why, keyframe.Narration, keyframe.Label);

    /// <summary>
    /// The title the card's own text yields: its prompt first, then the why, the narration
    /// and the label, each cut at its first sentence.
    /// </summary>
    public static string Derive(string prompt, string why, string narration, string label)
    {
        // The first text that is still non-empty after tidying wins. A prompt of "..." tidies to
        // "" and falls through to the why.
        foreach (var text in new[] { prompt, why, narration, label })
        {
            var sentence = Tidy(FirstSentence(text));
            if (sentence.Length > 0) return sentence;
        }

        return "";
    }

    /// <summary>
    /// The text up to its first full stop, question mark or exclamation point, which has to
    /// be the last character or be followed by a space. A stop that ends a known
    /// abbreviation such as "Dr." does not end the sentence.
    /// </summary>
    static string FirstSentence(string text)
    {
        // Splitting on any whitespace and joining with single spaces leaves one kind of separator,
        // which the space test below relies on.
        var words = string.Join(' ', (text ?? "").Split((char[])null!, StringSplitOptions.RemoveEmptyEntries));

        for (int index = 0; index < words.Length; index++)
        {
            // A stop ends the sentence only at the end or before a space. In "v1.2 is out. Then"
            // the cut falls after "out.", not inside "1.2".
            var endsHere = index == words.Length - 1 || words[index + 1] == ' ';
            if ((words[index] == '.' || words[index] == '!' || words[index] == '?')
                && endsHere
                && (words[index] != '.' || !FollowsAbbreviation(words, index)))
            {
                return words[..(index + 1)];
            }
        }

        // Text with no ending stop is returned whole.
        return words;
    }

    /// <summary>
    /// Whether the stop at <paramref name="periodIndex"/> ends a known abbreviation rather
    /// than a sentence: a title, or a single capital letter standing for a name, as in a
    /// middle initial.
    /// </summary>
    static bool FollowsAbbreviation(string words, int periodIndex)
    {
        int start = periodIndex;
        while (start > 0 && words[start - 1] != ' ') start--;

        // The word excludes the stop, so "Dr." is checked as "Dr" and a middle initial "J." as
        // "J".
        var word = words[start..periodIndex];
        return TitleAbbreviations.Contains(word)
            || (word.Length == 1 && char.IsUpper(word[0]));
    }

    /// <summary>
    /// The words never treated as the end of a sentence.
    /// </summary>
    static readonly HashSet<string> TitleAbbreviations = new(StringComparer.Ordinal)
        { "Mr", "Mrs", "Ms", "Dr", "St", "Jr", "Sr" };

    /// <summary>
    /// The sentence with its trailing full stops and spaces removed; then, when longer than
    /// the cap, cut back to the last space within the cap, and trimmed of trailing spaces,
    /// commas, semicolons, colons and dashes.
    /// </summary>
    static string Tidy(string sentence)
    {
        // Only full stops are stripped, so "Wait..." becomes "Wait", while "Ready?" keeps its
        // question mark.
        var title = sentence.TrimEnd('.', ' ');
        if (title.Length > MaximumLength)
        {
            // The search runs backward from index 60, so a space at index 60 gives exactly 60
            // characters. With no space after index 0, the cut falls hard at 60, mid-word.
            var space = title.LastIndexOf(' ', MaximumLength);
            title = title[..(space > 0 ? space : MaximumLength)];
        }

        // This can leave nothing when the sentence was only punctuation, and Derive then moves on
        // to the next text.
        return title.TrimEnd(' ', ',', ';', ':', '-');
    }
}
