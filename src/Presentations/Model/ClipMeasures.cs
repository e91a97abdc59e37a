namespace TELTATRO.VideoProducerContext.Core.Domain.Presentations.Model;

/// <summary>What a script measured in a clip file, and whether the shot was locked off.</summary>
public sealed record ClipMeasures(
    FrozenMotionMeasure FrozenMotion,
    CameraDriftMeasure CameraDrift,
    ScaleJumpMeasure ScaleJump,
    bool LockedOff);

public sealed record FrozenMotionMeasure(double Value, double Threshold, bool Over);
