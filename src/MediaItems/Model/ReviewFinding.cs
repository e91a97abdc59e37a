using System;

namespace TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;

/// <summary>One issue the review found in a take: how severe it is, where in the clip
/// it was seen when that could be said, its text, and when it was dismissed, if it
/// was.</summary>
public sealed record ReviewFinding(FindingSeverity Severity,
                                   double? AtSeconds,
                                   string Text,
                                   DateTimeOffset? DismissedAt = null);
