namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>A picture field by name, together with its label and value.</summary>
public sealed record PictureDrivingField(string Name, string Label, string Value);
