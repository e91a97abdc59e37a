namespace TELTATRO.VideoProducerContext.Core.Domain.Presentations.Model;

/// <summary>One contact sheet of a finished take - every sampled frame in a single picture, with
/// the moment each frame was cut from (<c>constitution.md</c>:160-168, 275-276, 335-336;
/// <c>cohesive-handler-responsibilities.md</c>:214-221).</summary>
public sealed record ClipFrameSheet(
    string Path,
    int Frames,
    double FramesPerSecond,
    int Columns,
    int Rows,
    int TileWidth,
    int TileHeight,
    IReadOnlyList<double> Times);
