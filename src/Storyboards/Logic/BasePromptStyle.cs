using System.Text.RegularExpressions;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// The part of the base prompt that is about style, and what to do about a
/// draft whose subject line was mis-filled as one.
/// </summary>
public static class BasePromptStyle
{
    /// <summary>
    /// How many drawing words, matched at the start of a word with case
    /// ignored, a subject needs before it reads as art direction.
    /// </summary>
    private const int StyleWordsNeeded = 2;

    /// <summary>
    /// Each word is anchored only at its start, so "illustrat" matches "illustration" and
    /// "illustrated". A pattern counts once however often it appears, so "flat, flat" scores 1, not
    /// 2.
    /// </summary>
    private static readonly Regex[] StyleWords = new[]
        {
            "hand-?drawn", "illustrat", "outline", "line[- ]?art", "linework", "flat",
            "muted", "saturat", "palette", "watercolou?r", "pastel", "cartoon", "sketch",
            "cel[- ]?shad", "render", "photoreal", "painterly", "painting", "vector",
            "anime", "fills?", "shading", "texture", "style", "2d", "3d",
        }
        .Select(word => new Regex(@"\b" + word, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant))
        .ToArray();

    /// <summary>
    /// Does the subject line read as art direction? A draft whose Style is
    /// empty but whose Subject holds enough drawing words is a draft whose
    /// fields are crossed.
    /// </summary>
    public static bool SubjectLooksLikeStyle(BasePrompt basePrompt)
        => string.IsNullOrWhiteSpace(basePrompt.Style)
            && ! string.IsNullOrWhiteSpace(basePrompt.Subject)
            && StyleWords.Count(word => word.IsMatch(basePrompt.Subject)) >= StyleWordsNeeded;

    /// <summary>
    /// Lifts the subject into the style field. Returns whether it did, so the
    /// caller can say, and never touches a draft that has a style of its own
    /// or no subject.
    /// </summary>
    public static bool MoveSubjectToStyle(BasePrompt basePrompt)
    {
        // A draft with a style of its own, or with a blank subject, is left exactly as it was.
        if (! string.IsNullOrWhiteSpace(basePrompt.Style) || string.IsNullOrWhiteSpace(basePrompt.Subject))
        {
            return false;
        }

        // The subject is trimmed as it moves, and is then set to an empty string rather than null.
        basePrompt.Style = basePrompt.Subject.Trim();
        basePrompt.Subject = "";
        return true;
    }

    /// <summary>
    /// The style, as the paragraph every prompt opens with. Said once per
    /// prompt, not once per shot.
    /// </summary>
    public static string Paragraph(BasePrompt basePrompt, bool styleReferenceAttached)
    {
        var lines = new List<string>();
        PromptLines.Add(lines, "Style", basePrompt.Style);

        if (styleReferenceAttached)
        {
            lines.Add("Match the drawing style of the attached style reference image.");
        }

        // Style and reference lines are split by a single newline, so they read as one paragraph.
        return string.Join("\n", lines);
    }
}
