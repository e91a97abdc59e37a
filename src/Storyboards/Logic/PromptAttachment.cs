using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// One image prompt the keyframe section of the storyboard outline tells the video model
/// about, in the words a writer previewing the output asks for.
/// </summary>
public sealed record PromptAttachment(
	PromptAttachmentKind Kind,
	Guid SubjectID,
	string Label,
	string FileName,
	Guid? MediaItemID = null)
{
	/// <summary>
	/// An attachment, with its reference-image file name read off its media item: an
	/// empty <see cref="FileName"/> when there is no item to name or it has no file.
	/// Every place that attaches an image names it this way, so a missing image
	/// attaches as missing everywhere, and the naming rule is in one place.
	/// </summary>
	public static PromptAttachment For(
		PromptAttachmentKind kind, Guid subjectID, string label, Guid? mediaItemID, IEnumerable<MediaItem>? rows) =>
		new(kind, subjectID, label, ReferenceImageFiles.OnDisk(rows, mediaItemID) is { } image
			? ReferenceImageFiles.NameOf(image)
			: "", mediaItemID);

	/// <summary>
	/// For leaves FileName empty both when there is no media item and when the item has no file on
	/// disk, so this is false in both cases.
	/// </summary>
	public bool IsOnDisk => FileName.Length > 0;
}
