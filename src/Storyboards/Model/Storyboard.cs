using TELTATRO.Data.Core;
using TELTATRO.VideoProducerContext.Core.Domain.Shared.Model;
using System.Text.Json.Serialization;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

/// A two-column storyboard: scenes (labels) and cards (keyframe descriptions).
public class Storyboard : AuditedEntity
{
    /// The folder the app writes this storyboard's files into. Set by the app.
    [SetByApp]
    public string BinFolder { get; set; } = "";

    /// The storyboard's title.
    [PlanFileMeaning("the storyboard's title")]
    public string Title { get; set; } = "";

    /// The style and rules every image prompt starts from.
    [PlanFileMeaning("the style and rules every image prompt starts from")]
    public BasePrompt BasePrompt { get; set; } = new ();

    /// The characters.
    [PlanFileMeaning("the characters")]
    public List<CharacterSheet> CharacterSheets { get; set; } = new ();

    /// The props: recurring objects, each with its look, states and reference image.
    [PlanFileMeaning("the props: recurring objects, each with its look, states and reference image")]
    public List<Prop> Props { get; set; } = new ();

    /// The places.
    [PlanFileMeaning("the places")]
    public List<Location> Locations { get; set; } = new ();

    /// The story labels over groups of cards.
    [PlanFileMeaning("the story labels over groups of cards")]
    public List<Scene> Scenes { get; set; } = new ();

    /// The prompt and production notes for each scene's clip.
    [PlanFileMeaning("the prompt and production notes for each scene's clip")]
    public List<ClipPrompt> ClipPrompts { get; set; } = new ();

    /// <summary>
    /// The cards. AnimaticState orders them by Sequence and matches them by _id against the shots
    /// saved at approval.
    /// </summary>
    public List<Keyframe> Keyframes { get; set; } = new ();

    /// The storyboard's version. Set by the app.
    [SetByApp]
    public int Version { get; set; }

    /// The animatic version the human approved, with the shots as they stood at
    /// approval; null when nothing is approved.
    [SetByApp]
    public AnimaticApproval? AnimaticApproval { get; set; }

    /// The version the animatic was last recorded as built at; null until one
    /// build has been recorded.
    [SetByApp]
    public int? AnimaticBuiltVersion { get; set; }

    /// What has been spent on this storyboard. Never null.
    [SetByApp]
    public CreditLedger CreditLedger
    {
        get => _creditLedger;
        // A null ledger, such as one read from JSON, becomes a fresh empty one, which is what
        // keeps the property never null.
        set => _creditLedger = value ?? new ();
    }
    private CreditLedger _creditLedger = new ();

    [PlanFileMeaning("what the Next step tab remembers about a sheet, outfit, location, view or card")]
    public List<NextStepMark> NextStepMarks { get; set; } = new ();

    /// <summary>
    /// Number comes from the base entity and pads to four digits: 42 reads SB-0042, 12345 reads
    /// SB-12345.
    /// </summary>
    protected override Func<string> FriendlyIDFunc =>
        () => $"SB-{Number:D4}";
}
