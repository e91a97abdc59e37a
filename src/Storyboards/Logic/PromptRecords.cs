using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>Where a prompt is written to on disk from what it is written for.</summary>
public static class PromptRecords
{
	/// <summary>
	/// The record a generation's prompt is written to, the name as publishing puts it
	/// on the site — or nothing, when the record is gone. A take of a character's
	/// variant belongs to the character page; a take of a location's view belongs to
	/// the place page; a take of a prop state belongs to the prop page. Any other
	/// target is looked up as a keyframe.
	/// </summary>
	public static PromptRecord? Of(Storyboard storyboard, TakeTarget target) => target.Kind switch
	{
		TakeTargetKind.CharacterSheet =>
			storyboard.CharacterSheets.FirstOrDefault(sheet => sheet._id == target.SubjectID) is { } sheet
				? Character(sheet) : null,
		TakeTargetKind.CharacterVariant =>
			TakeTargets.OwnerOfVariant(storyboard, target.SubjectID) is { } sheet ? Character(sheet) : null,
		TakeTargetKind.Location =>
			storyboard.Locations.FirstOrDefault(location => location._id == target.SubjectID) is { } location
				? Place(location) : null,
		TakeTargetKind.LocationView =>
			TakeTargets.OwnerOfView(storyboard, target.SubjectID) is { } location ? Place(location) : null,
		TakeTargetKind.Prop =>
			storyboard.Props.FirstOrDefault(prop => prop._id == target.SubjectID) is { } prop
				? PropRecord(prop) : null,
		TakeTargetKind.PropState =>
			TakeTargets.OwnerOfState(storyboard, target.SubjectID) is { } prop ? PropRecord(prop) : null,
		_ =>
			storyboard.Keyframes.FirstOrDefault(card => card._id == target.SubjectID) is { } card
				? Shot(card) : null,
	};

	/// <summary>A keyframe's record, and the name publishing puts on its page.</summary>
	public static PromptRecord Shot(Keyframe card) => new(PromptRecordKind.Shot, card._id, "Shot " + card.ShotName());

	/// <summary>
	/// Sheet and variant targets both land here, so every take of a character or its variants
	/// shares one record keyed by the sheet's ID.
	/// </summary>
	private static PromptRecord Character(CharacterSheet sheet) =>
		new(PromptRecordKind.Character, sheet._id, sheet.Name.Trim());

	/// <summary>
	/// A prop and each of its states share this record, keyed by the prop's ID. IsSameRecord
	/// ignores the trimmed name.
	/// </summary>
	private static PromptRecord PropRecord(Prop prop) => new(PromptRecordKind.Prop, prop._id, prop.Name.Trim());

	/// <summary>
	/// Location and view targets both resolve to the owning location's record.
	/// </summary>
	private static PromptRecord Place(Location location) =>
		new(PromptRecordKind.Location, location._id, location.Name.Trim());
}
