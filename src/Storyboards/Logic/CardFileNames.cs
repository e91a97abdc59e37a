namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// Where a card's file lives. The file is keyed by the card, not the
/// storyboard.
/// </summary>
public static class CardFileNames
{
	/// <summary>
	/// Format "D" gives the hyphenated 36-character form of the ID.
	/// </summary>
	public static string For(Guid cardID)
		=> $"cards\\{cardID:D}.json";
}
