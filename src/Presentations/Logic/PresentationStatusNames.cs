/*
 * Turns each presentation status into the words that PresentationContextText puts on its Status
 * line; for example, InProgress becomes "In progress".
 */
using System;
using TELTATRO.VideoProducerContext.Core.Domain.Presentations.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

namespace TELTATRO.VideoProducerContext.Core.Domain.Presentations.Logic;

/// <summary>The presentation statuses written out, for the context text.</summary>
public static class PresentationStatusNames
{
    /// <summary>
    /// Any value outside the five named statuses throws, so Compose fails rather than printing an
    /// empty status.
    /// </summary>
    public static string For(PresentationStatus status) => status switch
    {
        PresentationStatus.Draft => "Draft",
        PresentationStatus.InProgress => "In progress",
        PresentationStatus.Ready => "Ready",
        PresentationStatus.Presented => "Presented",
        PresentationStatus.Archived => "Archived",
        _ => throw new ArgumentOutOfRangeException(nameof(status), status, "No name is defined for this presentation status.")
    };
}
