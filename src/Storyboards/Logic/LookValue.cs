using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// One effective look value and where it came from.
/// </summary>
public record LookValue(string Text, LookSource Source);
