using System;
using System.Collections.Generic;
using System.Linq;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>Writes the line of a prompt that names the attached reference images, and answers which of them would be attached.</summary>
public static class ReferenceImageLine
{
	/// <summary>The label that marks the attached style reference image.</summary>
	public const string StyleReferenceLabel = "style reference";

	/// <summary>The sentence asking for the drawing style of the attached style reference image.</summary>
	public const string MatchStyleReferenceLine = "Match the drawing style of the attached style reference image.";

	/// <summary>A sentence listing the attached reference images, or an empty string when there are none: each one's file name with its label when it has one.</summary>
	public static string Of(IReadOnlyList<ReferenceImageName> referenceImages)
	{
		// Labels are trimmed and blank ones omitted, for example "cup.png (style reference)".
		var entries = Named(referenceImages).Select(image => string.IsNullOrWhiteSpace(image.Label) ? image.FileName.Trim() : image.FileName.Trim() + " (" + image.Label.Trim() + ")").ToList();

		// With no named image the result is empty, so a caller that drops blank paragraphs adds no
		// line.
		return entries.Count == 0 ? "" : "Reference images: " + string.Join("; ", entries) + ".";
	}

	/// <summary>Whether at least one named image would be attached.</summary>
	public static bool HasAny(IReadOnlyList<ReferenceImageName> referenceImages) => Named(referenceImages).Any();

	/// <summary>Whether the style reference image would be attached.</summary>
	public static bool HasStyleReference(IReadOnlyList<ReferenceImageName> referenceImages) => HasLabel(referenceImages, StyleReferenceLabel);

	/// <summary>Whether a named image with the given label would be attached.</summary>
	public static bool HasLabel(IReadOnlyList<ReferenceImageName> referenceImages, string label) => Named(referenceImages).Any(image => image.Label.Trim() == label);

	/// <summary>
	/// A null list counts as empty. Images with a blank file name are never listed or counted, so
	/// Of, HasAny and HasLabel always agree.
	/// </summary>
	private static IEnumerable<ReferenceImageName> Named(IReadOnlyList<ReferenceImageName> referenceImages) => (referenceImages ?? Array.Empty<ReferenceImageName>()).Where(image => !string.IsNullOrWhiteSpace(image.FileName));
}
