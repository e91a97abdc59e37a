using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// A card's links that its text alone suggests: the character, and within that the outfit,
/// its text names, and the location it names. Each link stands alone; a null one offers
/// nothing to point at.
/// </summary>
public record LinkGuess(
    Guid? CharacterSheetID,
    Guid? CharacterVariantID,
    Guid? LocationID)
{
    /// <summary>
    /// Whether the text named none of it.
    /// </summary>
    public bool IsEmpty => CharacterSheetID == null && LocationID == null;
}
