using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Logic;

/// <summary>
/// A reviewed picture's outcome, carried to the turns of the shot that produced the file it judged: matched by
/// the file, never by the take's number or its place in the program.
/// </summary>
public sealed record RankedTake(Guid MediaItemID, TakeReview Review);
