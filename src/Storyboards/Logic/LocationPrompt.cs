using System.Text.RegularExpressions;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// What a location's prompt is: the background to draw, empty, with nobody in it, closed by the
/// location's lighting and mood.
/// </summary>
public static partial class LocationPrompt
{
    // The closing line where the location sets neither lighting nor mood.
    private const string MatchBasePromptLine =
        "Match the lighting and mood of the base prompt.";

    /// <summary>What a variation's prompt holds where the plate says what changes from the main image.</summary>
    public const string ChangeOnlyPlaceholder =
        "[What changes from the main image.]";

    /// <summary>
    /// The prompt a new location starts with.
    /// </summary>
    public static string Default(string name) => Default(name, "", "");

    /// <summary>
    /// The prompt a location starts with, closed by its lighting and mood lines.
    /// </summary>
    public static string Default(string name, string lighting, string mood) =>
        "A backdrop: " + name + ". Empty, nobody in it. [What the place looks like.] " +
        ClosingLine(lighting, mood);

    /// <summary>
    /// A location's prompt with its closing line brought up to date. A blank prompt becomes the default
    /// one. Where the prompt ends with the closing line written for the previous lighting and mood, that
    /// line is replaced by the one for the new values; any other prompt is returned unchanged.
    /// </summary>
    public static string WithClosingLine(string prompt, string name, string previousLighting,
        string previousMood, string lighting, string mood)
    {
        if (string.IsNullOrWhiteSpace(prompt))
            return Default(name, lighting, mood);

        // Trailing whitespace is ignored only for the match. When nothing matches, the prompt
        // comes back as given, trailing whitespace included.
        var trimmed = prompt.TrimEnd();

        // Only a closing line exactly as ClosingLine writes it for the previous values is replaced.
        var at = ClosingLineStart(trimmed, ClosingLine(previousLighting, previousMood));
        // The whitespace before the old line stays. With previous "dusk"/"calm", "Hall. Lit as:
        // dusk. Mood: calm.  " becomes "Hall. " followed by the new closing line.
        return at < 0
            ? prompt
            : trimmed[..at] + ClosingLine(lighting, mood);
    }

    /// <summary>
    /// The prompt with its lighting and mood closing line taken off, trailing space and all. A prompt
    /// that does not end with that line is returned unchanged.
    /// </summary>
    public static string WithoutClosingLine(string prompt, string lighting, string mood)
    {
        var trimmed = prompt.TrimEnd();
        var at = ClosingLineStart(trimmed, ClosingLine(lighting, mood));
        // A prompt that was only the closing line comes back as "".
        return at < 0 ? prompt : trimmed[..at].TrimEnd();
    }

    /// <summary>
    /// The prompt sent to make a location's variation: the empty backdrop, any extra lines, the base
    /// prompt's style, same place as the main image with only the named thing changed, lighting and mood,
    /// the location's tint, the negative line, and the reference line last.
    /// </summary>
    public static string ForView(
        Storyboard storyboard,
        Location location,
        LocationView view,
        ReferenceImageName? mainImage = null,
        ReferenceImageName? styleReference = null,
        IReadOnlyList<string>? extraLines = null)
    {
        var name = location.Name.Trim();
        var change = view.Prompt.Trim();
        var look = KeyframeLook.OfView(storyboard.BasePrompt, location, view);
        // Where the effective value comes from the base prompt, or is blank everywhere, the variation
        // is pointed at the attached main image instead of repeating the base prompt's text.
        var lighting = look.Lighting.Source is LookSource.BasePrompt or LookSource.None
            ? "Match the lighting of the main image."
            : "Lit as: " + Sentence(look.Lighting.Text);
        var mood = look.Mood.Source is LookSource.BasePrompt or LookSource.None
            ? "Match the mood of the main image."
            : "Mood: " + Sentence(look.Mood.Text);

        // Null names are dropped, so the list holds zero, one or two names, main image first.
        var styles = new[] { mainImage, styleReference }.OfType<ReferenceImageName>().ToList();
        // A blank name leaves out the name rather than writing "A backdrop: .". A null paragraph
        // here is allowed because Joined drops it.
        var paragraphs = new List<string?>
        {
            name.Length > 0
                ? "A backdrop: " + name + ". Empty, nobody in it."
                : "A backdrop. Empty, nobody in it.",
            PromptLines.Extra(extraLines),
            BasePromptStyle.Paragraph(
                storyboard.BasePrompt,
                ReferenceImageLine.HasStyleReference(styles))
        };
        // The placeholder keeps the line from ending on a bare colon when the variation has no
        // prompt yet.
        paragraphs.Add("Same place as the attached main image, change only: " +
            (change.Length == 0 ? ChangeOnlyPlaceholder : change));
        paragraphs.Add(lighting + " " + mood);
        paragraphs.Add(LocationTints.Sentence(location));
        PromptLines.Add(paragraphs, "Negative", storyboard.BasePrompt.Negative);
        paragraphs.Add(ReferenceImageLine.Of(styles));
        return Joined(paragraphs);
    }

