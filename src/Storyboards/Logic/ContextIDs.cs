namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// Format D writes hyphenated digits without braces; the leading space separates the tag from the
/// line.
/// </summary>
internal static class ContextIDs
{
    /// <summary>
    /// The identity a message carries, appended to the line that spoke with it (on its
    /// own, when there is no line for it to join) - empty for a record without one, so
    /// an old message still reads exactly as it used to.
    /// </summary>
    public static string Tag(Guid id) => id == Guid.Empty ? "" : $" (id {id:D})";
}
