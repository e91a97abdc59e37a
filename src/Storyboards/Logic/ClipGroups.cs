/*
 * Splits keyframes into clips, one per scene number, with clips ordered by scene number and each
 * clip's keyframes ordered by sequence. Each clip carries the sum of its keyframe durations and a
 * flag that is set when that sum exceeds the per-clip limit.
 */
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;
using System.Collections.Generic;
using System.Linq;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic
{
    // One rendered clip: the keyframes sharing a scene number, ordered by sequence.
    public sealed record ClipGroup(
        int SceneNumber,
        IReadOnlyList<Keyframe> Keyframes,
        double TotalSeconds,
        bool IsOverLimit);

    // The storyboard's concrete clips, derived from the keyframes.
    public static class ClipGroups
    {
        public const double MaxSecondsPerClip = 10;

        /// <summary>
        /// Absorbs floating-point rounding in the summed durations, so keyframes meant to total
        /// exactly 10 seconds are not flagged just because the sum lands a hair above 10.
        /// </summary>
        const double ToleranceSeconds = 1e-9;

        public static IReadOnlyList<ClipGroup> Of(IEnumerable<Keyframe> keyframes)
        {
            return keyframes
                .GroupBy(keyframe => keyframe.SceneNumber)
                .OrderBy(group => group.Key)
                .Select(group => ToClipGroup(group.Key,
                    group.OrderBy(keyframe => keyframe.Sequence).ToList()))
                .ToList();
        }

        static ClipGroup ToClipGroup(int sceneNumber, List<Keyframe> keyframes)
        {
            var totalSeconds = keyframes.Sum(keyframe => keyframe.DurationSeconds);
            return new ClipGroup(sceneNumber, keyframes, totalSeconds,
                totalSeconds > MaxSecondsPerClip + ToleranceSeconds);
        }
    }
}
