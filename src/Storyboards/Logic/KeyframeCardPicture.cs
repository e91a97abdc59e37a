using TELTATRO.Data.Core;
using TELTATRO.FilesContext.Core.Files;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;
using TELTATRO.VideoProducerContext.Core.Media;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// The one picture that represents a keyframe on screen: the inbox thumbnails, the editor and the
/// takelist all read it, so the three surfaces cannot drift apart.
/// </summary>
/// <remarks>
/// <para>
/// A supplied still on disk is its own picture. A supplied clip shows its pulled first frame once that
/// frame exists. Otherwise the keyframe's generated image is shown.
/// </para>
/// </remarks>
public static class KeyframeCardPicture
{
	/// <summary>
	/// The order is the rule. A supplied still on disk wins, then the current pulled frame, then
	/// the generated image. The result is null only when the keyframe also has no generated image.
	/// </summary>
	public static Guid? ShownOn(Keyframe keyframe, IReadOnlyDictionary<Guid, MediaItem> mediaByID)
	{
		MediaItem? supplied = SuppliedStillOnDisk(keyframe, mediaByID);
		if (supplied is not null) return supplied._id;

		// This is also reached for a supplied still whose file is missing. A missing still never
		// shows itself; it falls through to the frame check and then to the generated image.
		MediaItem? frame = CurrentFrame(keyframe, mediaByID);
		if (frame is not null) return frame._id;

		return keyframe.ImageMediaItemID;
	}

	/// <summary>
	/// The supplied still itself, when the keyframe is made from a supplied file that is an image on
	/// disk; a missing file must not be decoded.
	/// </summary>
	public static MediaItem? SuppliedStillOnDisk(Keyframe keyframe, IReadOnlyDictionary<Guid, MediaItem> mediaByID) =>
		KeyframeMakings.Of(keyframe) == KeyframeMaking.SuppliedFile && keyframe.AssetMediaItemID is { } id
		 && mediaByID.TryGetValue(id, out MediaItem? item) && !item.IsMissing && item.Kind == FileKind.Image
			? item
			: null;

	/// <summary>
	/// A supplied clip whose first frame has not been pulled yet.
	/// </summary>
	public static bool NeedsFrame(Keyframe keyframe, IReadOnlyDictionary<Guid, MediaItem> mediaByID) =>
		ClipOnDisk(keyframe, mediaByID) is not null && CurrentFrame(keyframe, mediaByID) is null;

	/// <summary>
	/// The supplied clip itself, when one is connected and its file is on disk.
	/// </summary>
	public static MediaItem? ClipOnDisk(Keyframe keyframe, IReadOnlyDictionary<Guid, MediaItem> mediaByID) =>
		keyframe.AssetMediaItemID is { } id
		 && mediaByID.TryGetValue(id, out MediaItem? item) && !item.IsMissing && item.Kind == FileKind.Video
			? item
			: null;

	/// <summary>
	/// The keyframe's own pulled first frame, when its ID still names the frame pulled from this very
	/// clip. Seeing none here is how NeedsFrame knows to pull.
	/// </summary>
	private static MediaItem? CurrentFrame(Keyframe keyframe, IReadOnlyDictionary<Guid, MediaItem> mediaByID)
	{
		// Only a supplied clip on disk can have a current frame. A still or a missing clip gives
		// none here.
		if (ClipOnDisk(keyframe, mediaByID) is not { } clip) return null;

		if (keyframe.CardImageMediaItemID is not { } id
		    || !mediaByID.TryGetValue(id, out MediaItem? frame) || frame.IsMissing) return null;

		// A frame counts only while its path is this clip's first-frame path, compared ignoring
		// case. After the clip is swapped, the old frame stops matching, and NeedsFrame asks for a
		// new pull.
		return string.Equals(frame.RelativePath, FirstFrameFile.PathFor(clip.RelativePath), StringComparison.OrdinalIgnoreCase)
			? frame
			: null;
	}
}
