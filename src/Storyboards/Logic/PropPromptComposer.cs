using System.Collections.Generic;
using System.Linq;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>Composes a prop image prompt, which is framed as an objects-only illustration: the prop is drawn alone on a plain background, twice side by side, three-quarter and straight on. The base prompt supplies only the look.</summary>
public static class PropPromptComposer
{
	/// <summary>Stands in for the change when a state has no prompt of its own.</summary>
	public const string ChangeOnlyPlaceholder = "[What changes from the main image.]";

	/* The composed image is the prop alone, drawn twice: a three-quarter view and a straight view. The main image prompt and every state prompt share this wording so the pair always matches. */
	private const string ObjectAloneParagraph = "The object alone on a plain light gray background, drawn twice side by side: a three-quarter view and a straight view. No text, labels, logos, people or hands.";

	/// <summary>The main prop image: the base prompt's style, then either the prop's appearance, its colours and the object-alone framing, or the prop's own prompt and its colours.</summary>
	public static string ComposeMain(
		Storyboard storyboard,
		Prop prop,
		ReferenceImageName? styleReference = null,
		IReadOnlyList<string>? extraLines = null)
	{
		// OfType drops a null style reference, so only images actually given are listed and named.
		var referenceImages = new[] { styleReference }.OfType<ReferenceImageName>().ToList();

		// Extra lines go first, then the base style. Null or blank entries are dropped in Finish,
		// so absent ones leave no empty paragraph.
		var paragraphs = new List<string>
		{
			PromptLines.Extra(extraLines),

			BasePromptStyle.Paragraph(storyboard.BasePrompt, ReferenceImageLine.HasStyleReference(referenceImages))
		};

		// A prop prompt of only whitespace counts as none and falls back to the appearance and
		// framing.
		if (string.IsNullOrWhiteSpace(prop.PropPrompt))
		{
			paragraphs.Add(PropParagraphs.Appearance(prop));

			paragraphs.Add(PropColours.Sentence(prop));

			paragraphs.Add(ObjectAloneParagraph);
		}
		else
		{
			/* The prop's own prompt takes the place of the appearance and the framing. */
			paragraphs.Add(prop.PropPrompt);

			paragraphs.Add(PropColours.Sentence(prop));
		}

		return Finish(paragraphs, storyboard, referenceImages);
	}

	/// <summary>A state prompt: the same base prompt, the same object described the same way, then what changes from the main image, the colours, and the object-alone framing.</summary>
	public static string ComposeState(
		Storyboard storyboard,
		Prop prop,
		PropState state,
		ReferenceImageName? mainImage = null,
		ReferenceImageName? styleReference = null,
		IReadOnlyList<string>? extraLines = null)
	{
		// The main image is listed before the style reference, so the reference line names it
		// first. Null entries are dropped.
		var referenceImages = new[] { mainImage, styleReference }.OfType<ReferenceImageName>().ToList();

		// A state prompt that trims to nothing gets the placeholder instead.
		var change = state.Prompt.Trim();

		return Finish(new List<string>
		{
			PromptLines.Extra(extraLines),

			BasePromptStyle.Paragraph(storyboard.BasePrompt, ReferenceImageLine.HasStyleReference(referenceImages)),

			PropParagraphs.Appearance(prop),

			"Same object as the attached main image, change only: " + (change.Length == 0 ? ChangeOnlyPlaceholder : change),

			PropColours.Sentence(prop),

			ObjectAloneParagraph
		}, storyboard, referenceImages);
	}

	/// <summary>Adds the negative and the reference image line, then joins the non-empty paragraphs.</summary>
	private static string Finish(List<string> paragraphs, Storyboard storyboard, List<ReferenceImageName> attached)
	{
		// The negative follows every content paragraph and precedes the reference line.
		PromptLines.Add(paragraphs, "Negative", storyboard.BasePrompt.Negative);

		/* The reference image line goes at the very end. */
		paragraphs.Add(ReferenceImageLine.Of(attached));

		// Blank paragraphs are dropped and the rest trimmed, so three non-empty paragraphs join
		// with exactly two blank-line gaps.
		return string.Join("\n\n", paragraphs.Where(paragraph => !string.IsNullOrWhiteSpace(paragraph)).Select(paragraph => paragraph.Trim()));
	}
}
