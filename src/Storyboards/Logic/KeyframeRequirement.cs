namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// One action the user still has to take before a card is ready. IsMet says done; ToMeet
/// says what to do when it isn't.
/// </summary>
public record KeyframeRequirement(
    KeyframeRequirementKind Kind,
    Guid SubjectID,
    string SubjectName,
    bool IsMet,
    string ToMeet,
    bool IsBrokenLink = false,
    bool IsBlocked = false);
