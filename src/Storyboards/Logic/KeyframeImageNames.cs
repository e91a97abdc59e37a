namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>What a keyframe's two slots are called; empty when that slot holds nothing.</summary>
public sealed record KeyframeImageNames(string Start, string End)
{
}
