/*
 * Manages the link that says a shot is made from another shot's image or from a project image,
 * together with the text describing the change from that source. Set validates a new link and
 * returns an error message, or null on success. The lookups turn the link into a take source, and
 * ClosesALoop walks the chain of source shots to reject cycles.
 */
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using System.Collections.Generic;
using System.Linq;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

public static class KeyframeMadeFrom
{
    public static Keyframe? SourceShotOf(Storyboard storyboard, Keyframe keyframe)
    {
        if (keyframe.MadeFromKeyframeID is not Guid sourceID) return null;

        return storyboard.Keyframes.FirstOrDefault(candidate => candidate._id == sourceID);
    }

    public static TakeSource? SourceOf(Storyboard storyboard, Keyframe keyframe)
    {
        // A project-image link wins over a shot link. For a project image, its ID fills both ID
        // slots. A shot link pairs the shot's ID with its image ID, and gives null if that shot
        // has no image yet.
        if (keyframe.MadeFromMediaItemID is Guid mediaItemID)
            return new TakeSource(mediaItemID, mediaItemID, TakeSlot.Start);

        Keyframe? shot = SourceShotOf(storyboard, keyframe);
        if (shot?.ImageMediaItemID is not Guid imageID) return null;

        return new TakeSource(shot._id, imageID, TakeSlot.Start);
    }

    public static bool FixedImageIsGone(Keyframe keyframe, IEnumerable<MediaItem> rows)
    {
        // Shot links never count as gone; only a project-image link is checked against the files
        // on disk.
        if (keyframe.MadeFromMediaItemID is not Guid id) return false;

        return ReferenceImageFiles.OnDisk(rows, id) == null;
    }

    /// <summary>Whether the shot is made from another shot or a project image.</summary>
    public static bool HasLink(Keyframe keyframe) =>
        keyframe.MadeFromKeyframeID is not null || keyframe.MadeFromMediaItemID is not null;

    public static void KeepChange(Keyframe keyframe, string change)
    {
        keyframe.ChangeFromSource = change.Trim();
    }

    public static string? Set(
        Storyboard storyboard,
        Keyframe keyframe,
        MadeFromSource source,
        string change)
    {
        if (string.IsNullOrWhiteSpace(change))
            return "Say what to change.";
        // Exactly one of the two IDs must be set, and an empty media item ID is refused.
        if (source.KeyframeID.HasValue == source.MediaItemID.HasValue || source.MediaItemID == Guid.Empty)
            return "Pick one source image: another shot or one project image.";

        if (source.KeyframeID is Guid sourceID)
        {
            if (sourceID == keyframe._id)
                return $"Shot {keyframe.ShotName()} cannot start from itself: pick its own image from the media list instead.";

            Keyframe? newSource = storyboard.Keyframes.FirstOrDefault(
                candidate => candidate._id == sourceID);
            if (newSource == null) return "That shot is not in this storyboard.";

            if (ClosesALoop(storyboard, keyframe, newSource))
                return $"Shot {newSource.ShotName()} is already made from shot {keyframe.ShotName()}, " +
                       $"so shot {keyframe.ShotName()} cannot be made from it.";
        }

        // Both fields are written, so picking one kind of source clears any earlier link of the
        // other kind.
        keyframe.MadeFromKeyframeID = source.KeyframeID;
        keyframe.MadeFromMediaItemID = source.MediaItemID;
        keyframe.ChangeFromSource = change.Trim();
        return null;
    }

    public static void Clear(Keyframe keyframe)
    {
        keyframe.MadeFromKeyframeID = null;
        keyframe.MadeFromMediaItemID = null;
        keyframe.ChangeFromSource = "";
    }

    private static bool ClosesALoop(Storyboard storyboard, Keyframe keyframe, Keyframe newSource)
    {
        HashSet<Guid> seen = [];
        Keyframe? current = newSource;
        // Follows made-from links outward from the proposed source, and reaching this shot means a
        // loop. Example: if B is made from A, making A from B walks to B, then to A, and returns
        // true. The seen set ends the walk if it runs into a cycle that already exists.
        while (current != null && seen.Add(current._id))
        {
            if (current._id == keyframe._id) return true;
            current = SourceShotOf(storyboard, current);
        }

        return false;
    }
}
