using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

namespace TELTATRO.VideoProducerContext.Core.Domain.Presentations.Logic;

/// <summary>
///     The "Next step" card reduced to its words — an eyebrow (the context it applies to), a title (what to do),
///     why it matters, and what it unlocks.
/// </summary>
public record NextStepText(string Eyebrow, string Title, string Why, string Unlocks);
