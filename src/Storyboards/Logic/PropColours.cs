using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// A prop whose author opted it out of the colour rule: the one sentence each keyframe's
/// prompt opens with, from the choice of two, in the words the rule's same choice is put in.
/// </summary>
public static class PropColours
{
	public static string Sentence(Prop prop)
	{
		// A blank name reads as "the prop", so the sentence never opens "Draw  in".
		var name = prop.Name.Trim().Length == 0 ? "the prop" : prop.Name.Trim();
		// Any other rule gives an empty string, which PropParagraphs drops when it joins
		// sentences.
		return prop.ColourRule switch
		{
			PropColourRule.BlackAndWhite =>
				$"Draw {name} in black, white and gray only, even where the rest of the picture is in colour.",
			PropColourRule.AlwaysColour =>
				$"Draw {name} in full colour, even where the rest of the picture follows the storyboard's colour rule.",
			_ => "",
		};
	}
}