    /// <summary>
    /// The prompt sent to make a location's main image: any extra lines, the base prompt's style, the
    /// location's own prompt (or the default one where it has none), its tint, the negative line, and
    /// the reference line last.
    /// </summary>
    public static string ForBackdrop(
        Storyboard storyboard,
        Location location,
        ReferenceImageName? styleReference = null,
        IReadOnlyList<string>? extraLines = null)
    {
        var styles = new[] { styleReference }.OfType<ReferenceImageName>().ToList();
        // The stored prompt is used as is; Joined trims it.
        var prompt = string.IsNullOrWhiteSpace(location.BackdropPrompt)
            ? Default(location.Name.Trim(), location.Lighting, location.Mood)
            : location.BackdropPrompt;
        var paragraphs = new List<string?>
        {
            PromptLines.Extra(extraLines),
            BasePromptStyle.Paragraph(
                storyboard.BasePrompt,
                ReferenceImageLine.HasStyleReference(styles)),
            prompt,
            LocationTints.Sentence(location)
        };
        PromptLines.Add(paragraphs, "Negative", storyboard.BasePrompt.Negative);
        paragraphs.Add(ReferenceImageLine.Of(styles));
        return Joined(paragraphs);
    }

    /// <summary>
    /// Nonblank paragraphs joined with one blank line between them. A paragraph null or blank in the
    /// middle is skipped rather than leaving two blank lines where one stood.
    /// </summary>
    private static string Joined(IEnumerable<string?> paragraphs) =>
        string.Join("\n\n", paragraphs
            .Where(paragraph => !string.IsNullOrWhiteSpace(paragraph))
            .Select(paragraph => paragraph!.Trim()));

    /// <summary>
    /// The main image a location's own prompt should put in the Reference list — its stored image, named
    /// after the location. Null while there is no main image.
    /// </summary>
    public static KeyframeReferenceImage? MainImageToAttach(Location location)
    {
        if (location.ReferenceMediaItemID is not { } id) return null;

        var name = string.IsNullOrWhiteSpace(location.Name) ? "main image"
            : location.Name.Trim() + ", main image";
        return new KeyframeReferenceImage(id, name);
    }

    // Where the closing line starts in the trimmed prompt, or -1 where the prompt does not end with it
    // or the line is not preceded by whitespace.
    private static int ClosingLineStart(string trimmedPrompt, string closingLine)
    {
        // A negative value means the closing line is longer than the prompt. At 0 the whole prompt
        // is the closing line, and that counts as a match.
        var at = trimmedPrompt.Length - closingLine.Length;
        // Ordinal comparison: the stored text must match character for character, casing included.
        // "Hall.Lit as: dusk. Mood: calm." gives -1 because '.' comes right before the line.
        return at < 0
            || !trimmedPrompt.EndsWith(closingLine, StringComparison.Ordinal)
            || (at > 0 && !char.IsWhiteSpace(trimmedPrompt[at - 1]))
                ? -1 : at;
    }

    /// <summary>
    /// The line that closes a location's prompt with its lighting and mood. Where one of them is not set,
    /// its part falls back to matching the base prompt; where neither is set, one line says so for both.
    /// </summary>
    public static string ClosingLine(string lighting, string mood)
    {
        // Whitespace-only counts as not set. Any change to the wording built below stops
        // WithClosingLine and WithoutClosingLine from recognising closing lines already saved in
        // prompts, since they match it exactly.
        var hasLighting = !string.IsNullOrWhiteSpace(lighting);
        var hasMood = !string.IsNullOrWhiteSpace(mood);

        if (!hasLighting && !hasMood)
            return MatchBasePromptLine;

        var lit = hasLighting
            ? "Lit as: " + Sentence(lighting)
            : "Match the lighting of the base prompt.";
        var atMood = hasMood
            ? "Mood: " + Sentence(mood)
            : "Match the mood of the base prompt.";
        return lit + " " + atMood;
    }

    // Runs of whitespace collapse to one space so a hand-wrapped value ("golden \n   dusk") reads the
    // same as a single-line one. The text is the Lighting / Mood field verbatim; casing, punctuation and
    // wording are the user's to set. A full stop is added only where the text does not already end
    // with '.', '!' or '?'.
    private static string Sentence(string value)
    {
        var text = Whitespace().Replace(value, " ").Trim();
        return text.EndsWith('.') || text.EndsWith('!') || text.EndsWith('?')
            ? text
            : text + ".";
    }

    [GeneratedRegex(@"\s+")]
    private static partial Regex Whitespace();
}
