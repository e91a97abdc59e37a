// One model's opinion of a take.

using TELTATRO.VideoProducerContext.Core.Domain.Presentations.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;

/// <summary>
/// A take's review: the verdict, the findings, the clip's measures and when
/// the review was made.
/// </summary>
public sealed record TakeReview(ReviewVerdict Verdict,
                                IReadOnlyList<ReviewFinding> Findings,
                                ClipMeasures Measures,
                                DateTimeOffset ReviewedAt);
