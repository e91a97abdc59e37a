using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// One group from <see cref="StoryLines.Of"/>: the story line and its scenes, in scene order, so a
/// line can be presented together.
/// </summary>
public sealed record StoryLineGroup(StoryLine Line, IReadOnlyList<Scene> Scenes)
{
    /// <summary>The scenes' spoken text, the ones written; what a line has said so far.</summary>
    public IReadOnlyList<string> LineTexts =>
        Scenes.Where(scene => !string.IsNullOrWhiteSpace(scene.LineText)).Select(scene => scene.LineText.Trim()).ToList();
}

/// <summary>
/// The order of the five story lines and the storyboard's scenes grouped by them.
/// </summary>
public static class StoryLines
{
    /// <summary>
    /// The five lines in the order the story runs, without the open "no line" choice.
    /// </summary>
    public static readonly IReadOnlyList<StoryLine> InOrder =
    [
        StoryLine.Setup,
        StoryLine.Desire,
        StoryLine.Conflict,
        StoryLine.Change,
        StoryLine.Result,
    ];

    /// <summary>
    /// The scenes grouped by line: the five lines in their order, each group's scenes in
    /// <see cref="Scene.Number"/> order, with a line that has no scene in it kept as an empty group.
    /// </summary>
    public static IReadOnlyList<StoryLineGroup> Of(Storyboard storyboard)
    {
        // Always five groups, even with no scenes. A scene on StoryLine.None matches no line here
        // and appears in no group.
        return InOrder
            .Select(line => new StoryLineGroup(
                line,
                storyboard.Scenes.Where(scene => scene.StoryLine == line).OrderBy(scene => scene.Number).ToList()))
            .ToList();
    }
}
