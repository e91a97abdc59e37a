namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Commands;

/// <summary>Raised when a line filmed for a player - a panel's visual goal, the film's
/// overall direction instruction, or a storyboard's opening prompt - is longer than the
/// storyboard allows.
///
/// An <see cref="ArgumentException"/> because the client sent something invalid, which the
/// studio refuses with an error the player can be shown.</summary>
public sealed class StoryboardTextTooLongException(string message) : ArgumentException(message);
