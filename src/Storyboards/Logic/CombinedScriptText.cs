using System.Linq;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

public static class CombinedScriptText
{
    /// <summary>
    /// Every keyframe's narration in order, each under its own running time, with the
    /// blank lines kept and nothing else around them - this is the script text exactly
    /// as typed, for reading back rather than rewriting
    /// </summary>
    public static string Of(Storyboard storyboard)
    {
        // Blank narrations are dropped, so they leave no heading behind.
        var blocks = storyboard.Keyframes
            .OrderBy(keyframe => keyframe.Sequence)
            .Where(keyframe => !string.IsNullOrWhiteSpace(keyframe.Narration))
            .Select(keyframe =>
                RunningTime.Format(RunningTime.StartOf(storyboard, keyframe))
                + '\n'
                + keyframe.Narration.Trim());

        // One blank line between blocks and none after; no narration at all gives an empty string.
        return string.Join("\n\n", blocks);
    }
}
