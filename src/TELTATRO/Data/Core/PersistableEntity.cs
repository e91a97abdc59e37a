namespace TELTATRO.Data.Core;

/// <summary>A stored record: its hidden identifier, and the friendly ID a person reads instead.</summary>
public abstract class PersistableEntity
{
    /// <summary>The record's identifier, written to JSON as <c>_id</c>.</summary>
    public Guid _id { get; set; }

    /// <summary>The name a person refers to the record by, made by each kind in its own way.</summary>
    public string FriendlyID => FriendlyIDFunc();

    protected abstract Func<string> FriendlyIDFunc { get; }
}
