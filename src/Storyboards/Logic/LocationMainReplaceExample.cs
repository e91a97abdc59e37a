namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// A worked example that shows how Replace main updates the selected location and only existing related items.
/// </summary>
public static class LocationMainReplaceExample
{
    // Every lighting or mood named in the description is inside backticks.
    public const string BaseLighting = "Daylight";
    /// <summary>
    /// Text builds its sentence from these values, so changing a constant changes the example it
    /// reads.
    /// </summary>
    public const string BaseMood = "Calm";
    public const string MainLighting = "Dusk";
    /// <summary>
    /// The location's mood is blank. This is why the blank other view ends with the base mood
    /// "Calm" while taking the location's old lighting "Dusk".
    /// </summary>
    public const string MainMood = "";
    public const string ReplacementLighting = "Neon";
    public const string ReplacementMood = "Tense";
    public const string OtherViewLighting = "";
    public const string OtherViewMood = "";

    /// <summary>
    /// After replacing, the location holds view V's own values, "Neon" and "Tense".
    /// </summary>
    public const string MainLightingAfter = "Neon";
    public const string MainMoodAfter = "Tense";
    public const string OtherViewLightingAfter = "Dusk";
    public const string OtherViewMoodAfter = "Calm";

    public const string BackdropEnding = "Lit as: Dusk. Match the mood of the base prompt.";
    /// <summary>
    /// The new ending names the replacement lighting and mood in place of deferring to the base
    /// prompt's mood.
    /// </summary>
    public const string BackdropEndingAfter = "Lit as: Neon. Mood: Tense.";

    /// <summary>
    /// The plain-text version of the example, kept adjacent to the constants above.
    /// </summary>
    public static string Text =>
        "Example: the base prompt has lighting `" + BaseLighting + "` and mood `" + BaseMood + "`; " +
        "the location has lighting `" + MainLighting + "`, a blank mood and a `backdropPrompt` ending " +
        "`" + BackdropEnding + "`; view V has lighting `" + ReplacementLighting + "` and mood `" + ReplacementMood + "`; " +
        "another view has both blank. After: the location has lighting `" + ReplacementLighting + "` and mood " +
        "`" + ReplacementMood + "`, and its `backdropPrompt` ends `" + BackdropEndingAfter + "`; the other view has " +
        "lighting `" + MainLighting + "` and mood `" + BaseMood + "`.";
}
