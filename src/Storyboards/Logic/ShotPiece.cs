using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>One cut piece of a cast-list separate prompt:
/// the prompt and the shot it is for. Its own type instead
/// of a pair.</summary>
public record ShotPiece(
    Keyframe Shot,
    SeparatePrompt Piece);
