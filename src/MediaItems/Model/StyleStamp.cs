// The style a reference image was rendered under.

namespace TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;

/// <summary>
/// The style a reference image was rendered under: the composed payload's
/// hash, the media item used as the style reference, and the renderer that
/// made the image.
/// </summary>
/// <param name="MadeWith">
/// Which renderer produced the image, when it is not ComfyUI; an absent value
/// is stored as empty and means ComfyUI. "automatic1111", "openai".
/// </param>
public record StyleStamp(string StyleHash,
                         Guid? StyleReferenceMediaItemID,
                         string MadeWith = "")
{
  /// <summary>
  /// The positional default applies only when the argument is omitted; an explicit null is also
  /// folded to empty here, so both mean ComfyUI.
  /// </summary>
  public string MadeWith { get; init; } = MadeWith ?? "";
}
