namespace TELTATRO.VideoProducerContext.Core.Domain.Presentations.Logic;

/// <summary>
/// One heading of the planner worksheet and the fields a writer fills in
/// under it.
/// </summary>
/// <param name="Heading">The heading as the page writes it.</param>
/// <param name="Into">Where the heading's sentences are written down.</param>
/// <param name="MatchedBy">What a block under the heading is matched by.</param>
/// <param name="Fields">The fields the heading holds, in the page's order.</param>
public sealed record WorksheetEntry(
    string Heading,
    string Into,
    string MatchedBy,
    IReadOnlyList<WorksheetField> Fields
);
