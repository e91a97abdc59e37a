using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// The caption lines a shot card keeps in its Captions field, one per line, each with its placement
/// and timing. The request text lists them below a shot's video prompt and asks that the prompt itself
/// carries no on-screen text, since the captions are added later in the edit.
/// </summary>
public static class ShotCaptions
{
    /// <summary>The shot asks for no on-screen text at all.</summary>
    private const string NoOnScreenText =
        "The video prompt you send to the generator asks for no on-screen text: no captions, subtitles, titles or lettering.";

    /// <summary>The shot's caption lines, the Captions field split one per line (trimmed, blanks dropped).</summary>
    public static IReadOnlyList<string> Lines(Keyframe keyframe) => Lines(keyframe.Captions);

    /// <summary>Splits raw Captions text into its lines (trimmed, blanks dropped); empty for blank text.</summary>
    public static IReadOnlyList<string> Lines(string? captions) =>
        (captions ?? "").Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();

    /// <summary>The request block appended below a shot's video prompt.</summary>
    public static string RequestText(IReadOnlyList<string> lines)
    {
        // A null list counts as empty. The no-text instruction is still returned, so a shot
        // without captions also asks for no on-screen text.
        if (lines is null || lines.Count == 0)
            return $"Shot captions (on-screen text): this shot has no captions. {NoOnScreenText}\n";
        var text = new StringBuilder(
            "Shot captions (on-screen text you add afterwards; not a media item's caption), one per line, each with its placement and timing as written:\n");
        // Lines are written as given, so callers pass them through Lines first to trim them and
        // drop blanks.
        foreach (var line in lines)
            text.Append("- ").Append(line).Append('\n');
        // The trailing space separates this sentence from the next one.
        text.Append(NoOnScreenText).Append(" Never put these captions in the prompt: the generator does not draw them. ");
        text.Append("These captions go on later as Text+ titles on the DaVinci Resolve rough-cut timeline, as the rough-cut rules say; they are never burned into a copy of the clip.\n");
        // The block always ends with a newline, whichever branch builds it.
        return text.ToString();
    }
}
