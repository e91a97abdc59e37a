namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// Builds the paragraphs an image prompt is delivered in: one line a piece of it,
/// in the spoken order.
/// </summary>
public static class PromptLines
{
	/// <summary>
	/// Puts <paramref name="label"/> and <paramref name="value"/> on to a line, unless the
	/// value is nothing.
	/// </summary>
	public static void Add(List<string> lines, string label, string? value)
	{
		// A null or whitespace-only value adds no line, so an unset field never leaves a bare
		// "Label:". Only the value is trimmed, not the label.
		if (!string.IsNullOrWhiteSpace(value))
			lines.Add(label + ": " + value.Trim());
	}

	/// <summary>
	/// The lines the extra-paragraph points collected, joined, each with its
	/// surrounding whitespace trimmed — the paragraph a prompt adds after its own
	/// lines, which are those collector's points too.
	/// </summary>
	public static string Extra(IReadOnlyList<string> extraLines) =>
		string.Join("\n", (extraLines ?? []).Where(line => !string.IsNullOrWhiteSpace(line)).Select(line => line.Trim()));
}
