// What a fresh media file inherits from the one it replaces.

using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Logic;

/// <summary>
/// What a caller asks to be inherited when a fresh file replaces an existing
/// one - carrying these two values across is what keeps the generation's
/// identity intact.
/// </summary>
/// <param name="CopyCaption">
/// Fill the fresh item's caption from the item being replaced, where the
/// caller supplied none of its own. A caption given alongside the file wins -
/// the caller said so.
/// </param>
/// <param name="MoveTake">
/// Give the replaced item's take to the fresh item.
/// </param>
public record MediaCarryOver(bool CopyCaption, bool MoveTake)
{
  /// <summary>
  /// Both flags false means the replacement keeps its own caption and take. A whitespace-only
  /// caption counts as none: replacement "  " over old "Dusk" copies "Dusk". A blank old caption is
  /// never copied, so the replacement keeps its own blank caption.
  /// </summary>
  public bool Any => CopyCaption || MoveTake;

  /// <summary>
  /// The values a store of media items asks for, for a replacement about to
  /// be saved: inherit the old caption when the replacement carries none, and
  /// the old take when it carries none. Naming the "carries none" test per
  /// value — rather than assuming a replacement writes its take — is what
  /// keeps a generation's take with it when the image is redone.
  /// </summary>
  public static MediaCarryOver Of( MediaItem old , MediaItem replacement ) =>
      new( CopyCaption: string.IsNullOrWhiteSpace( replacement.Caption ) && !string.IsNullOrWhiteSpace( old.Caption ) ,
           MoveTake: replacement.Take is null && old.Take is not null );

  /// <summary>The caption the fresh item is stamped with: the old one's when copied.</summary>
  public string? CaptionAfter( MediaItem old , MediaItem replacement ) =>
      CopyCaption ? old.Caption : replacement.Caption;

  /// <summary>The take the fresh item carries: the old one's when moved.</summary>
  public MediaTake? TakeAfter( MediaItem old , MediaItem replacement ) =>
      MoveTake ? old.Take : replacement.Take;
}
