namespace TELTATRO.VideoProducerContext.Core.ValueObjects;

/// <summary>
/// One character's part in a keyframe: which of the storyboard's characters it
/// shows, which outfit it is in, if any, and whether the keyframe is its
/// starter.
/// </summary>
public record CharacterUse(string Name, string? Outfit, bool IsStarter = false);
