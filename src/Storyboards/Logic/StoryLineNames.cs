using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// A story line's short name in sentences to the model. ("No line" for the option that names
/// none, so the sentence can always name something.)
/// </summary>
public static class StoryLineNames
{
    /// <summary>
    /// Any value outside these cases, such as an integer cast to StoryLine, throws. None has a name
    /// even though StoryLines.InOrder leaves it out, so a scene with no line can still be named.
    /// </summary>
    public static string For(StoryLine line) => line switch
    {
        StoryLine.None => "No line",
        StoryLine.Setup => "Setup",
        StoryLine.Desire => "Desire",
        StoryLine.Conflict => "Conflict",
        StoryLine.Change => "Change",
        StoryLine.Result => "Result",
        _ => throw new ArgumentOutOfRangeException(nameof(line), line, "No name is defined for this story line."),
    };
}
