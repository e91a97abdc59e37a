/*
 * Works out the lighting and mood a keyframe ends up with, and records which level each one came
 * from. Values cascade from the shot to its location view, then its location, then the
 * storyboard's base prompt, taking the first that is not blank. The static helpers run the same
 * cascade from a lower level, giving what a location or a view would inherit or show.
 */
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

public record KeyframeLook(LookValue Lighting, LookValue Mood)
{
    public static KeyframeLook Of(Storyboard storyboard, Keyframe keyframe)
    {
        Location? location = KeyframeLocation.LocationOf(storyboard, keyframe);
        LocationView? view = KeyframeLocation.ViewOf(storyboard, keyframe);

        return new KeyframeLook(
            Resolve(
                keyframe.Lighting,
                view?.Lighting,
                location?.Lighting,
                storyboard.BasePrompt.Lighting),
            Resolve(
                keyframe.Mood,
                view?.Mood,
                location?.Mood,
                storyboard.BasePrompt.Mood));
    }

    /// <summary>
    /// A location that sets nothing of its own falls straight back to the base prompt, so only that
    /// level is passed.
    /// </summary>
    public static KeyframeLook InheritedByLocation(BasePrompt basePrompt) =>
        new(
            Resolve(null, null, null, basePrompt.Lighting),
            Resolve(null, null, null, basePrompt.Mood));

    public static KeyframeLook InheritedByView(BasePrompt basePrompt, Location location) =>
        new(
            Resolve(null, null, location.Lighting, basePrompt.Lighting),
            Resolve(null, null, location.Mood, basePrompt.Mood));

    public static KeyframeLook OfView(BasePrompt basePrompt, Location location, LocationView view) =>
        new(
            Resolve(null, view.Lighting, location.Lighting, basePrompt.Lighting),
            Resolve(null, view.Mood, location.Mood, basePrompt.Mood));

    private static LookValue Resolve(
        string? shot,
        string? view,
        string? location,
        string? basePrompt)
    {
        // Whitespace-only text counts as unset. Example: shot "  ", view null, location "dusk "
        // gives ("dusk", Location). If every level is blank, the result is empty text with source
        // None.
        if (!string.IsNullOrWhiteSpace(shot))
            return new LookValue(shot.Trim(), LookSource.Shot);
        if (!string.IsNullOrWhiteSpace(view))
            return new LookValue(view.Trim(), LookSource.LocationView);
        if (!string.IsNullOrWhiteSpace(location))
            return new LookValue(location.Trim(), LookSource.Location);
        if (string.IsNullOrWhiteSpace(basePrompt))
            return new LookValue("", LookSource.None);
        return new LookValue(basePrompt.Trim(), LookSource.BasePrompt);
    }
}
