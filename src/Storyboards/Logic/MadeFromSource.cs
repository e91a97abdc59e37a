using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// Where a shot's frame came from: the shot it was taken from and the media item that was that shot's
/// frame at the time (see KeyframeMadeFrom).
/// </summary>
public record MadeFromSource(Guid? KeyframeID, Guid? MediaItemID);

/// <summary>
/// What a shot's "made from" link shows: whether the frame it was made from is still the source's
/// current one, or why not.
/// </summary>
public static class MadeFromState
{
    /// <summary>
    /// None where the shot has no link; SourceMissing where its fixed image is gone or the source no
    /// longer exists; SourceNotMade where the source shot has no frame yet; NotMade where the shot's
    /// frame records no start frame from the source's subject; SourceReplaced where the recorded frame
    /// is no longer the source's; otherwise Current.
    /// </summary>
    public static MadeFromStateKind Of(
        Storyboard storyboard,
        Keyframe keyframe,
        IEnumerable<MediaItem> mediaRows)
    {
        if (!KeyframeMadeFrom.HasLink(keyframe)) return MadeFromStateKind.None;
        // Materialised because the rows are read twice: by FixedImageIsGone and for the shot's own
        // frame below.
        var media = mediaRows.ToList();
        if (KeyframeMadeFrom.FixedImageIsGone(keyframe, media)) return MadeFromStateKind.SourceMissing;

        var sourceShot = KeyframeMadeFrom.SourceShotOf(storyboard, keyframe);
        // This is checked before SourceOf, so a source shot with no frame reports SourceNotMade
        // rather than SourceMissing. When no source shot is found, the check falls through to
        // SourceOf.
        if (sourceShot is not null && sourceShot.ImageMediaItemID is null)
            return MadeFromStateKind.SourceNotMade;

        var source = KeyframeMadeFrom.SourceOf(storyboard, keyframe);
        if (source is null) return MadeFromStateKind.SourceMissing;

        // The start frame the shot's own stored frame records for the source's subject.
        var takes = media
            .FirstOrDefault(row => row._id == keyframe.ImageMediaItemID)?.Take?.MadeFrom;
        // Only the Start-slot entry for the source's subject counts. Other slots and subjects in
        // the same take are ignored.
        var start = takes?.FirstOrDefault(entry =>
            entry.SubjectID == source.SubjectID && entry.Slot == TakeSlot.Start);
        // This is also NotMade when the shot has no stored frame or the frame has no take.
        if (start is null) return MadeFromStateKind.NotMade;
        // The frame is current only while the recorded start frame is still the source's media
        // item.
        return start.MediaItemID == source.MediaItemID ? MadeFromStateKind.Current : MadeFromStateKind.SourceReplaced;
    }
}
