namespace TELTATRO.VideoProducerContext.Core.Domain.Presentations.Model;

public sealed record ProjectFolderState(
    string Path,
    ProjectFolderStatus Status,
    string? Reason,
    Guid? PresentationID,
    string? FolderName,
    IReadOnlyList<ProjectFileProblem> Problems)
{
    /// <summary>
    /// Outside the constructor, so it stays false unless set in an initializer.
    /// </summary>
    public bool HasMergeConflict { get; init; }
}

/// <summary>How a project folder stood when read; the host sets it.</summary>
public enum ProjectFolderStatus { }
