using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Queries;

/// <summary>The host's media store, read side.</summary>
public interface IMediaItemQueries
{
    Task<MediaItem?> ByID(Guid id, CancellationToken token = default);
}
