namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// Names the markdown files that hold prompts, beside the notes the prompts are
/// drafted from: one per keyframe. A keyframe's start image holds the start picture's
/// prompt, the same file again on the image's <b>Image</b> tab, and the piece a
/// separate prompt puts on the page as its saved file holds that piece's prompt,
/// which the page's Image tab edits.
/// </summary>
public static class PromptFileNames
{
	/// <summary>
	/// Under <c>generated/prompts/</c> rather than beside a character sheet's markdown,
	/// so a prompt's file is named with a <c>keyframe-</c> or <c>reference-</c> rather
	/// than the <c>actor-</c> or <c>env-</c> an image-making prompt is, and the keyframe
	/// prompts make a folder of their own.
	/// </summary>
	public const string Folder = "prompts";

	/// <summary>
	/// A keyframe's prompts together. The two-digit number the workshop tags the
	/// keyframe's time and place shots by, not its place in the page's order.
	/// </summary>
	public static string ForKeyframe(int sequence) => $"keyframe-{sequence:D2}.md";

	/// <summary>
	/// The prompt that makes the keyframe's start image. Nothing else attaches to this
	/// file: the other prompts the writer passed along were never part of the image in
	/// it — its description holds what is pictured.
	/// </summary>
	public static string ForKeyframeImage(int sequence) => $"keyframe-{sequence:D2}-image.md";

	/// <summary>
	/// A character sheet's or location's reference, filed under the
	/// <c>generated/prompts/</c> folder and named with its file stem: <c>actor</c> for a
	/// character sheet, <c>loc</c> for a location.
	/// </summary>
	public static string ForReference(string stem) => $"reference-{stem}.md";
}
