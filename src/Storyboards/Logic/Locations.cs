using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// Locations and what happens to the shots at them. Changes only the in-memory copy of the storyboard.
/// </summary>
public static class Locations
{
    /// <summary>
    /// Deletes a location and takes the shots at it off it through KeyframeLocation.Set. False where the
    /// storyboard has no location with that ID.
    /// </summary>
    public static bool Remove(Storyboard storyboard, Guid locationID)
    {
        // This check comes first so that an unknown ID returns false and leaves the list
        // untouched.
        if (storyboard.Locations.All(location => location._id != locationID))
            return false;

        storyboard.Locations = storyboard.Locations
            .Where(location => location._id != locationID).ToList();

        // This runs after the location has left the list, so KeyframeLocation.Set sees the
        // storyboard without it.
        foreach (var keyframe in storyboard.Keyframes.Where(keyframe =>
            keyframe.LocationID == locationID))
            KeyframeLocation.Set(storyboard, keyframe, locationID: null, viewID: null);

        return true;
    }
}
