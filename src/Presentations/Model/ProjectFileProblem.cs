namespace TELTATRO.VideoProducerContext.Core.Domain.Presentations.Model;

/// <summary>
/// Only Detail is optional; it defaults to null when not given.
/// </summary>
public sealed record ProjectFileProblem(
    string File,
    ProjectFileProblemKind Kind,
    Guid? RecordID,
    string Message,
    IReadOnlyList<ProjectFileRepair> Repairs,
    string? Detail = null)
{
    // The file in Windows form, for display only.
    public string FileForPeople => File.Replace('/', '\\');
}

public enum ProjectFileProblemKind
{
    Unreadable, MergeConflict, ValueIgnored, UnknownKey, FileNameMismatch, NotARecordFile, DuplicateID, MissingID, DeadLink,
}

/// <summary>A repair offered for a plan-file problem; the host fills it.</summary>
public sealed record ProjectFileRepair;
