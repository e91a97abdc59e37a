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
