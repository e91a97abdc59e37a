namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// Where a generated image lives and what to change about it.
/// </summary>
/// <remarks>
/// It names the file that holds the record, the lists that lead to the record inside that file, and the
/// field that gets the fresh <see cref="TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model.MediaItem"/>
/// ID. A sheet, prop or location lives in the storyboard file, addressed by the lists that hold it; a card
/// is a whole file of its own, so it needs no lists.
/// </remarks>
public record ImageSlot(string File, IReadOnlyList<string> Lists, string Key)
{
}
