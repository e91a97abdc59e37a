/*
 * Carries the composed prompt text with its attachments, and one candidate source image with its
 * owning sheet and kind.
 */
namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

public record StarterFromImagePrompt(string Text, IReadOnlyList<PromptAttachment> Attachments);

public record StarterSourceCandidate(Guid CharacterSheetID, StarterSourceKind Kind, Guid MediaItemID, string FileName);

public enum StarterSourceKind
{
    Sheet,
    Starter,
}
