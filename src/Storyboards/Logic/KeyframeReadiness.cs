using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>Whether the keyframe's end is generated and matched, per its <see cref="KeyframeMaking"/>.</summary>
/// <remarks>
/// The question is what is still missing - Requirements - not what is done: a check that is met
/// stays in the list, marked as met.
/// </remarks>
public record KeyframeReadiness(
    KeyframeMaking Making,
    IReadOnlyList<KeyframeRequirement> Requirements
)
{
    /// <summary>How many requirements have been met.</summary>
    public int MetCount => Requirements.Count(requirement => requirement.IsMet);

    /// <summary>
    /// An empty requirement list counts as ready, because 0 == 0, and FirstMissing is then null.
    /// </summary>
    public bool IsReady => MetCount == Requirements.Count;

    /// <summary>The first requirement still missing, for the STATUS field - null once it
    /// is <see cref="IsReady"/>.</summary>
    public KeyframeRequirement? FirstMissing =>
        Requirements.FirstOrDefault(requirement => !requirement.IsMet);
}
