using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// The story line a card's image carries, which is the line its scene's record carries
/// unless the card sets its own.
/// </summary>
public static class KeyframeStoryLine
{
    /// <summary>
    /// The card's own story line when it is set; otherwise the line of its scene's record in
    /// the storyboard, or none when the scene has no record or the record sets no line.
    /// </summary>
    public static StoryLine Of(Storyboard storyboard, Keyframe keyframe)
        => keyframe.StoryLine ?? SceneRecords.Find(storyboard, keyframe.SceneNumber)?.StoryLine ?? StoryLine.None;
}
