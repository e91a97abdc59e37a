namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>The running time footer's two parts: the running time itself, with where it stands against the target when there is one, and a hint when it is further off the target than allowed.</summary>
public sealed record RunningTimeFoot(string Text, string? Hint);
