using System.Collections.Generic;

using TELTATRO.VideoProducerContext.Core.Domain.Shared.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

namespace TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;

/// <summary>One attempt at a slot: the slot it is for, its number for that slot, what
/// was wrong when a retry was asked for, and the images it was made from.
/// <see cref="Review"/> is set by the app and stays empty until the take has been
/// reviewed.</summary>
/// <param name="Target">The slot this take is for and the id of the record that slot
/// belongs to.</param>
/// <param name="Number">The take's own number for that slot, 1 for the first.</param>
/// <param name="WhatWasWrong">What the person said was wrong with this take when
/// asking to try again; empty on a take never redone.</param>
/// <param name="MadeFrom">The images this take was made from, by record id and media
/// id; empty when none are given.</param>
public record MediaTake(
    [property: PlanFileMeaning("the slot this take is for: its kind and the record's id")] TakeTarget Target,
    [property: PlanFileMeaning("the take's number for that slot, 1 for the first")] int Number,
    [property: PlanFileMeaning("what the person said was wrong with this take when asking to try again")] string WhatWasWrong = "",
    IReadOnlyList<TakeSource>? MadeFrom = null)
{
    /// <summary>
    /// Declaring this property explicitly replaces the one the positional parameter would generate,
    /// so a null passed to the constructor becomes an empty list and readers see no null from
    /// construction. The coalescing runs only then; an init assignment or with-expression sets the
    /// list as given. The attribute sits here rather than on the parameter because the parameter no
    /// longer produces a property of its own.
    /// </summary>
    [PlanFileMeaning("the images this take was made from, by record id and media id")]
    public IReadOnlyList<TakeSource> MadeFrom { get; init; } = MadeFrom ?? [];

    /// <summary>The generation's task id when this take was made by clip generation,
    /// empty otherwise.</summary>
    [PlanFileMeaning("the generation's task id for a clip you made; Make it full on a draft sends it back to you")]
    public string GenerationTaskID { get; init; } = "";

    /// <summary>True for a take made at the quick, low-resolution draft settings rather
    /// than at full settings.</summary>
    [PlanFileMeaning("true marks a draft: a quick, low-resolution clip")]
    public bool IsDraft { get; init; }

    /// <summary>When this take's clip finished, in UTC; empty where that is not
    /// known.</summary>
    [PlanFileMeaning("when you finished the clip, ISO-8601 UTC; without it a draft is rendered again in full rather than upgraded")]
    public DateTimeOffset? MadeAt { get; init; }

    /// <summary>What the review found about this take. Empty when this take has not
    /// been reviewed.</summary>
    [SetByApp]
    public TakeReview? Review { get; init; }

    /// <summary>Your own Right and Wrong lists for this take, as written by the
    /// <strong>set_take_judgement</strong> tool. Empty when you have not judged this
    /// take at all.</summary>
    [PlanFileMeaning("your own Right and Wrong lists for this take, as set_take_judgement writes them; empty when you have not judged it")]
    public string OwnJudgement { get; init; } = "";
}
