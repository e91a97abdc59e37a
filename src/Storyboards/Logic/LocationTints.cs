using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// A location's tint as the one sentence a prompt carries: the line colour on the background colour.
/// Empty where the location has no tint or either colour is not a usable hex colour.
/// </summary>
public static class LocationTints
{
    public static string Sentence(Location location)
    {
        if (location.Tint is not { } tint) return "";
        // Both colours must normalise. One usable colour alone gives "", never a half tint. Joined
        // then drops the empty sentence.
        if (ColourHex.Normalise(tint.LineColour) is not { } line) return "";
        if (ColourHex.Normalise(tint.BackgroundColour) is not { } fill) return "";
        return $"Room tinted {line} on {fill}; outlines stay as the style says.";
    }
}
