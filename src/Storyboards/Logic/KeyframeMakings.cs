/*
 * Decides whether a keyframe card counts as generated or as a supplied file, and gives each of the
 * two ways a display name.
 */
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;
using System;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

public static class KeyframeMakingNames
{
    /// <summary>
    /// Any value other than the two named ones throws instead of showing a blank name.
    /// </summary>
    public static string For(KeyframeMaking making) => making switch
    {
        KeyframeMaking.Generated => "Generated",
        KeyframeMaking.SuppliedFile => "Supplied file",
        _ => throw new ArgumentOutOfRangeException(nameof(making), making,
            "No name is defined for this way of making a card.")
    };
}

public static class KeyframeMakings
{
    /// <summary>
    /// A stored Making always wins; only when it is null does the keyframe's Source decide.
    /// </summary>
    public static KeyframeMaking Of(Keyframe keyframe) =>
        keyframe.Making ?? DefaultFor(keyframe.Source);

    /// <summary>
    /// Null and AI generation count as generated. Every other source counts as a supplied file.
    /// </summary>
    public static KeyframeMaking DefaultFor(KeyframeSource? source) =>
        source is null or KeyframeSource.AIGeneration
            ? KeyframeMaking.Generated
            : KeyframeMaking.SuppliedFile;
}
