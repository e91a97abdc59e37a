using TELTATRO.Data.Core;
using TELTATRO.VideoProducerContext.Core.Domain.Shared.Model;
using System;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

/// <summary>
/// The producer's base prompt for a project and its word on how far the automated
/// loops go.
/// </summary>
public class BasePrompt
{
    /// <summary>Extra length asked of each generation, in percent of the shot; 0 turns it off.</summary>
    [PlanFileMeaning("extra length asked of each generation, in percent of the shot; 0 is off")]
    public int HeadroomPercent
    {
        get => _headroomPercent;
        // Negative values become 0, which is off, and there is no upper limit. For example, -5
        // stores 0.
        set => _headroomPercent = Math.Max(0, value);
    }

    [PlanFileMeaning("the visual style")]
    public string Style { get; set; } = "";
    [PlanFileMeaning("the subject")]
    public string Subject { get; set; } = "";
    [PlanFileMeaning("what happens")]
    public string Action { get; set; } = "";
    [PlanFileMeaning("the setting")]
    public string Setting { get; set; } = "";
    [PlanFileMeaning("the lighting")]
    public string Lighting { get; set; } = "";
    [PlanFileMeaning("the mood")]
    public string Mood { get; set; } = "";
    [PlanFileMeaning("the captions' font size")]
    public string CaptionFontSize { get; set; } = "";
    [PlanFileMeaning("the captions' font style")]
    public string CaptionFontStyle { get; set; } = "";
    [PlanFileMeaning("how the captions look")]
    public string CaptionStyle { get; set; } = "";
    [PlanFileMeaning("what every image avoids")]
    public string Negative { get; set; } = "";
    [PlanFileMeaning("the default camera")]
    public CameraControl CameraControl { get; set; } = new();

    /// <summary>The default video generator, as typed; blank lets the agent pick.</summary>
    [PlanFileMeaning("the default video generator, as typed; blank lets the agent pick")]
    public string VideoMadeWith { get; set; } = "";

    /// <summary>How far the agents go without the person: Manual, Assisted, ShotAutopilot or FilmAutopilot; a base prompt without the key reads Assisted when AutomaticMode is true, otherwise Manual</summary>
    [PlanFileMeaning("how far the agents go without the person: Manual, Assisted, ShotAutopilot or FilmAutopilot; a base prompt without the key reads Assisted when AutomaticMode is true, otherwise Manual")]
    public AutomationLevel Level
    {
        get => _level;
        // An undefined value, such as a cast 7, is stored as Manual. ShotAutopilot and
        // FilmAutopilot are defined, so they are kept even though IsAvailable refuses them.
        set => _level = Enum.IsDefined(value) ? value : AutomationLevel.Manual;
    }

    /// <summary>Whether the level is Assisted or higher; true sets Assisted, false sets Manual</summary>
    [PlanFileMeaning("whether the level is Assisted or higher, which lets Agent Weiss re-draft a draft clip on his own until only minor faults remain; true sets Assisted, false sets Manual")]
    public bool AutomaticMode
    {
        // Has no field of its own. ShotAutopilot and FilmAutopilot also read true.
        get => _level >= AutomationLevel.Assisted;
        set
        {
            // False always drops to Manual. True only raises a level below Assisted, so a higher
            // level survives. If both keys are read, the later one wins: Level ShotAutopilot
            // followed by AutomaticMode false ends as Manual.
            if (!value)
                _level = AutomationLevel.Manual;
            else if (_level < AutomationLevel.Assisted)
                _level = AutomationLevel.Assisted;
        }
    }

    /// <summary>The style reference image: a media item's id</summary>
    [PlanFileMeaning("the style reference image: a media item's id")]
    public Guid? StyleReferenceMediaItemID { get; set; }

    /// <summary>The most credits the film may spend, a whole number above 0; blank is no budget, and Shot autopilot and Film autopilot need one</summary>
    [PlanFileMeaning("the most credits the film may spend, a whole number above 0; blank is no budget, and Shot autopilot and Film autopilot need one")]
    public int? CreditBudget
    {
        get => _creditBudget;
        // 0 and negatives clear the budget to null rather than keeping a zero budget. For example,
        // 0 gives no budget, and 5 gives 5.
        set => _creditBudget = value is > 0 ? value : null;
    }

    /// <summary>The most drafts made for one clip on its own, at Assisted or higher, 1 to 10</summary>
    [PlanFileMeaning("the most drafts made for one clip on its own, at Assisted or higher, 1 to 10")]
    public int MaxDrafts
    {
        get => _maxDrafts;
        // Out-of-range values are pulled in rather than refused. For example, 0 gives 1 and 25
        // gives 10.
        set => _maxDrafts = Math.Clamp(value, MinMaxDrafts, MaxMaxDrafts);
    }

    /// <summary>How many takes of the same draft are requested together in one round, at Assisted or higher, 1 to 3</summary>
    [PlanFileMeaning("how many takes of the same draft are requested together in one round, at Assisted or higher, 1 to 3")]
    public int TakesPerDraft
    {
        get => _takesPerDraft;
        // For example, 0 gives 1 and 5 gives 3.
        set => _takesPerDraft = Math.Clamp(value, MinTakesPerDraft, MaxTakesPerDraft);
    }

    /// <summary>Whether the character accent colour rule applies</summary>
    [PlanFileMeaning("whether the character accent colour rule applies")]
    public ColourRuleMode ColourRule { get; set; }
    /// <summary>
    /// These initial values bypass the setters, so each default must already sit inside its range.
    /// </summary>
    private int _headroomPercent = DefaultHeadroomPercent;

    /// <summary>
    /// The zero value is Manual, so a prompt with neither key reads Manual.
    /// </summary>
    private AutomationLevel _level;
    private int? _creditBudget;
    private int _maxDrafts = DefaultMaxDrafts;
    private int _takesPerDraft = DefaultTakesPerDraft;

    public const int DefaultHeadroomPercent = 25;

    public const int DefaultMaxDrafts = 3;
    public const int MinMaxDrafts = 1;

    public const int MaxMaxDrafts = 10;
    public const int DefaultTakesPerDraft = 1;
    public const int MinTakesPerDraft = 1;

    public const int MaxTakesPerDraft = 3;
}
