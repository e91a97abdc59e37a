using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;
using System.Text.RegularExpressions;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// The readable text for one storyboard card: the fields an image-prompt project names, and
/// the same list a copied or on-device storyboard carries. Labels and statuses use the
/// workflow's names, not the model's.
/// </summary>
public static partial class KeyframeShotText
{
    /// <summary>
    /// The card's fields as readable lines: title, shot type, angle, source and reference,
    /// status, cue in, cue out, story line, why, narration, overlay and captions. Source,
    /// cue, status and story line appear only when set; the story line reads from the
    /// scene's record when the card does not set one.
    /// </summary>
    public static IReadOnlyList<string> Fields(Storyboard storyboard, Keyframe keyframe)
    {
        var fields = new List<string>();
        // Lines come out in the order of these calls. Add drops a value that is blank once its
        // whitespace is collapsed.
        Add(fields, "title", keyframe.Title);
        Add(fields, "shot type", keyframe.ShotType);
        Add(fields, "angle", keyframe.Angle);

        var source = SourceText(keyframe);
        if (source.Length > 0) fields.Add("source: " + source);

        // Unset has to be skipped here, because KeyframeStatusNames throws for any status without
        // a name, and Unset is one of them.
        if (keyframe.Status != KeyframeStatus.Unset)
        {
            fields.Add("status: " + KeyframeStatusNames.For(keyframe.Status));
        }

        var cue = CueText(keyframe);
        if (cue.Length > 0) fields.Add(cue);

        var storyLine = KeyframeStoryLine.Of(storyboard, keyframe);
        if (storyLine != StoryLine.None) fields.Add("story line: " + StoryLineNames.For(storyLine));

        Add(fields, "why", keyframe.Why);
        Add(fields, "narration", keyframe.Narration);
        Add(fields, "overlay", keyframe.Overlay);

        // Captions sit at the end.
        var captions = ShotCaptions.Lines(keyframe);
        // Two caption lines "A" and "B" give "captions: A | B".
        if (captions.Count > 0) fields.Add("captions: " + string.Join(" | ", captions));
        return fields;
    }

    /// <summary>
    /// Whether the card sets any field that Fields writes; a story line only counts when the card
    /// sets its own.
    /// </summary>
    public static bool HasAny(Keyframe keyframe) =>
        new[] { keyframe.Title ?? "", keyframe.ShotType, keyframe.Angle, keyframe.SourceReference, keyframe.CueIn,
                keyframe.CueOut, keyframe.Why, keyframe.Narration, keyframe.Overlay }
            .Any(value => OneLine(value).Length > 0)
        || keyframe.Source is not null
        || keyframe.Status != KeyframeStatus.Unset
        || keyframe.StoryLine is { } line && line != StoryLine.None
        || ShotCaptions.Lines(keyframe).Count > 0;

    /// <summary>
    /// The source and its reference on one line, the reference inside the same brackets, or
    /// the empty text when neither is set.
    /// </summary>
    static string SourceText(Keyframe keyframe)
    {
        var reference = OneLine(keyframe.SourceReference);
        // With no source set, the reference stands alone without brackets. On camera with "take 2"
        // gives "On camera (take 2)".
        if (keyframe.Source is not KeyframeSource source) return reference;

        var name = KeyframeSourceNames.For(source);
        return reference.Length > 0 ? $"{name} ({reference})" : name;
    }

    /// <summary>
    /// The cue points that are set, joined with an arrow when both are.
    /// </summary>
    static string CueText(Keyframe keyframe)
    {
        var cueIn = OneLine(keyframe.CueIn);
        var cueOut = OneLine(keyframe.CueOut);
        // "0:05" and "0:09" give "cue: 0:05 → 0:09".
        if (cueIn.Length > 0 && cueOut.Length > 0) return "cue: " + cueIn + " → " + cueOut;
        if (cueIn.Length > 0) return "cue in: " + cueIn;
        return cueOut.Length > 0 ? "cue out: " + cueOut : "";
    }

    static void Add(List<string> fields, string name, string value)
    {
        var line = OneLine(value);
        if (line.Length > 0) fields.Add(name + ": " + line);
    }

    /// <summary>
    /// Null reads as empty. Every run of whitespace, newlines included, becomes one space, so "a\n
    /// b " becomes "a b".
    /// </summary>
    static string OneLine(string value) => WhiteSpace().Replace(value ?? "", " ").Trim();

    [GeneratedRegex(@"\s+")]
    private static partial Regex WhiteSpace();
}
