namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards;

/// <summary>Extra prompt lines for a project's storyboards.</summary>
public interface IStoryboardPromptLinesSource
{
    Task<IReadOnlyList<string>> For(Guid? projectID, CancellationToken cancellationToken = default);
}
