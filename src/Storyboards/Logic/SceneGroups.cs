using System.Collections.Generic;
using System.Linq;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>Splits a cut's keyframes into scenes, in scene order.</summary>
public static class SceneGroups
{
	/// <summary>Each scene number the keyframes use, in scene order, with those keyframes in sequence order.</summary>
	public static IReadOnlyList<SceneGroup> Of(IEnumerable<Keyframe> keyframes)
	{
		// Scene numbers run ascending, with keyframes in sequence order inside each. Empty input
		// gives an empty list.
		return keyframes
			.GroupBy(keyframe => keyframe.SceneNumber)
			.OrderBy(group => group.Key)
			.Select(group => new SceneGroup(group.Key, group.OrderBy(keyframe => keyframe.Sequence).ToList()))
			.ToList();
	}
}
