using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// A location's views: adding one, removing one, counting the shots on the main image, and replacing
/// the main image with a variation. Changes only the in-memory copy of the storyboard.
/// </summary>
public static class LocationViews
{
    /// <summary>
    /// A new variation at the end of a location's view list. The prompt and lighting are left blank for
    /// the editor to fill in.
    /// </summary>
    public static LocationView Add(Location location, string name)
    {
        // Names are not checked against existing views, so two views can share a name.
        var view = new LocationView { _id = Guid.NewGuid(), Name = name.Trim() };
        location.Views = [.. location.Views, view];
        return view;
    }

    /// <summary>
    /// Deletes a variation and refers the shots that used it to the main image. False where the
    /// storyboard has no such location or the location has no such view.
    /// </summary>
    public static bool Remove(Storyboard storyboard, Guid locationID, Guid viewID)
    {
        var location = storyboard.Locations.FirstOrDefault(candidate => candidate._id == locationID);
        if (location is null || location.Views.All(view => view._id != viewID)) return false;

        // Shots on the removed view lose only their view ID and keep their LocationID, so
        // ShotsOnMain counts them from then on. Keyframes are matched by view ID alone.
        location.Views = [.. location.Views.Where(view => view._id != viewID)];
        foreach (var keyframe in storyboard.Keyframes.Where(keyframe => keyframe.LocationViewID == viewID))
            keyframe.LocationViewID = null;
        return true;
    }

    /// <summary>
    /// How many shots at this location draw their frame from its main image rather than one of its
    /// variations.
    /// </summary>
    public static int ShotsOnMain(Storyboard storyboard, Guid locationID) =>
        storyboard.Keyframes.Count(keyframe =>
            keyframe.LocationID == locationID && keyframe.LocationViewID is null);

    /// <summary>
    /// Replaces the location's main image with one of its own variations: the variation's image becomes
    /// the main image, and the variation itself is removed. Lighting and mood the variation had saved are
    /// the main image's from then on; where it had none, the old main image's stay. Other variations that
    /// had no lighting or mood of their own are given what they read before. Not allowed where the
    /// location does not exist or the variation does not belong to it.
    /// </summary>
    public static bool ReplaceMain(Storyboard storyboard, Guid locationID, Guid replacementViewID)
    {
        var location = storyboard.Locations.FirstOrDefault(candidate => candidate._id == locationID);
        var replacement = location?.Views.FirstOrDefault(candidate => candidate._id == replacementViewID);
        if (location is null || replacement is null) return false;

        var oldLighting = location.Lighting;
        var oldMood = location.Mood;
        // With the old main lighting "", the replacement's "dusk" and the base prompt's "noon",
        // blank variations get "noon", which is what they read through the blank main image. If
        // the replacement is also blank they get "" and still read the base prompt. If the old
        // main had "dawn", they get "dawn".
        var lighting = HandedDown(oldLighting, replacement.Lighting,
            storyboard.BasePrompt.Lighting);
        var mood = HandedDown(oldMood, replacement.Mood, storyboard.BasePrompt.Mood);
        // The replacement is skipped here; it is deleted at the end.
        foreach (var other in location.Views.Where(other => other._id != replacementViewID))
        {
            // A variation without a saved lighting or mood keeps reading what it read before the
            // main image changes; one that had them keeps what it had.
            if (string.IsNullOrWhiteSpace(other.Lighting)) other.Lighting = lighting;
            if (string.IsNullOrWhiteSpace(other.Mood)) other.Mood = mood;
        }

        location.ReferenceMediaItemID = replacement.MediaItemID;
        location.Lighting = string.IsNullOrWhiteSpace(replacement.Lighting)
            ? oldLighting : replacement.Lighting;
        location.Mood = string.IsNullOrWhiteSpace(replacement.Mood) ? oldMood : replacement.Mood;

        // A prompt of the location's own keeps its wording; only a closing line written for the old
        // lighting and mood is rewritten for the new ones.
        if (!string.IsNullOrWhiteSpace(location.BackdropPrompt))
            location.BackdropPrompt = LocationPrompt.WithClosingLine(location.BackdropPrompt,
                location.Name, oldLighting, oldMood, location.Lighting, location.Mood);

        // Removal comes last. The shots that used the replacement lose their view ID and so sit on
        // the main image, which now shows the replacement's image. Because the view was found
        // above, this returns true.
        return Remove(storyboard, locationID, replacementViewID);
    }

    // What the other variations read for a lighting or mood value once the main image is replaced:
    // the base prompt's where the old main image had none and the replacement brings one, otherwise
    // the old main image's.
    private static string HandedDown(string oldMain, string replacement, string basePrompt) =>
        string.IsNullOrWhiteSpace(oldMain) && !string.IsNullOrWhiteSpace(replacement) ? basePrompt : oldMain;
}
