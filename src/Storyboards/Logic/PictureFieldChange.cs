namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>One field a picture save changed: its name, the label it is shown under, and what it said
/// before and now.</summary>
public sealed record PictureFieldChange(string Field, string Label, string Was, string Now);
