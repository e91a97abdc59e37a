using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Presentations.Model;

public sealed record ProjectFilesContext(
    string Folder,
    IReadOnlyList<ProjectFileProblem> Problems,
    IReadOnlyList<MediaItem> Media,
    string MediaFolder)
{
    /// <summary>
    /// Defaults to empty, so callers that omit RecordKeys still get a list.
    /// </summary>
    public IReadOnlyList<PlanFileRecordKeys> RecordKeys { get; init; } = [];
}

/// <summary>One plan file's keys as the app writes them; Example is "" or ends in "\n".</summary>
public sealed record PlanFileRecordKeys(string Heading, IReadOnlyList<PlanFileKey> Keys, string Example);

public sealed record PlanFileKey(string Name, string Type, string Meaning, bool SetByApp);
