namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// The fixed parts of a character sheet prompt: the description lines a sheet
/// without a look is filled in from, and the three panels the sheet shows.
/// </summary>
public static class CharacterSheetPrompt
{
	/// <summary>
	/// This must match the "Clothes" entry exactly, since the comparison is ordinal; otherwise the
	/// clothes would get a placeholder.
	/// </summary>
	private const string ClothesLabel = "Clothes";

	/// <summary>
	/// The order here is the order of the lines. A placeholder is the label in lower case, e.g.
	/// "Eye colour" becomes "[eye colour]".
	/// </summary>
	private static readonly string[] DescriptionLabels =
	{
		"Look", "Clothes", "Age", "Height", "Build", "Hair", "Nose", "Facial hair", "Eye colour", "Scars",
	};

	/// <summary>
	/// One line per description label: the clothes as given, every other
	/// label with a bracketed placeholder to fill in.
	/// </summary>
	public static IReadOnlyList<string> FillInLines(string clothes)
		=> DescriptionLabels
			.Select(label => label == ClothesLabel
				? label + ": " + clothes
				: label + ": [" + label.ToLowerInvariant() + "]")
			.ToList();

	/// <summary>
	/// The three panels of a sheet, with the same character in each.
	/// </summary>
	public static IReadOnlyList<string> Panels { get; } = new[]
	{
		"1. Full-body view from the front, with no head: the body stops at the neck.",
		"2. Full-body view from the back, with back of the head.",
		"3. Chest-up view of the face from the front.",
	};
}
