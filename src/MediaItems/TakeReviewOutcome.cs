using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.MediaItems;

/// <summary>
/// What reviewing a shot produced — or why it did not produce one.
/// </summary>
/// <remarks>
/// <para>
/// Carried whole rather than as a bool, because the reason has to reach the person: a review that could
/// not run — the take could not be read — must still say what stood between the take and its judgement.
/// <see cref="Review"/> is <c>null</c> in that case.
/// </para>
/// </remarks>
public sealed record TakeReviewOutcome
{
    /// <summary>The judgement, or <c>null</c> when the review could not run.</summary>
    public TakeReview? Review { get; }

    /// <summary>Why the review could not run, or <c>""</c> when it did.</summary>
    public string Reason { get; }

    /// <summary>True when the model reviewed the take and the judgement is here.</summary>
    public bool Ran => Review is not null;

    /// <summary>
    /// Private, so only Reviewed and DidNotRun build one. Review is null exactly when Reason is
    /// non-blank.
    /// </summary>
    private TakeReviewOutcome(TakeReview? review, string reason)
    {
        Review = review;
        Reason = reason;
    }

    /// <summary>What a review that worked gave.</summary>
    public static TakeReviewOutcome Reviewed(TakeReview review)
    {
        // A null review would read as not run with no reason, which DidNotRun forbids.
        return new TakeReviewOutcome(review ?? throw new ArgumentNullException(nameof(review)), "");
    }

    /// <summary>What a review that did not run says — it does not read as a judgement with nothing in it.</summary>
    public static TakeReviewOutcome DidNotRun(string reason)
    {
        // Blank or whitespace is refused because the reason is what reaches the person. It is
        // stored trimmed.
        if (string.IsNullOrWhiteSpace(reason))
        {
            throw new ArgumentException("A review that did not run says why.", nameof(reason));
        }

        return new TakeReviewOutcome(null, reason.Trim());
    }
}
