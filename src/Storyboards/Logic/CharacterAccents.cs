using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// The accent a character was given, and what a picture is told to do with it:
/// either a soft shape of the accent colour behind the character, or one piece
/// of clothing in that colour.
/// </summary>
public static class CharacterAccents
{
	public static string Sentence(CharacterSheet sheet)
	{
		var accent = sheet.Accent;

		// No accent, or a colour ColourHex cannot normalise, gives an empty sentence, which
		// IsUsable reads as unusable.
		if (accent is null || ColourHex.Normalise(accent.Colour) is not { } hex)
		{
			return "";
		}

		var name = sheet.Name.Trim();
		// A blank name falls back to "This character".
		var character = name.Length == 0 ? "This character" : name;

		// Any placement other than Behind needs clothing that is not blank; without it there is no
		// sentence.
		return accent.Placement switch
		{
			AccentPlacement.BehindFigure =>
				$"{character}'s accent: a soft {hex} shape behind them; nothing they wear is that colour.",

			_ when accent.Clothing.Trim() is { Length: > 0 } clothing =>
				$"{character}'s accent: the {clothing} is {hex}; nothing else they wear is that colour.",

			_ => "",
		};
	}

	/// <summary>
	/// True when the accent gives a sentence to send.
	/// </summary>
	public static bool IsUsable(CharacterSheet sheet)
		=> Sentence(sheet).Length > 0;
}
