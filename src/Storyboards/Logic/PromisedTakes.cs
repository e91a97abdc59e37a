using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// Remembers the names of takes that have been promised and not yet saved,
/// so two takes of the same target land in different files.
/// Remembering only while generation is running is enough: once a take is saved the
/// existence check sees its file, until the answer comes back and that names is
/// taken off the list rather than remembered for good. A generation that never
/// returns leaves its names where they are, which stops a wait reserving them and
/// trying again — and for any other new generation is what running out of words
/// before running out of versions is there for.
///
/// One list for all of them: these words share the names the take files have taken,
/// so the dialogue takes collide unless the name list sees the generations running now.
/// </summary>
public sealed class PromisedTakes
{
	/// <summary>
	/// Whether some take is already promised this name, to a generation running now
	/// or to a take's own prompt.
	/// </summary>
	public bool Contains(string storePath)
	{
		// Reads take the same lock as Promise and Release, because a HashSet is not safe for
		// concurrent reads and writes.
		lock (_gate)
			return _storePaths.Contains(storePath);
	}

	/// <summary>
	/// Reserves the choice a generation was handed, unless a moment ago a generation
	/// running another time was given the same one. The choice is generated while this
	/// lock is held, so the generation reserving it here is a generation running now
	/// and the name is seen by the chooser.
	/// </summary>
	public T? Promise<T>(Func<Func<string, bool>, T?> choose, Func<T, string> storePathOf) where T : class
	{
		lock (_gate)
		{
			// The chooser checks the promised set while the lock is held, so choosing a name and
			// reserving it happen as one step. Two generations therefore cannot both pick the same
			// free name.
			var send = choose(_storePaths.Contains);
			// A null choice reserves nothing and is returned as it is.
			if (send is not null)
				_storePaths.Add(storePathOf(send));
			return send;
		}
	}

	/// <summary>
	/// Stops promising a name, once the generation promising it has answered
	/// whether or not it saved a take.
	/// </summary>
	public void Release(string storePath)
	{
		lock (_gate)
			_storePaths.Remove(storePath);
	}

	/// <summary>
	/// Releases a batch under one lock. A name that was never promised is ignored, because
	/// HashSet.Remove does nothing for it.
	/// </summary>
	public void Release(IEnumerable<string> storePaths)
	{
		lock (_gate)
			foreach (var storePath in storePaths)
				_storePaths.Remove(storePath);
	}

	/// <summary>
	/// The other versions of a thing whose first one a draft loop checks for: the most
	/// drafts it runs, each taking that many takes. Every generation reserves one version
	/// more than this before waiting, so a running run reserves no name another run is
	/// still looking at — and so a run too short of versions stops reserving names
	/// before it would start taking, and waits instead.
	/// </summary>
	public static int FurtherNamesFor(int maxDrafts, int takesPerDraft) => maxDrafts * takesPerDraft - 1;

	/// <summary>
	/// The take file a send asks to save as, and the ones reserved for further
	/// versions — all of them, because any of them can end up on disk.
	/// </summary>
	public static IReadOnlyList<string> StorePathsOf(string binFolder, ImagePromptSend send)
	{
		var storePaths = new List<string> { TakeFileNames.StorePath(binFolder, send.SaveAs) };
		// A send without further drafts contributes only its SaveAs path.
		storePaths.AddRange(send.FurtherDrafts?.Select(take => TakeFileNames.StorePath(binFolder, take.Name)) ?? []);
		return storePaths;
	}

	private readonly object _gate = new();
	/// <summary>
	/// Names differing only in capitals count as one promise, so "Shot.png" and "shot.png" collide.
	/// </summary>
	private readonly HashSet<string> _storePaths = new(StringComparer.OrdinalIgnoreCase);
}
