namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// Everything a message says only because the clip existed first as a draft worth keeping
/// </summary>
public record DraftUpgrade(
    string GenerationTaskID,
    /// <summary>
    /// Past seven days the tool stops letting a model change.
    /// </summary>
    bool IsPastUpgradeWindow);
