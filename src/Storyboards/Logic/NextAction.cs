using System;
using System.Collections.Generic;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>One step the user is asked to take: the keyframe requirement and the keyframes it concerns.</summary>
public record NextAction(
	KeyframeRequirement Requirement,
	IReadOnlyList<Guid> KeyframeIDs
);
