using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>The work left on a storyboard as a list of next actions, each with the cards it would
/// serve: actions serving the most cards come first, then character references before frame
/// images, then the action of the earliest card.</summary>
public static class StoryboardNextActions
{
    /// <summary>The board's open work, the actions serving the most cards first.</summary>
    public static IReadOnlyList<NextAction> Of(Storyboard storyboard, IEnumerable<MediaItem>? mediaRows = null)
    {
        // Cards are sorted by Sequence first, so each group's first entry is its earliest card.
        // Position is the requirement's index within that card.
        return storyboard.Keyframes
            .OrderBy(card => card.Sequence)
            .SelectMany(card => KeyframeRequirements.Of(storyboard, card, mediaRows).Requirements
                .Select((requirement, position) => (Card: card, Requirement: requirement, Position: position))
                .Where(entry => !entry.Requirement.IsMet))
            .GroupBy(entry => (entry.Requirement.Kind, entry.Requirement.SubjectID))
            .Select(group => (
                First: group.First(),
                Cover: group.Select(entry => entry.Card._id).Distinct().ToList()))
            .OrderByDescending(group => group.Cover.Count)
            .ThenBy(group => KindRank(group.First.Requirement.Kind))
            .ThenBy(group => group.First.Card.Sequence)
            .ThenBy(group => group.First.Position)
            .Select(group => new NextAction(group.First.Requirement, group.Cover))
            .ToList();
    }

    /// <summary>
    /// Any other kind ranks 2 plus its enum value, which orders those kinds among themselves by
    /// that value.
    /// </summary>
    private static int KindRank(KeyframeRequirementKind kind) => kind switch
    {
        KeyframeRequirementKind.CharacterReferenceImage => 0,
        KeyframeRequirementKind.StartImage => 1,
        _ => 2 + (int)kind
    };
}
