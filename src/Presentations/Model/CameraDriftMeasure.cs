namespace TELTATRO.VideoProducerContext.Core.Domain.Presentations.Model;

/// <summary>The drift measure asked of a finished take - answered with what it held as well as
/// whether it was over the line, so a player can judge a take against the rule without being
/// told how the system measured it.</summary>
public sealed record CameraDriftMeasure(
    double Value,
    double MaxOffsetPct,
    double NetOffsetPct,
    double SpeedPctPerSecond,
    int PairsWithoutTexture,
    double Threshold,
    bool Over,
    bool Judged);
