using TELTATRO.FilesContext.Core.Stores;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Queries;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Commands;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Queries;

namespace TELTATRO.VideoProducerContext.Core.Tests;

/// <summary>The host's stores, kept in memory for the tests: storyboards, media rows and files.</summary>
internal sealed class InMemoryStore : IStoryboardQueries, IStoryboardCommands, IMediaItemQueries, IFileCommands
{
    public readonly Dictionary<Guid, Storyboard> Storyboards = [];
    public readonly Dictionary<Guid, MediaItem> Media = [];
    public readonly List<string> DeletedFiles = [];
    /// <summary>
    /// Counts storyboard lookups, so a test can check how often the store was read.
    /// </summary>
    public int Reads;

    public Task<Storyboard?> ByID(Guid id, CancellationToken token = default)
    {
        Reads++;
        return Task.FromResult(Storyboards.GetValueOrDefault(id));
    }

    /// <summary>
    /// Explicit because both query interfaces declare ByID with the same parameters. Media lookups
    /// reach this method only through IMediaItemQueries, give null for an unknown ID, and leave
    /// Reads unchanged.
    /// </summary>
    Task<MediaItem?> IMediaItemQueries.ByID(Guid id, CancellationToken token) => Task.FromResult(Media.GetValueOrDefault(id));

    /// <summary>
    /// The assignment yields the stored storyboard, and a second save with the same _id replaces
    /// the first.
    /// </summary>
    public Task<Storyboard> Save(Storyboard storyboard, CancellationToken token = default) =>
        Task.FromResult(Storyboards[storyboard._id] = storyboard);

    public Task<Keyframe> SaveKeyframe(Keyframe keyframe, CancellationToken token = default)
    {
        var cards = Storyboards[keyframe.StoryboardID].Keyframes;
        // Replaces the card in place by _id. Both its storyboard and the card must already be
        // stored: an unknown storyboard fails at the dictionary, and an unknown card gives index
        // -1, which the list indexer rejects.
        cards[cards.FindIndex(card => card._id == keyframe._id)] = keyframe;
        return Task.FromResult(keyframe);
    }

    /// <summary>
    /// Leaves the card order unchanged.
    /// </summary>
    public Task MoveKeyframe(Guid keyframeID, int newIndex, CancellationToken token = default) => Task.CompletedTask;

    public Task Delete(Guid id, CancellationToken token = default) => Task.FromResult(Storyboards.Remove(id));

    Task IFileCommands.Delete(string relativePath, CancellationToken token)
    {
        // Records the path instead of touching any file, so a test can assert which files were
        // deleted.
        DeletedFiles.Add(relativePath);
        return Task.CompletedTask;
    }
}
