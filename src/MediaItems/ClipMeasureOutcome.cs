using TELTATRO.VideoProducerContext.Core.Domain.Presentations.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.MediaItems;

/// <summary>
/// What running the clip measures gave — or why it did not run.
/// </summary>
/// <remarks>
/// <para>
/// Carried whole, measurements and the rest, so the caller always knows which frame sheet a run read
/// and, when it did not run, why.
/// </para>
/// </remarks>
public sealed record ClipMeasureOutcome
{
    /// <summary>The measurements, or <c>null</c> when the script did not run.</summary>
    public ClipMeasures? Measures { get; }

    /// <summary>
    /// The frame sheet the run read, as the path asked for, or <c>""</c> when the script did not run.
    /// </summary>
    public string SheetPath { get; }

    /// <summary>Why the script did not run, or <c>""</c> when it did.</summary>
    public string Reason { get; }

    /// <summary>True when the script ran and the measurements are here.</summary>
    public bool Ran => Measures is not null;

    /// <summary>
    /// Private, so only Measured and DidNotRun build one. Either Measures is set with a non-blank
    /// sheet path and an empty reason, or it is null with an empty path and a non-blank reason.
    /// </summary>
    private ClipMeasureOutcome(ClipMeasures? measures, string sheetPath, string reason)
    {
        Measures = measures;
        SheetPath = sheetPath;
        Reason = reason;
    }

    /// <summary>What a run that worked gave, and the sheet it read it from.</summary>
    public static ClipMeasureOutcome Measured(ClipMeasures measures, string sheetPath)
    {
        if (string.IsNullOrWhiteSpace(sheetPath))
        {
            throw new ArgumentException("A measured clip names its frame sheet.", nameof(sheetPath));
        }

        // A null measures would make Ran false while Reason is empty, an outcome that says neither
        // what was measured nor why it was not.
        return new ClipMeasureOutcome(measures ?? throw new ArgumentNullException(nameof(measures)), sheetPath, "");
    }

    /// <summary>What a run that did not happen says — it does not read as a run that measured nothing.</summary>
    public static ClipMeasureOutcome DidNotRun(string reason)
    {
        if (string.IsNullOrWhiteSpace(reason))
        {
            throw new ArgumentException("A measure run that did not happen says why.", nameof(reason));
        }

        // Trimmed, so "  no sheet " is stored as "no sheet".
        return new ClipMeasureOutcome(null, "", reason.Trim());
    }
}
