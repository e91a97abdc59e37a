using TELTATRO.VideoProducerContext.Core.Domain.Shared.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Presentations.Model;

/// <summary>A video made for one prospect: the brief and its checklist of steps.</summary>
public class Presentation : AuditedEntity
{
    public string Prospect { get; set; } = "";
    public string Purpose { get; set; } = "";
    public string Audience { get; set; } = "";
    public string Hook { get; set; } = "";

    /// <summary>Written "yyyy-MM-dd".</summary>
    public DateOnly? DueDate { get; set; }

    public double? TargetSeconds { get; set; }
    public PresentationStatus Status { get; set; }
    public List<PresentationStep> Steps { get; set; } = new ();

    /// <summary>Pads to four digits: 7 reads PR-0007.</summary>
    protected override Func<string> FriendlyIDFunc => () => $"PR-{Number:D4}";
}

/// <summary>One step of a presentation's checklist.</summary>
public class PresentationStep
{
    public Guid _id { get; set; }
    public string Title { get; set; } = "";
    public string Purpose { get; set; } = "";
    public string DoneWhen { get; set; } = "";
    public string Note { get; set; } = "";
    public bool IsDone { get; set; }
    public DateTimeOffset? DoneDate { get; set; }
}

public enum PresentationStatus { Draft, InProgress, Ready, Presented, Archived }
