/*
 * Looks up a keyframe's location and location view in the storyboard and sets both links together.
 * The view is always resolved inside the keyframe's own location, and Set keeps a view only when
 * it belongs to the location being set.
 */
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;
using System.Linq;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

public static class KeyframeLocation
{
    public static Location? LocationOf(Storyboard storyboard, Keyframe keyframe)
    {
        if (keyframe.LocationID is not Guid locationID) return null;

        return storyboard.Locations.FirstOrDefault(candidate => candidate._id == locationID);
    }

    public static LocationView? ViewOf(Storyboard storyboard, Keyframe keyframe)
    {
        if (keyframe.LocationViewID is not Guid viewID) return null;

        Location? location = LocationOf(storyboard, keyframe);
        return location?.Views.FirstOrDefault(candidate => candidate._id == viewID);
    }

    public static void Set(
        Storyboard storyboard,
        Keyframe keyframe,
        Guid? locationID,
        Guid? viewID)
    {
        // The location ID itself is stored unchecked. The view is kept only if a storyboard
        // location with that ID lists it; otherwise the view link is cleared.
        bool viewIsValid = locationID is Guid id &&
                           viewID is Guid pickedViewID &&
                           storyboard.Locations.Any(location =>
                               location._id == id &&
                               location.Views.Any(view => view._id == pickedViewID));

        keyframe.LocationID = locationID;
        keyframe.LocationViewID = viewIsValid ? viewID : null;
    }
}
