namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

/// <summary>
/// How far the agents go without the person. Ordered, so a level compares as a number.
/// </summary>
public enum AutomationLevel
{
    /// <summary>The person drives every step.</summary>
    Manual = 0,

    /// <summary>
    /// A draft clip is re-drafted on its own until only minor faults remain, spending
    /// at most the prompt's <see cref="BasePrompt.MaxDrafts"/> on one clip.
    /// </summary>
    Assisted = 1,

    /// <summary>
    /// Implicitly 2, with FilmAutopilot 3. The order matters, because levels are compared as
    /// numbers. Both lie above HighestAvailable.
    /// </summary>
    ShotAutopilot,

    FilmAutopilot
}

public static class AutomationLevels
{
    /// <summary>The highest level this build offers.</summary>
    public const AutomationLevel HighestAvailable = AutomationLevel.Assisted;

    /// <summary>
    /// Relies on the numeric order. Raising HighestAvailable makes every level up to it available.
    /// </summary>
    public static bool IsAvailable(AutomationLevel level) => level <= HighestAvailable;

    /// <summary>
    /// An undefined value falls back to its number as text.
    /// </summary>
    public static string Label(AutomationLevel level) => level switch
    {
        AutomationLevel.Manual        => "Manual",
        AutomationLevel.Assisted      => "Assisted",
        AutomationLevel.ShotAutopilot => "Shot autopilot",
        AutomationLevel.FilmAutopilot => "Film autopilot",
        _                             => level.ToString()
    };
}
