/*
 * Places a keyframe in the storyboard's sequence order to find the shots just before and after it
 * and its one-based position. Each call sorts the keyframes afresh, and the keyframe is matched
 * first by reference, then by ID.
 */
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

public static class KeyframeNeighbours
{
    public static (Keyframe? Before, Keyframe? After) Of(Storyboard storyboard, Keyframe keyframe)
    {
        List<Keyframe> ordered = InOrder(storyboard);
        int index = IndexOf(ordered, keyframe);
        if (index < 0) return (null, null);

        Keyframe? before = index > 0 ? ordered[index - 1] : null;
        Keyframe? after = index < ordered.Count - 1 ? ordered[index + 1] : null;
        return (before, after);
    }

    public static (int Number, int Total) PositionOf(Storyboard storyboard, Keyframe keyframe)
    {
        List<Keyframe> ordered = InOrder(storyboard);
        int index = IndexOf(ordered, keyframe);
        // A keyframe that is not found reports position 1 of 1 rather than failing.
        return index < 0 ? (1, 1) : (index + 1, ordered.Count);
    }

    /// <summary>
    /// OrderBy is stable, so keyframes that share a Sequence keep their storyboard list order.
    /// </summary>
    private static List<Keyframe> InOrder(Storyboard storyboard) =>
        storyboard.Keyframes.OrderBy(card => card.Sequence).ToList();

    private static int IndexOf(List<Keyframe> ordered, Keyframe keyframe)
    {
        int index = ordered.FindIndex(card => ReferenceEquals(card, keyframe));
        // The ID fallback is skipped for an empty ID, so such a keyframe matches only by
        // reference.
        if (index < 0 && keyframe._id != Guid.Empty)
            index = ordered.FindIndex(card => card._id == keyframe._id);
        return index;
    }
}
