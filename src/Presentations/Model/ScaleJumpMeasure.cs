/*
 * Holds one scale-jump measurement with its position, frames checked, threshold, and whether it is
 * over.
 */
namespace TELTATRO.VideoProducerContext.Core.Domain.Presentations.Model;

public sealed record ScaleJumpMeasure(
    double Value,
    double MaxStepPct,
    int? AtFrame,
    double? AtSeconds,
    double FirstFramesTotalPct,
    int FramesChecked,
    bool RemovedByTrim,
    double Threshold,
    bool Over);
