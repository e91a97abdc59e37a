using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Presentations.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Logic;

/// <summary>
/// Given several takes of the very same line, decides the order to show them
/// in and names the best one — so the director reads a verdict instead of a
/// table to compare.
/// </summary>
/// <remarks>
/// <para>
/// The best take goes to the top, in this order:
/// </para>
/// <list type="number">
/// <item><description>no major finding,</description></item>
/// <item><description>then no minor finding,</description></item>
/// <item><description>then the fewest technical faults,</description></item>
/// <item><description>then the least movement.</description></item>
/// </list>
/// <para>
/// Ties keep the order the takes arrived in, so the first recorded still
/// leads an even pair. The sort is stable and nothing is invented.
/// </para>
/// <para>
/// A take that has not been reviewed <b>cannot</b> be ranked — there is
/// nothing to rank it by — and <see cref="KeyOf"/> refuses it rather than guessing.
/// </para>
/// </remarks>
public static class TakeRanking
{
    /// <summary>Every take, best first.</summary>
    public static IReadOnlyList<RankedTake> Rank(IEnumerable<RankedTake> takes)
    {
        // Each take keeps its arrival index so that the last ThenBy can break full ties in arrival
        // order. Keys are computed while ToList runs, so a single unreviewed take makes the whole
        // call throw, and nothing is returned.
        return takes
            .Select((take, index) => (take, index, key: KeyOf(take)))
            .OrderBy(entry => entry.key.Major)
            .ThenBy(entry => entry.key.Minor)
            .ThenBy(entry => entry.key.TechnicalFaults)
            .ThenBy(entry => entry.key.Movement)
            .ThenBy(entry => entry.index)
            .Select(entry => entry.take)
            .ToList();
    }

    /// <summary>The best take of those reviewed, or nothing when none is reviewed.</summary>
    public static RankedTake? Best(IEnumerable<RankedTake> takes)
    {
        // An empty list gives null. Every take still needs a review, because Rank computes a key
        // for each one.
        return Rank(takes).FirstOrDefault();
    }

    /// <summary>
    /// The numbers a take is ranked by — how many major findings it carries,
    /// how many minor ones, how many judged measures are over their line, and
    /// how far over they are taken together.
    /// </summary>
    /// <remarks>
    /// Smaller is better in every position. A take with no drift measured
    /// (a <b>movement</b> take) scores no camera drift at all — its frame is
    /// in motion on purpose.
    /// </remarks>
    public static (int Major, int Minor, int TechnicalFaults, double Movement) KeyOf(RankedTake take)
    {
        if (take.Review is null)
        {
            throw new ArgumentException(
                $"The take {take.MediaItemID} has no review, so it cannot be ranked.", nameof(take));
        }

        // Only findings that count are tallied, so dismissing a major finding moves the take up
        // the order.
        var findings = TakeReviewRules.Counting(take.Review);
        var major = findings.Count(finding => finding.Severity == FindingSeverity.Major);
        var minor = findings.Count(finding => finding.Severity == FindingSeverity.Minor);

        var report = take.Review.Measures;
        // When a take has no measures, the maximum values sort it after every measured take that
        // has the same finding counts.
        if (report is null)
        {
            // A picture kept whole has nothing to measure; its verdict decides alone.
            return (major, minor, int.MaxValue, double.MaxValue);
        }

        // Drift that was not judged adds nothing to either total, so a take that was not locked
        // off is not charged for its movement.
        var judged = JudgedMeasures(report);

        // Movement is the sum of value divided by threshold. For example, frozen motion 0.5
        // against 1.0 plus scale jump 3 against 2 gives 0.5 + 1.5 = 2.0. A threshold of zero or
        // less adds 0 rather than dividing by it.
        return (
            major,
            minor,
            judged.Count(measure => measure.Over),
            judged.Sum(measure => measure.Threshold > 0 ? measure.Value / measure.Threshold : 0));
    }

    /// <summary>
    /// The measures of a clip, each with its value, its line, and whether the
    /// clip went over it — in the order the director reads them.
    /// </summary>
    private static List<(double Value, double Threshold, bool Over)> JudgedMeasures(ClipMeasures report)
    {
        // Frozen motion and scale jump are always judged; only drift is conditional.
        var measures = new List<(double Value, double Threshold, bool Over)>
        {
            (report.FrozenMotion.Value, report.FrozenMotion.Threshold, report.FrozenMotion.Over),
            (report.ScaleJump.Value, report.ScaleJump.Threshold, report.ScaleJump.Over),
        };

        if (report.CameraDrift.Judged)
        {
            measures.Add((report.CameraDrift.Value, report.CameraDrift.Threshold, report.CameraDrift.Over));
        }

        return measures;
    }
}
