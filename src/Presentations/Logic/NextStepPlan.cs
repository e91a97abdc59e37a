using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Presentations.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Presentations.Logic;

/// <summary>
/// The steps to take on one in-progress video project, in order (see <see cref="Of"/>).
/// </summary>
public static class NextStepPlan
{
    /// <summary>
    ///     What to do next on a project, in order: the checklist's preparation steps, the storyboard cards that
    ///     want linking, the storyboard's ready tasks, the checklist's remaining steps, and last the storyboard's
    ///     set-aside tasks.
    /// </summary>
    public static IReadOnlyList<NextStep> Of(
        Presentation presentation,
        Storyboard storyboard,
        IReadOnlySet<Guid>? cardsStillBeingLinked = null,
        IEnumerable<MediaItem>? mediaRows = null)
    {
        // The not-yet-done steps of the project's own checklist, with their place in it.
        List<(PresentationStep step, int index)> outstanding = VideoProjectSteps.For(presentation)
            .Select(static (step, index) => (step, index))
            .Where(static entry => !entry.step.IsDone)
            .ToList();

        // The first six checklist steps are preparation...
        IEnumerable<NextStep> prep = outstanding
            .Where(static entry => entry.index < VideoProjectSteps.ScratchReadPosition)
            .Select(static entry => GuideStep(entry.step));

        // ...and the ones after them production.
        IEnumerable<NextStep> production = outstanding
            .Where(static entry => entry.index >= VideoProjectSteps.ScratchReadPosition)
            .Select(static entry => GuideStep(entry.step));

        // The storyboard's tasks, leaving out characters and locations to link (LinkDrawnShots gathers
        // those) and tasks that wait for their source shot.
        List<NextStep> storyboardWork = StoryboardNextActions.Of(storyboard, mediaRows)
            .Where(action =>
                action.Requirement.Kind is not KeyframeRequirementKind.CharacterLinked
                    and not KeyframeRequirementKind.LocationLinked
                && !WaitsForItsSource(storyboard, action))
            .Select(action => RequirementStep(storyboard, action))
            .ToList();

        // Preparation first, then linking, ready storyboard work, production, and set-aside storyboard work last.
        List<NextStep> steps = [..prep, ..LinkDrawnShots(storyboard, cardsStillBeingLinked), ..storyboardWork.Where(static step => !step.IsSetAside), ..production, ..storyboardWork.Where(static step => step.IsSetAside)];
        // Reuse is marked only after ordering, because the first step of the final list is the one
        // whose attachments the others are compared against; reordering the list changes which
        // steps get marked.
        return MarkReuse(storyboard, steps);
    }

    /// <summary>
    ///     True when the task is blocked and one of its cards was made from a source shot.
    /// </summary>
    private static bool WaitsForItsSource(Storyboard storyboard, NextAction action)
    {
        // Cards are only looked up for blocked tasks; an unblocked task never waits.
        return action.Requirement.IsBlocked &&
            action.KeyframeIDs.Any(id =>
            {
                Keyframe? card = storyboard.Keyframes.FirstOrDefault(card => card._id == id);
                // A card ID missing from the storyboard never makes the task wait.
                return card is not null && KeyframeMadeFrom.SourceShotOf(storyboard, card) is not null;
            });
    }

    /// <summary>A step taken from the project's own checklist.</summary>
    private static NextStep GuideStep(PresentationStep step) => new(
        Kind: NextStepKind.GuideStep,
        Step: step,
        Action: null,
        Target: null,
        KeyframeIDs: [],
        Mark: null,
        ReusesCurrentAttachments: false
    );

    /// <summary>
    ///     One step gathering, in storyboard order, every card that is still being linked
    ///     (<paramref name="cardsStillBeingLinked"/>) or has an unmet character-linked or location-linked requirement.
    ///     Nothing when there is no such card.
    /// </summary>
    private static IEnumerable<NextStep> LinkDrawnShots(Storyboard storyboard, IReadOnlySet<Guid>? cardsStillBeingLinked)
    {
        // The == true comparison treats a null set as "no card is being linked". Sorting by
        // Sequence keeps the cards in storyboard order.
        List<Guid> cardIDs = storyboard.Keyframes
            .OrderBy(static card => card.Sequence)
            .Where(card => cardsStillBeingLinked?.Contains(card._id) == true ||
                KeyframeRequirements.Of(storyboard, card).Requirements.Any(static requirement =>
                    !requirement.IsMet && requirement.Kind is KeyframeRequirementKind.CharacterLinked
                        or KeyframeRequirementKind.LocationLinked))
            .Select(static card => card._id)
            .ToList();

        // When no card needs linking, no step is produced, so the plan never holds an empty
        // linking step.
        if (cardIDs.Count > 0)
        {
            yield return new(
                Kind: NextStepKind.LinkDrawnShots,
                Step: null,
                Action: null,
                Target: null,
                KeyframeIDs: cardIDs,
                Mark: null,
                ReusesCurrentAttachments: false
            );
        }
    }

    /// <summary>A step taken from the storyboard's own work, with its take target and that target's mark.</summary>
    private static NextStep RequirementStep(Storyboard storyboard, NextAction action)
    {
        TakeTarget? target = TakeTargets.Of(storyboard, action);
        // The mark is looked up only when there is a target; otherwise it stays null.
        return new(
            Kind: NextStepKind.Requirement,
            Step: null,
            Action: action,
            Target: target,
            KeyframeIDs: action.KeyframeIDs,
            Mark: target is null ? null : NextStepMarks.Find(storyboard, target),
            ReusesCurrentAttachments: false
        );
    }

    /// <summary>
    ///     Marks each later step whose footage attachments are all among those the first step is set up for —
    ///     its own attachments plus its target's linked media (see <see cref="NextStep.ReusesCurrentAttachments"/>).
    ///     Nothing is removed.
    /// </summary>
    private static IReadOnlyList<NextStep> MarkReuse(Storyboard storyboard, List<NextStep> steps)
    {
        if (steps.Count == 0)
        {
            return steps;
        }

        NextStep first = steps[0];
        // A set is used, so a media item listed twice as a source counts once.
        HashSet<Guid> currentAttachments = Attachments(storyboard, first).ToHashSet();
        // The target's linked media counts only for the first step. For example, if the first step
        // has source A and linked media B, the current set is {A, B}. A later step with source B
        // is marked, while one with sources A and C is not.
        if (first.Target is { } target && TakeTargets.LinkedMediaID(storyboard, target) is { } linked)
        {
            currentAttachments.Add(linked);
        }

        // A first step with nothing attached, such as any checklist or linking step, leaves every
        // flag false.
        if (currentAttachments.Count == 0)
        {
            return steps;
        }

        return steps.Select((step, index) =>
        {
            // The first step is skipped because it would always match its own attachments.
            if (index <= 0)
            {
                return step;
            }

            List<Guid> stepAttachments = Attachments(storyboard, step).ToList();
            // The Count check matters because All is true for an empty list, so a step without
            // attachments would otherwise always count as reusing.
            return stepAttachments.Count > 0 && stepAttachments.All(currentAttachments.Contains)
                ? step with { ReusesCurrentAttachments = true }
                : step;
        }).ToList();
    }

    /// <summary>The footage attachments a step would point the renderer at — empty for a step without a target.</summary>
    private static IEnumerable<Guid> Attachments(Storyboard storyboard, NextStep step)
    {
        // Only requirement steps carry a target, so checklist and linking steps always give no
        // attachments.
        if (step.Target is not { } target)
        {
            return [];
        }

        return TakeSources.Of(storyboard, target).Select(static source => source.MediaItemID);
    }
}
