namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// The fixed prompts the studio offers for one tab, so each sentence is defined once here.
/// </summary>
public static class StoryboardQuickPrompts
{
    /// <summary>
    /// For and All both refer to these constants. A new constant is offered nowhere until it is
    /// added to a case in For and to All by hand.
    /// </summary>
    public const string WriteKeyframePrompts = "Write keyframe prompts from the storyboard";
    public const string WriteCharacterLook = "Write the look for this character: colour, build and distinguishing marks";
    public const string TightenBasePrompt = "Tighten the base prompt; keep every section";
    /// <summary>
    /// Offered on both the Characters and the Locations tab, but listed once in All.
    /// </summary>
    public const string WriteReferenceImagePrompts = "Write reference-image prompts for every character and location";
    public const string WriteShotFields = "Write motion, camera movement and transition for every card";
    /// <summary>
    /// The five names in the text follow StoryLines.InOrder and StoryLineNames; renaming a line
    /// means changing this sentence too.
    /// </summary>
    public const string WriteStoryLines = "Write the five story lines (Setup, Desire, Conflict, Change, Result) from the brief";
    public const string PictureEachLine = "Picture each line: one visual moment with its people, place and gesture";

    // Script tab: what is too long for its seconds, and tightening exactly those.
    public const string FindOverLongNarration = "Which shots have more words than their seconds allow at a normal reading pace?";
    /// <summary>
    /// Offered after FindOverLongNarration on the Script tab, so it acts on the shots that question
    /// turns up.
    /// </summary>
    public const string TightenOverLongNarration = "Tighten each over-long narration to fit its seconds without losing the cue words";

    // Props tab: prompts for the props, then a reference image for each.
    public const string WritePropPrompts = "Write the prop prompts";
    /// <summary>
    /// Listed after WritePropPrompts, in the order the Props tab offers them.
    /// </summary>
    public const string DrawPropReferenceImages = "Draw each prop's reference image";

    /// <summary>The one-button prompts offered on <paramref name="tab"/>, in their order.</summary>
    public static IReadOnlyList<string> For(StoryboardWorkTab tab) => tab switch
    {
        StoryboardWorkTab.Storyboard => [WriteKeyframePrompts, WriteShotFields],
        StoryboardWorkTab.Story => [WriteStoryLines, PictureEachLine],
        StoryboardWorkTab.Script => [FindOverLongNarration, TightenOverLongNarration],
        StoryboardWorkTab.Characters => [WriteCharacterLook, WriteReferenceImagePrompts],
        StoryboardWorkTab.Props => [WritePropPrompts, DrawPropReferenceImages],
        StoryboardWorkTab.Locations => [WriteReferenceImagePrompts],
        StoryboardWorkTab.BasePrompt => [TightenBasePrompt],
        _ => throw new ArgumentOutOfRangeException(nameof(tab), tab, "No quick prompts are defined for this tab."),
    };

    /// <summary>Every fixed prompt, on whichever tab offers it.</summary>
    public static IReadOnlyList<string> All { get; } =
    [
        WriteKeyframePrompts,
        WriteShotFields,
        WriteStoryLines,
        PictureEachLine,
        FindOverLongNarration,
        TightenOverLongNarration,
        WriteCharacterLook,
        WriteReferenceImagePrompts,
        WritePropPrompts,
        DrawPropReferenceImages,
        TightenBasePrompt,
    ];
}
