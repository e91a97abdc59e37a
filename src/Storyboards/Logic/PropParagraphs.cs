using System.Text.RegularExpressions;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// Turns the props a shot points out into the paragraphs the shot's keyframe prompt
/// carries: each prop's size, in the units of a prop the card prop picker draws, its
/// look and the one step it points out, and what it must never be.
///
/// A prop is the referenced row itself, its current words — a visible change to a
/// prop or its step moves what the card describes.
/// </summary>
public static partial class PropParagraphs
{
	/// <summary>
	/// The paragraphs a shot's prop references turn into, one each, in the order the
	/// shot points them out. A prop whose row is gone contributes nothing.
	/// </summary>
	public static IReadOnlyList<string> Of(Storyboard storyboard, Keyframe keyframe) =>
		keyframe.Props.Select(link => Paragraph(storyboard, link))
			.Where(paragraph => paragraph.Length > 0).ToList();

	/// <summary>
	/// What a shot's reference to a prop says it is, or nothing when the prop row is
	/// gone (the link carries the name, but the row is the writer's description of
	/// the thing — without it there is nothing to say).
	/// </summary>
	public static string Paragraph(Storyboard storyboard, KeyframeProp link)
	{
		// A link to a deleted prop gives an empty paragraph, which Of filters out.
		var prop = storyboard.Props.FirstOrDefault(candidate => candidate._id == link.PropID);
		if (prop is null)
			return "";

		// With no state ID, or one that matches no state, the step sentence is dropped and the
		// rest is kept.
		var state = link.PropStateID is { } stateID
			? prop.States.FirstOrDefault(candidate => candidate._id == stateID)
			: null;
		var lines = new List<string>
		{
			string.Join(" ", new[] { Head(prop), prop.Size, PropColours.Sentence(prop), state?.Prompt ?? "" }
				.Select(Sentence)
				.Where(sentence => sentence.Length > 0)),
		};
		var never = Sentence(prop.Never);
		if (never.Length > 0)
			lines.Add("Never: " + never);
		// The first line is empty when every part was blank. Dropping it means a prop with only a
		// Never gives just the "Never:" line, and a prop with nothing at all gives "".
		return string.Join("\n", lines.Where(line => line.Length > 0));
	}

	/// <summary>
	/// A prop's appearance — what it is and its size, in whole words with no step
	/// pointed out.
	/// </summary>
	public static string Appearance(Prop prop) =>
		string.Join(" ", new[] { Head(prop), prop.Size }
			.Select(Sentence).Where(sentence => sentence.Length > 0));

	private static string Head(Prop prop)
	{
		var name = prop.Name.Trim();
		var appearance = prop.Look.Trim();
		// If either the name or the look is blank, the other stands alone without a colon. If both
		// are blank, the head is empty.
		return name.Length > 0 && appearance.Length > 0 ? name + ": " + appearance : name + appearance;
	}

	/// <summary>
	/// Whatever is typed trimmed to words a prompt paragraph is, the whitespace kept
	/// inside them and avoidable space squashed, every word given its reading: a run
	/// of spaces puts empty tokens the server never sees, and a word with no ending
	/// reads as part of the words on the same line.
	/// </summary>
	internal static string Sentence(string value)
	{
		// Any run of whitespace, newlines included, becomes one space. For example, " two
		// words\n" gives "two words."
		var trimmed = Whitespace().Replace(value, " ").Trim();
		// A text ending in ., ! or ? is kept as it is, and anything else gets a full stop. Empty
		// stays empty, so callers can filter it out.
		return trimmed.Length == 0 || trimmed.EndsWith('.') || trimmed.EndsWith('!') || trimmed.EndsWith('?')
			? trimmed
			: trimmed + ".";
	}

	[GeneratedRegex(@"\s+")]
	private static partial Regex Whitespace();
}
