namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Commands;

/// <summary>Raised when two players saved the same storyboard at once, so the revision each
/// had read was no longer found and the later write was refused rather than overwriting the
/// panels the first one changed. This is an expected outcome of concurrent editing -
/// distinct from a storage failure, which stays the generic <see cref="InvalidOperationException"/> -
/// so the client can tell "the story changed, read it again and redo your change" apart
/// from "the service is down, try again later".</summary>
public sealed class StoryboardChangedException : Exception
{
    /// <summary>
    /// Also the default message, so the parameterless constructor and callers show players the same
    /// text.
    /// </summary>
    public const string Refusal = "The storyboard changed since it was read, so nothing was saved. Read the storyboard again and redo the change.";

    public StoryboardChangedException() : base(Refusal) { }
    /// <summary>
    /// Replaces the refusal text entirely.
    /// </summary>
    public StoryboardChangedException(string message) : base(message) { }
}
