namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>A prompt the camera should get, with the words
/// that would have made the camera refuse it changed or
/// taken out. Pure; nothing here reads the database.</summary>
/// <param name="Text">The prompt to send, safe to read.</param>
/// <param name="Removed">The words taken out, whole.</param>
/// <param name="Flagged">The words changed rather than
/// removed. Still in Text, still in the story.</param>
public record SoundSafePrompt(
    string Text,
    IReadOnlyList<string> Removed,
    IReadOnlyList<string> Flagged);
