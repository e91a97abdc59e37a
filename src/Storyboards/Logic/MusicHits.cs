using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// The rules for a shot's music hit: where the accent peaks, given in
/// seconds from the start of the shot, and the words that say what lands
/// there. It has to fall on the frames the reviewer watches, so it is read
/// against the shot's length or refused.
/// </summary>
public static class MusicHits
{
    /// <summary>True when the hit falls after the shot has already ended, so it cannot be heard.</summary>
    public static bool IsPastShotEnd(Keyframe card) =>
        card.MusicHitSeconds is { } into && into > card.DurationSeconds;

    /// <summary>
    /// Why a shot's music hit cannot be accepted, or null when it can. A
    /// time before the shot's frame, or one past its end, leaves the hit
    /// with nothing to fall on; a note with no time says what a hit would be
    /// without saying when.
    /// </summary>
    public static string? Refusal(Keyframe card)
    {
        if (card.MusicHitSeconds is { } into)
        {
            // NaN must be caught here: it fails both this comparison and the length check below,
            // so it would pass.
            if (double.IsNaN(into) || into < 0)
            {
                return $"Shot {card.ShotName()}'s music hit must be 0 seconds or more from the shot's start.";
            }

            // A hit at exactly the shot's length is kept, matching IsPastShotEnd: 4 s on a 4 s
            // shot passes, 4.1 s does not.
            return into > card.DurationSeconds
                ? $"Shot {card.ShotName()}'s music hit at {KeyframePromptComposer.Seconds(into)} s is past the shot's "
                    + $"length of {KeyframePromptComposer.Seconds(card.DurationSeconds)} s. Put it on the shot where the accent falls."
                : null;
        }

        return !string.IsNullOrWhiteSpace(card.MusicHitNote)
            ? $"Shot {card.ShotName()}'s music hit note needs a time: send musicHitSeconds with it."
            : null;
    }

    /// <summary>Puts a shot back to "no hit marked": the time and the note go together.</summary>
    public static void Clear(Keyframe card)
    {
        // Both go, or a leftover note would be refused for having no time.
        card.MusicHitSeconds = null;
        card.MusicHitNote = "";
    }
}
