using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// The display name of each storyboard card status. Words drawn from the card's own fields
/// use these names, not the model's.
/// </summary>
public static class KeyframeStatusNames
{
    /// <summary>
    /// Unset and any unlisted value throw, so callers check for Unset first, as Fields does.
    /// </summary>
    public static string For(KeyframeStatus status) => status switch
    {
        KeyframeStatus.Planned => "Planned",
        KeyframeStatus.AssetReady => "Asset ready",
        KeyframeStatus.Recorded => "Recorded",
        KeyframeStatus.InEdit => "In edit",
        KeyframeStatus.Done => "Done",
        _ => throw new ArgumentOutOfRangeException(nameof(status), status, "No name is defined for this card status."),
    };
}
