using System;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// What a take collection belongs to: the kind of slot, and the ID of the subject
/// (keyframe, variant, prop state, or location) the collection was hung on.
/// </summary>
public record TakeTarget(TakeTargetKind Kind, Guid SubjectID);
