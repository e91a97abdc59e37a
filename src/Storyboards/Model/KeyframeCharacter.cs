/*
 * A shot's cast entry: sheet id plus optional variant id, compared by value.
 */
namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

public record KeyframeCharacter(Guid CharacterSheetID, Guid? CharacterVariantID);
