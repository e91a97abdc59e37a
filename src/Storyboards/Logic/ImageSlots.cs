using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// Where each kind of take gets installed: the file, the lists that lead to the record, and the field
/// that takes the new picture's ID.
/// </summary>
public static class ImageSlots
{
	/// <summary>
	/// The per-storyboard file. Every sheet, prop and location image is answered by this one file,
	/// addressed by the lists and the record that hold it; the file itself does not vary by subject.
	/// </summary>
	public const string StoryboardFile = "storyboard.json";

	/// <summary>
	/// Any kind not listed above, including ones added later, falls to the card's own file and its
	/// asset field, so a new kind that belongs in the storyboard file needs its own arm here.
	/// </summary>
	public static ImageSlot Of(TakeTarget target) => target.Kind switch {
		TakeTargetKind.CharacterSheet =>
			new ImageSlot(StoryboardFile, ["characterSheets"], "referenceMediaItemID"),
		TakeTargetKind.CharacterVariant =>
			new ImageSlot(StoryboardFile, ["characterSheets", "variants"], "mediaItemID"),
		TakeTargetKind.Prop =>
			new ImageSlot(StoryboardFile, ["props"], "referenceMediaItemID"),
		TakeTargetKind.PropState =>
			new ImageSlot(StoryboardFile, ["props", "states"], "mediaItemID"),
		TakeTargetKind.Location =>
			new ImageSlot(StoryboardFile, ["locations"], "referenceMediaItemID"),
		TakeTargetKind.LocationView =>
			new ImageSlot(StoryboardFile, ["locations", "views"], "mediaItemID"),
		// Card images live in the card's own file, on its flat fields.
		TakeTargetKind.StartImage =>
			new ImageSlot(CardFile(target.SubjectID), [], "imageMediaItemID"),
		_ =>
			new ImageSlot(CardFile(target.SubjectID), [], "assetMediaItemID")
	};

	/// <summary>
	/// The D format gives the hyphenated 36-character form, so each card gets one name, such as
	/// cards\3f2504e0-4f89-11d3-9a0c-0305e82c3301.json.
	/// </summary>
	private static string CardFile(Guid cardID) => $@"cards\{cardID:D}.json";
}
