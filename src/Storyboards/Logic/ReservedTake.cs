namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>A reserved take: its number and its name.</summary>
public record ReservedTake(int Number, string Name);
