using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Presentations.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Presentations.Logic;

/// <summary>
/// Where one in-progress video project stands and what to do next — the project's live "Next step" card.
/// A <see cref="Kind"/> tells which of the fields is filled in: a <see cref="NextStepKind.GuideStep"/> reports a
/// step of the project's checklist, a <see cref="NextStepKind.LinkDrawnShots"/> gathers the storyboard cards that
/// still want linking, and a <see cref="NextStepKind.Requirement"/> reports a storyboard task.
/// </summary>
/// <param name="Kind">Which of the kinds is filled in.</param>
/// <param name="Step">Set when <see cref="Kind"/> is <see cref="NextStepKind.GuideStep"/>: the step to do.</param>
/// <param name="Action">
///     Set when <see cref="Kind"/> is <see cref="NextStepKind.Requirement"/>: the storyboard task behind the step.
/// </param>
/// <param name="Target">
///     The take target the storyboard task acts on, when it has one.
/// </param>
/// <param name="KeyframeIDs">
///     The storyboard cards concerned: the cards to link for a <see cref="NextStepKind.LinkDrawnShots"/>, the
///     task's cards for a <see cref="NextStepKind.Requirement"/>. Empty for a <see cref="NextStepKind.GuideStep"/>.
/// </param>
/// <param name="Mark">
///     The mark found for the task's target — <c>null</c> when there is no target, and always for the other kinds.
/// </param>
/// <param name="ReusesCurrentAttachments">
///     True when every footage attachment this step asks for is already among those the first step of the plan
///     is set up for.
/// </param>
public record NextStep(
    NextStepKind Kind,
    PresentationStep? Step,
    NextAction? Action,
    TakeTarget? Target,
    IReadOnlyList<Guid> KeyframeIDs,
    NextStepMark? Mark,
    bool ReusesCurrentAttachments)
{
    /// <summary>True when the step's mark is set aside.</summary>
    public bool IsSetAside => Mark?.IsSetAside ?? false;
}

/// <summary>
/// Which of the things a <see cref="NextStep"/> can carry is filled in.
/// </summary>
public enum NextStepKind
{
    /// <summary>A step of the project's own checklist.</summary>
    GuideStep,

    /// <summary>A storyboard task — a shot to take, footage to link, or the game.</summary>
    Requirement,

    /// <summary>The storyboard cards whose drawings or locations still want linking.</summary>
    LinkDrawnShots
}
