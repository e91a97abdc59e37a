namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// How long after a draft is made the tool still lets its model be swapped.
/// </summary>
public static class DraftUpgradeWindow
{
    public static readonly TimeSpan Span = TimeSpan.FromDays(7);

    /// <summary>
    /// A missing creation time counts as past; exactly seven days is still inside.
    /// </summary>
    public static bool IsPast(DateTimeOffset? madeAt, DateTimeOffset now) =>
        madeAt is not DateTimeOffset made || now - made > Span;
}
