namespace TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;

/// <summary>One measured line of a review: what was measured, the value found, the
/// threshold it is held to and whether it stayed within it, or why it could not be
/// measured.</summary>
public sealed record ReviewMeasureLine(string Name, double? Value, double? Threshold,
                                       bool? Within, string NotMeasuredReason);
