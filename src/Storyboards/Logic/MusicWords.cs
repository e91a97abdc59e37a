namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// The words that say a shot carries music. A sound-only cinematics palette
/// shares some of them ("score", "beat", "swell") in a sense that names no
/// song, so those are kept in a list of their own.
/// </summary>
public static class MusicWords
{
    /// <summary>
    /// Words that name music in every palette.
    /// </summary>
    public static readonly IReadOnlyList<string> Always =
    [
        "music", "musical", "musically", "musician", "musicians",
        "soundtrack", "soundtracks",
        "song", "songs",
        "singing", "sing", "sings", "sang", "sung", "singer", "singers", "humming",
        "melody", "melodies", "melodic", "melodious",
        "jingle", "jingles",
        "orchestral", "orchestra", "orchestras", "orchestration",
        "fanfare", "fanfares",
        "ambient pad", "ambient pads",
        "synth pad", "synth pads",
        "backing track", "backing tracks",
        "lullaby", "choir", "choral", "theme tune",
    ];

    /// <summary>
    /// Words that name musical matter but do double duty in sound design: "a
    /// score to settle", "a drone of machines", "the strings of a distant
    /// hum".
    /// </summary>
    public static readonly IReadOnlyList<string> SoundOnly =
    [
        "score", "scores", "scored", "scoring",
        "beat", "beats", "upbeat",
        "rhythm", "rhythms", "rhythmic",
        "swell", "swells", "swelled", "swelling",
        "drone", "drones", "droned", "droning",
        "crescendo", "crescendos",
        "pad", "pads",
        "tune", "tunes",
        "piano", "guitar", "violin", "cello", "strings", "drums", "synth",
        "chorus", "harmony", "harmonies", "chord", "chords", "bassline",
    ];
}
