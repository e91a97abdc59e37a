using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Presentations.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Logic;

/// <summary>
/// The rules that turn what the review engines found into a <see cref="TakeReview"/>
/// the director can act on.
/// </summary>
/// <remarks>
/// The review is <b>advisory</b>: every rule here decides what is shown and
/// counted, none decides what must be done. The director dismisses a finding,
/// keeps a <b>fix-first</b> take, and the render still carries the take he
/// chose.
/// </remarks>
public static class TakeReviewRules
{
    /// <summary>The measure the clip-checker calls <c>"Frozen motion"</c>.</summary>
    public const string FrozenMotion = "Frozen motion";

    /// <summary>The measure the clip-checker calls <c>"Camera drift"</c>.</summary>
    public const string CameraDrift = "Camera drift";

    /// <summary>The measure the clip-checker calls <c>"Scale jump"</c>.</summary>
    public const string ScaleJump = "Scale jump";

    /// <summary>No line: checking the clip did not run.</summary>
    public const string NoReport = "no clip-checker report";

    /// <summary>No line: the shot was not locked off, so its motion is on purpose and no drift is judged.</summary>
    public const string NotLockedOff = "not a locked-off shot";

    /// <summary>No line: the picture had too little detail to follow.</summary>
    public const string TooLittleTexture = "too little texture to track";

    /// <summary>
    /// Does a finding count towards the verdict?
    /// </summary>
    /// <remarks>
    /// A dismissed finding is still kept and still shown — crossed out — but
    /// it no longer counts, so one <i>major</i> out of the list lets a take
    /// through again without erasing the fact the reviewer raised it.
    /// </remarks>
    public static bool Counts(ReviewFinding finding)
    {
        // Dismissal is the only thing that stops a finding from counting.
        return !finding.DismissedAt.HasValue;
    }

    /// <summary>The findings that count, in the order they were raised.</summary>
    public static IReadOnlyList<ReviewFinding> Counting(TakeReview review)
    {
        return review.Findings.Where(Counts).ToList();
    }

    /// <summary>
    /// The verdict the findings amount to.
    /// </summary>
    /// <remarks>
    /// A take is <b>fix-first</b> when a finding that counts is major, and
    /// passes otherwise. Minor findings are shown but do not hold a take back.
    /// </remarks>
    public static ReviewVerdict VerdictOf(IEnumerable<ReviewFinding> findings)
    {
        // Counts is applied here too, so the full list, dismissed findings included, can be passed
        // in. An empty list gives Pass.
        return findings.Any(finding => Counts(finding) && finding.Severity == FindingSeverity.Major)
            ? ReviewVerdict.FixFirst
            : ReviewVerdict.Pass;
    }

    /// <summary>The verdict, with the dismissed findings left out of it.</summary>
    public static ReviewVerdict VerdictNow(TakeReview review)
    {
        return VerdictOf(review.Findings);
    }

    /// <summary>
    /// Dismisses one finding, by where it stands in <see cref="TakeReview.Findings"/>.
    /// Every other finding and the measures are kept as they are.
    /// </summary>
    public static TakeReview Dismiss(TakeReview review, int findingIndex, DateTimeOffset at)
    {
        // The ?? keeps the first dismissal time, so dismissing twice leaves the finding unchanged
        // and returns the same review.
        return WithFinding(review, findingIndex, finding =>
            finding with { DismissedAt = finding.DismissedAt ?? at });
    }

    /// <summary>Withdraws a dismissal — the finding counts again.</summary>
    public static TakeReview Restore(TakeReview review, int findingIndex)
    {
        return WithFinding(review, findingIndex, finding =>
            finding with { DismissedAt = null });
    }

    private static TakeReview WithFinding(
        TakeReview review,
        int findingIndex,
        Func<ReviewFinding, ReviewFinding> change)
    {
        // The list is copied so the original review is never altered. An index outside the list
        // throws from the List indexer.
        var findings = review.Findings.ToList();
        var changed = change(findings[findingIndex]);
        // Findings are compared by value. When nothing changed, the same review instance is
        // returned rather than a copy.
        if (changed == findings[findingIndex])
        {
            return review;
        }

        findings[findingIndex] = changed;
        return review with { Findings = findings };
    }

    /// <summary>
    /// The three number judgements a clip carries on its own — the checker's
    /// numbers pass or go over, never "Acceptable" — in a fixed order and
    /// under fixed names, whichever of them the review could measure.
    /// </summary>
    /// <remarks>
    /// Without a clip-checker report there is nothing to measure and the
    /// lines say why, rather than vanishing. Without a shot to <b>lock off</b>
    /// the drift is not measured and the line says the shot was allowed to
    /// move, rather than calling motion on purpose a drift.
    /// </remarks>
    public static IReadOnlyList<ReviewMeasureLine> MeasureLines(TakeReview review, bool isClip)
    {
        // A still picture gets no measure lines at all.
        if (!isClip)
        {
            return [];
        }

        var report = review.Measures;
        if (report is null)
        {
            return
            [
                NotMeasured(FrozenMotion, NoReport),
                NotMeasured(CameraDrift, NoReport),
                NotMeasured(ScaleJump, NoReport),
            ];
        }

        // When the shot was locked off but drift was not judged, the cause was texture; otherwise
        // the shot was not locked off.
        var drift = report.CameraDrift;

        return
        [
            Measured(FrozenMotion, report.FrozenMotion.Value, report.FrozenMotion.Threshold, report.FrozenMotion.Over),
            drift.Judged
                ? Measured(CameraDrift, drift.Value, drift.Threshold, drift.Over)
                : NotMeasured(CameraDrift, report.LockedOff ? TooLittleTexture : NotLockedOff),
            Measured(ScaleJump, report.ScaleJump.Value, report.ScaleJump.Threshold, report.ScaleJump.Over),
        ];
    }

    private static ReviewMeasureLine Measured(string name, double value, double threshold, bool over)
    {
        // Passed is the negation of over, and the reason stays null because a value was measured.
        return new ReviewMeasureLine(name, value, threshold, !over, null);
    }

    private static ReviewMeasureLine NotMeasured(string name, string reason)
    {
        return new ReviewMeasureLine(name, null, null, null, reason);
    }
}
