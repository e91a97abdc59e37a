namespace TELTATRO.VideoProducerContext.Core.Domain.Presentations.Model;

/// <summary>One contact sheet of a finished take - every sampled frame in a single picture, with
/// the moment each frame was cut from.</summary>
public sealed record ClipFrameSheet(
    string Path,
    int Frames,
    double FramesPerSecond,
    int Columns,
    int Rows,
    int TileWidth,
    int TileHeight,
    IReadOnlyList<double> Times);
