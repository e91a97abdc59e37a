using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// Works out the prompt a character sheet is generated with.
///
/// A main sheet and an outfit sheet are the same prompt at different points:
/// the main sheet has no outfit, an outfit sheet names the outfit and keeps
/// the main sheet's face, hair and build.
/// </summary>
public static partial class CharacterSheetPromptComposer
{
	/// <summary>
	/// The main sheet of a character, from the sheet's own draft.
	/// </summary>
	public static string ComposeMain(
		Storyboard storyboard,
		CharacterSheet sheet,
		IReadOnlyList<ReferenceImageName>? referenceImages = null,
		ReferenceImageName? starterImage = null,
		IReadOnlyList<string>? extraLines = null)
		=> Compose(storyboard, sheet, null, referenceImages, starterImage, extraLines);

	/// <summary>
	/// The replacement sheet of an outfit, in the attached main sheet's style
	/// and face, drawn as the same three panels.
	/// </summary>
	public static string ComposeOutfit(
		Storyboard storyboard,
		CharacterSheet sheet,
		CharacterVariant variant,
		IReadOnlyList<ReferenceImageName>? referenceImages = null,
		IReadOnlyList<string>? extraLines = null)
		=> Compose(storyboard, sheet, variant, referenceImages, null, extraLines);

	private static string Compose(
		Storyboard storyboard,
		CharacterSheet sheet,
		CharacterVariant? variant,
		IReadOnlyList<ReferenceImageName>? referenceImages,
		ReferenceImageName? starterImage,
		IReadOnlyList<string>? extraLines)
	{
		var styled = IsStyled(storyboard.BasePrompt);
		// A starter image counts only when ReferenceImageLine.HasAny accepts it, not just when it
		// is non-null.
		var starterAttached = starterImage is { } && ReferenceImageLine.HasAny([starterImage]);

		var name = sheet.Name.Trim();

		// A sheet with no look and no starter image gets the description
		// lines to fill in, with the outfit as its clothes where there is one.
		var look = sheet.Look.Trim();
		// A main sheet has no variant, so its outfit is empty.
		var outfit = variant?.Outfit.Trim() ?? "";
		// A starter image stands in for the look, so the fill-in lines are used only when there is
		// neither.
		var placeholder = look.Length == 0 && ! starterAttached;

		// Entries may be empty. They are dropped at the end, so this list's order is the prompt's
		// order.
		var paragraphs = new List<string>
		{
			(name.Length == 0 ? "Character sheet." : "Character sheet for " + name + ".")
				+ " Three panels side by side, the same character in each, on a plain gray background.",
			starterAttached ? "Draw the character shown in the attached starter image." : "",
			PromptLines.Extra(extraLines),
			StyleParagraph(storyboard.BasePrompt, styled, variant is { }, ReferenceImageLine.HasAny(referenceImages)),
			placeholder
				? string.Join("\n", CharacterSheetPrompt.FillInLines(outfit.Length > 0 ? outfit : "[clothes]"))
				: look.Length == 0 ? "" : name.Length == 0 ? look : name + ": " + look,
			// The character's accent, followed by the storyboard's colour rules.
			string.Join("\n", new[]
				{
					CharacterAccents.Sentence(sheet),
					ColourRules.LineFor(storyboard),
				}
				.Where(line => line.Length > 0)),
			string.Join("\n", CharacterSheetPrompt.Panels),
			"The character is identical in all three panels. Only panel 3 shows the face.",
		};

		if (variant is { })
		{
			// With fill-in lines, the outfit is already the Clothes line, so the Outfit line is
			// left out so it is not said twice.
			paragraphs.Add(OutfitParagraph(outfit, ! placeholder));
		}

		PromptLines.Add(paragraphs, "Negative", storyboard.BasePrompt.Negative);
		// The starter image goes first among the attachments. Without one, the references pass
		// through as given, and may be null.
		var all = starterAttached
			? [.. new[] { starterImage }, .. referenceImages ?? []]
			: referenceImages;
		paragraphs.Add(ReferenceImageLine.Of(all));

		// Blank paragraphs are dropped and the rest trimmed, so empty entries above leave no extra
		// blank lines.
		return string.Join("\n\n", paragraphs
			.Where(paragraph => ! string.IsNullOrWhiteSpace(paragraph))
			.Select(paragraph => paragraph.Trim()));
	}

	/// <summary>
	/// Whether the storyboard has a style: written, or a style reference image picked.
	/// </summary>
	public static bool IsStyled(BasePrompt basePrompt)
		=> ! string.IsNullOrWhiteSpace(basePrompt.Style) || basePrompt.StyleReferenceMediaItemID is not null;

	/// <summary>
	/// The style, and that the attached image is the style to match.
	/// </summary>
	private static string StyleParagraph(BasePrompt basePrompt, bool styled, bool isOutfit, bool hasAttachment)
	{
		// An unstyled storyboard gets no style paragraph, even when an image is attached.
		if (! styled)
		{
			return "";
		}

		var lines = new List<string>();
		PromptLines.Add(lines, "Style", basePrompt.Style);

		if (hasAttachment)
		{
			// For an outfit, the attachment is the main sheet, not a style reference.
			lines.Add(isOutfit
				? "Match the drawing style of the attached main sheet."
				: "Match the drawing style of the attached style reference image.");
		}

		return string.Join("\n", lines);
	}

	/// <summary>
	/// The replacement sheet of an outfit: the face and the build are the main
	/// sheet's, and the outfit is what has to be swapped in.
	/// </summary>
	private static string OutfitParagraph(string outfit, bool includeOutfit)
	{
		var lines = new List<string>();

		if (includeOutfit)
		{
			PromptLines.Add(lines, "Outfit", outfit);
		}

		lines.Add("Same face, hair and build as the main sheet.");
		return string.Join("\n", lines);
	}
}
