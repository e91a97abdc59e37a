namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>A reference image named in the generated prompt: its file name and a label saying what it is.</summary>
public record ReferenceImageName(string FileName, string Label);
