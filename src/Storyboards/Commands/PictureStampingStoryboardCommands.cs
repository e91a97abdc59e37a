using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Queries;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Commands;

/// <summary>The <see cref="IStoryboardCommands"/> decorator that keeps each saved card's
/// picture stamp in step with the card: the stored card is read first so a picture whose
/// text did not change keeps its stamp rather than being presented for a fresh render.</summary>
/// <remarks>Turning the card's text into its picture's cache key is the storyboard's
/// responsibility, not its callers'.</remarks>
public sealed class PictureStampingStoryboardCommands(
    IStoryboardCommands inner,
    IStoryboardQueries stored,
    IPictureChangeSource source,
    TimeProvider clock) : IStoryboardCommands
{
    public async Task<Storyboard> Save(Storyboard storyboard, CancellationToken token = default)
    {
        // A level that needs a budget it lacks is refused before any stored read, so a refusal
        // costs no storage round trip.
        var refusal = CreditBudgets.Refusal(storyboard.BasePrompt);
        if (refusal is not null) throw new ArgumentException(refusal);

        // A storyboard with an empty ID has no stored copy, and the stored read is skipped when no
        // picture needs one, so Refresh then gets null.
        var alreadyStored = storyboard._id == Guid.Empty || !PictureStamps.Of(storyboard).Any(PictureStamps.NeedsStored)
            ? null
            : await stored.ByID(storyboard._id, token);
        // Stamps are refreshed before the inner save, so the saved card carries them.
        PictureStamps.Refresh(storyboard, source, clock.GetUtcNow(), alreadyStored);
        return await inner.Save(storyboard, token);
    }
    public async Task<Keyframe> SaveKeyframe(Keyframe keyframe, CancellationToken token = default)
    {
        // Reads the whole parent storyboard; kept is null if it is missing or no longer holds this
        // card.
        var kept = PictureStamps.NeedsStored(PictureStamps.Of(keyframe))
            ? (await stored.ByID(keyframe.StoryboardID, token))?.Keyframes.FirstOrDefault(card => card._id == keyframe._id)
            : null;
        PictureStamps.Refresh(keyframe, source, clock.GetUtcNow(), kept);
        return await inner.SaveKeyframe(keyframe, token);
    }
    /// <summary>
    /// Moving and deleting change no card text, so they pass straight through.
    /// </summary>
    public Task MoveKeyframe(Guid keyframeID, int newIndex, CancellationToken token = default) => inner.MoveKeyframe(keyframeID, newIndex, token);
    public Task Delete(Guid id, CancellationToken token = default) => inner.Delete(id, token);
}
