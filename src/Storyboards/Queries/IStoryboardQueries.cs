using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Queries;

/// <summary>The host's storyboard store, read side.</summary>
public interface IStoryboardQueries
{
    Task<Storyboard?> ByID(Guid id, CancellationToken token = default);
}
