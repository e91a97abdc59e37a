using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// The clip length a take is made at for one keyframe: the keyframe's
/// planned duration plus the base prompt's headroom, rounded up to whole seconds.
/// </summary>
public static class GenerationLength
{
    // 1.008 times 25 is 25.2 seconds, but floating point lands on
    // 25.200000000000003 and Ceiling would say 26.
    private const double RoundingTolerance = 1e-9;

    /// <summary>
    /// A keyframe with no planned duration is made at whatever length the take
    /// comes to, so the headroom does not apply either.
    /// </summary>
    public static double Of(Keyframe keyframe, BasePrompt basePrompt)
    {
        // Zero or negative headroom returns the duration unrounded, so 7.5 seconds stays 7.5.
        if (keyframe.DurationSeconds <= 0 || basePrompt.HeadroomPercent <= 0)
            return keyframe.DurationSeconds;
        // 8 seconds with 20 percent headroom gives 9.6, which rounds up to 10.
        return Math.Ceiling(keyframe.DurationSeconds * (100 + basePrompt.HeadroomPercent) / 100.0 - RoundingTolerance);
    }
}
