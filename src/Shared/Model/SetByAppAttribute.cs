namespace TELTATRO.VideoProducerContext.Core.Domain.Shared.Model;

/// <summary>Marks a record member the app manages itself - in <c>Number</c>,
/// <c>DateCreated</c>, <c>DateUpdated</c>, <c>CreatedBy</c> and <c>UpdatedBy</c> - so nothing
/// assumes it ever comes back from the caller.</summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class SetByAppAttribute : Attribute { }
