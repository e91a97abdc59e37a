using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// The display name of each card source, written as the source field names it.
/// </summary>
public static class KeyframeSourceNames
{
    /// <summary>
    /// Any value not listed throws, so a new source needs a name here before Fields can show a card
    /// that has it.
    /// </summary>
    public static string For(KeyframeSource source) => source switch
    {
        KeyframeSource.Drawing => "Drawing",
        KeyframeSource.ScreenRecording => "Screen recording",
        KeyframeSource.OnCamera => "On camera",
        KeyframeSource.Graphic => "Graphic",
        KeyframeSource.AIGeneration => "AI generation",
        KeyframeSource.Other => "Other",
        _ => throw new ArgumentOutOfRangeException(nameof(source), source, "No name is defined for this card source."),
    };
}
