using System.Collections.Generic;

using TELTATRO.VideoProducerContext.Core.Domain.Presentations.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;

/// <summary>Everything a review needs about one take: what kind of subject it is, its
/// path, neighbouring frames, references, the style line and colour rule, whether the
/// camera is locked off, and the clip's measures.</summary>
public sealed record ReviewPacket(ReviewSubjectKind Kind,
                                  string SubjectPath,
                                  IReadOnlyList<string> NeighbourFramePaths,
                                  IReadOnlyList<ReviewReference> References,
                                  string StyleLine,
                                  string ColourRule,
                                  bool LockedOff,
                                  ClipMeasures Measures)
{
    /// <summary>
    /// Not in the positional constructor, so it is set only through an initializer; it stays an
    /// empty list unless one is given.
    /// </summary>
    public IReadOnlyList<string> Rulings { get; init; } = [];

    /// <summary>
    /// Like Rulings, this is empty unless an initializer supplies lines.
    /// </summary>
    public IReadOnlyList<string> ExtraLines { get; init; } = [];
}
