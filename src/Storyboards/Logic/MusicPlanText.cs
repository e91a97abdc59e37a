using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// Turns a scene's music cue into the one-line music plan the writer sees,
/// and a shot's music hit into the line the prompt and the film carry. The
/// same words go to both, so the musician reads what the human wants and the
/// reviewer sees what was asked.
/// </summary>
public static class MusicPlanText
{
    /// <summary>The scene's music line, or null when the scene carries no music.</summary>
    public static string? CueLine(Scene? scene)
    {
        // An empty cue counts as no music, like a missing scene.
        if (scene is null || scene.MusicCue.IsEmpty())
        {
            return null;
        }

        var cue = scene.MusicCue;
        var parts = new List<string>();
        // A continuation names nothing of its own; name, mood and tempo belong to the cue it
        // carries on.
        if (cue.ContinuesPrevious)
        {
            parts.Add("same cue continues");
        }
        else
        {
            if (!string.IsNullOrWhiteSpace(cue.Name))
            {
                parts.Add(cue.Name.Trim());
            }

            if (!string.IsNullOrWhiteSpace(cue.Mood))
            {
                parts.Add(cue.Mood.Trim());
            }

            if (cue.TempoBPM is { } tempo)
            {
                parts.Add($"{tempo} BPM");
            }
        }

        // The join is always added, so the line is never bare, e.g. "Music: same cue continues ·
        // drops out".
        parts.Add(JoinWords(cue.Join));
        return "Music: " + string.Join(" · ", parts);
    }

    /// <summary>The shot's music hit line, or null when the shot marks none.</summary>
    public static string? HitLine(Keyframe card)
    {
        if (card.MusicHitSeconds is not { } into)
        {
            return null;
        }

        var line = "Music hit: " + KeyframePromptComposer.Seconds(into) + " s";
        // A blank or whitespace-only note is left off the line.
        return string.IsNullOrWhiteSpace(card.MusicHitNote)
            ? line
            : line + " · " + card.MusicHitNote.Trim();
    }

    /// <summary>The music join, in the words the panel and the plan both use.</summary>
    public static string JoinWords(MusicCueJoin join) => join switch
    {
        MusicCueJoin.CarriesThrough => "carries through",
        MusicCueJoin.DropsOut => "drops out",
        _ => "changes on the cut",
    };
}
