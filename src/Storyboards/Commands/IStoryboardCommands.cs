/*
 * The write side of the storyboard store: it saves whole storyboards or single cards, moves a card
 * to a new index and deletes by ID.
 */
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Commands;

/// <summary>The host's storyboard store, write side.</summary>
public interface IStoryboardCommands
{
    Task<Storyboard> Save(Storyboard storyboard, CancellationToken token = default);
    Task<Keyframe> SaveKeyframe(Keyframe keyframe, CancellationToken token = default);
    /// <summary>
    /// newIndex is the card's position after the move.
    /// </summary>
    Task MoveKeyframe(Guid keyframeID, int newIndex, CancellationToken token = default);
    Task Delete(Guid id, CancellationToken token = default);
}
