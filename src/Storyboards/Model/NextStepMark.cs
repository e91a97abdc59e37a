using TELTATRO.Data.Core;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;
using TELTATRO.VideoProducerContext.Core.Domain.Shared.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

// The person's answer to "what is next", given against a picture's prompt line: the prompt
// has been copied elsewhere, or the target has been set aside.
public class NextStepMark : PersistableEntity
{
    [PlanFileMeaning("what the mark is about: a kind and the id of a sheet, outfit, location, view or card")]
    public TakeTarget Target { get; set; } = new(TakeTargetKind.CharacterSheet, Guid.Empty);

    /// <summary>
    /// Stays null until the prompt is copied. Setting the target aside is kept separately, in
    /// IsSetAside.
    /// </summary>
    [PlanFileMeaning("when its prompt was copied; null if never")]
    public DateTimeOffset? PromptCopiedAt { get; set; }

    [PlanFileMeaning("true when the person set the target aside")]
    public bool IsSetAside { get; set; }

    [PlanFileMeaning("the images the prompt was copied with")]
    public List<TakeSource> CopiedWith { get; set; } = [];

    [PlanFileMeaning("the file name promised for the result")]
    public string ExpectedFileName { get; set; } = "";

    [PlanFileMeaning("the image the target had when marked: a media item's id")]
    public Guid? ForReplacingMediaItemID { get; set; }

    /// <summary>
    /// The kind, a hyphen, and the subject id as 32 hex digits without hyphens.
    /// </summary>
    protected override Func<string> FriendlyIDFunc => () => $"{Target.Kind}-{Target.SubjectID:N}";
}
