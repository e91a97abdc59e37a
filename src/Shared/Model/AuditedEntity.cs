using TELTATRO.Data.Core;

namespace TELTATRO.VideoProducerContext.Core.Domain.Shared.Model;

/// <summary>What the studio keeps about a project or a storyboard beyond the stored record
/// itself - a number a player can refer to, when it was made and changed, and by whom.</summary>
public abstract class AuditedEntity : PersistableEntity
{
    /// <summary>A record's sequence number, which a player refers to instead of reading its
    /// hidden identifier.</summary>
    [SetByApp] public int Number { get; set; }
    /// <summary>
    /// Both dates stay at their default until the app sets them.
    /// </summary>
    [SetByApp] public DateTimeOffset DateCreated { get; set; }
    [SetByApp] public DateTimeOffset DateUpdated { get; set; }
    /// <summary>
    /// Starts empty rather than null, so readers never meet a missing name.
    /// </summary>
    [SetByApp] public string CreatedBy { get; set; } = "";
    [SetByApp] public string UpdatedBy { get; set; } = "";
}
