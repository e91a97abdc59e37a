namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>What a prompt is written for: one thing the workshop makes yet not an image, or a thing an image is made of.</summary>
public sealed record PromptRecord(PromptRecordKind Kind, Guid RecordID, string Name)
{
	/// <summary>
	/// The same record as another — its kind and its ID, not its name, so a rename
	/// does not count.
	/// </summary>
	public bool IsSameRecord(PromptRecord? other) =>
		other is not null && Kind == other.Kind && RecordID == other.RecordID;
}
