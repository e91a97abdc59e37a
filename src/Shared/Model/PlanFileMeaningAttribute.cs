namespace TELTATRO.VideoProducerContext.Core.Domain.Shared.Model;

/// <summary>States what a property in an upward wire contract means, beside the property it
/// explains.</summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class PlanFileMeaningAttribute(string meaning) : Attribute
{
    /// <summary>
    /// Fixed when the attribute is applied and read only afterwards.
    /// </summary>
    public string Meaning { get; } = meaning;
}
