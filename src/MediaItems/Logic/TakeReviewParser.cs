using System.Text.Json;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Presentations.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Logic;

/// <summary>
/// Reads the answer the reviewer service sent back into a
/// <see cref="TakeReview"/>.
/// </summary>
/// <remarks>
/// <para>
/// This is the review's most exposed surface: it reads text from another
/// machine and turns it into a verdict on a take. So it does only five
/// things with that text — strips a <c>```</c> fence, parses it as JSON,
/// checks that the parts it found are the parts it asked for, keeps at most
/// <see cref="MaxFindings"/> findings of at most <see cref="MaxFindingTextLength"/>
/// characters each, and refuses an answer whose verdict its own findings do
/// not imply.
/// </para>
/// <para>
/// A Gemma 4 installed by the director is not necessarily a Gemma 4 carrying
/// vLLM, and any server at the address it was given can answer. So this must
/// not be able to harm the product on a wrong answer: it never executes the
/// contents, never uses them as a path or a URL, never substitutes a verdict
/// for invalid JSON, and stores nothing when the answer is unusable.
/// </para>
/// <para>
/// A <b>still picture</b> has no time on it, so a finding on one may not
/// carry a time; a <b>clip</b> judged frame by frame must give each finding
/// the time of its frame, so the director can go straight to it.
/// </para>
/// </remarks>
public static class TakeReviewParser
{
    /// <summary>
    /// The most findings one review keeps. A reviewer that answers with more
    /// is having more read than helped, and the answer is refused as a whole.
    /// </summary>
    public const int MaxFindings = 30;

    /// <summary>The most characters a finding may say.</summary>
    public const int MaxFindingTextLength = 600;

    /// <summary>
    /// These names are matched exactly and by ordinal comparison, so "Verdict" would not pass for
    /// "verdict".
    /// </summary>
    private static readonly string[] AnswerProperties = ["verdict", "findings"];
    private static readonly string[] FindingProperties = ["severity", "atSeconds", "text"];

    /// <summary>
    /// Reads the answer the reviewer service sent.
    /// </summary>
    /// <param name="reply">What the service sent back, already past its
    /// own envelope.</param>
    /// <param name="kind">Whether the reviewer judged a still picture or a
    /// clip — a finding on a still has no time, a finding on a clip must have
    /// one.</param>
    /// <param name="measures">What the clip-checker measured, attached to the
    /// review as it stands then; <c>null</c> for a still.</param>
    /// <param name="reviewedAt">When the review happened.</param>
    /// <returns>The review, or an outcome that says it did not run.</returns>
    public static TakeReviewOutcome Parse(
        string? reply,
        ReviewSubjectKind kind,
        ClipMeasures? measures,
        DateTimeOffset reviewedAt)
    {
        // A null reply is read as empty and refused, never treated as a pass.
        var text = Unfenced(reply ?? "");
        if (text.Length == 0)
        {
            return Refused("the reviewer's answer was empty");
        }

        try
        {
            // The document is disposed when this scope ends. Read copies everything it keeps into
            // strings and numbers, so nothing refers to the document afterwards.
            using var document = JsonDocument.Parse(text);
            return Read(document.RootElement, kind, measures, reviewedAt);
        }
        catch (JsonException error)
        {
            // Only JsonException is turned into a refusal here.
            return Refused("the reviewer's answer was not a JSON object (" + error.Message + ")");
        }
    }

    private static TakeReviewOutcome Read(
        JsonElement root,
        ReviewSubjectKind kind,
        ClipMeasures? measures,
        DateTimeOffset reviewedAt)
    {
        // A top-level array, string or number is refused before any property is read.
        if (root.ValueKind != JsonValueKind.Object)
        {
            return Refused("the reviewer's answer was not a JSON object");
        }

        var problem = PropertyProblem(root, AnswerProperties);
        if (problem is not null)
        {
            return Refused(problem);
        }

        var verdictElement = root.GetProperty("verdict");
        // GetString cannot return null here because the kind was checked to be String. A verdict
        // that is not a string becomes null and is refused.
        var verdict = verdictElement.ValueKind == JsonValueKind.String ? VerdictOf(verdictElement.GetString()!) : null;
        if (verdict is null)
        {
            return Refused("the verdict must be \"pass\" or \"fix-first\"");
        }

        var findingsElement = root.GetProperty("findings");
        if (findingsElement.ValueKind != JsonValueKind.Array)
        {
            return Refused("the findings must be a list");
        }

        // The count is checked before any finding is read, so an oversized list is refused as a
        // whole.
        if (findingsElement.GetArrayLength() > MaxFindings)
        {
            return Refused($"more than {MaxFindings} findings");
        }

        var findings = new List<ReviewFinding>();
        foreach (var element in findingsElement.EnumerateArray())
        {
            // The number is 1-based and used only in messages. The first bad finding refuses the
            // entire answer.
            var (finding, problemWith) = ReadFinding(element, findings.Count + 1, kind);
            if (problemWith is not null)
            {
                return Refused(problemWith);
            }

            findings.Add(finding!);
        }

        // The verdict the reviewer claimed is only trusted when it is the one
        // its own findings imply; the record carries the derived one.
        if (TakeReviewRules.VerdictOf(findings) != verdict)
        {
            return Refused(verdict == ReviewVerdict.Pass
                ? "the verdict is pass but a finding is major"
                : "the verdict is fix-first but no finding is major");
        }

        // Measures are stored only for a clip. For a still picture they are dropped even when they
        // are passed in.
        var review = new TakeReview(
            verdict.Value,
            findings,
            kind == ReviewSubjectKind.Draft ? measures : null,
            reviewedAt);

        return TakeReviewOutcome.Reviewed(review);
    }

    private static (ReviewFinding? finding, string? problem) ReadFinding(
        JsonElement element,
        int number,
        ReviewSubjectKind kind)
    {
        var where = $"finding {number}";

        if (element.ValueKind != JsonValueKind.Object)
        {
            return (null, where + " is not an object");
        }

        var problem = PropertyProblem(element, FindingProperties);
        if (problem is not null)
        {
            return (null, where + ": " + problem);
        }

        var severityElement = element.GetProperty("severity");
        var severity = severityElement.ValueKind == JsonValueKind.String
            ? SeverityOf(severityElement.GetString()!)
            : null;
        if (severity is null)
        {
            return (null, $"{where}: the severity must be \"major\" or \"minor\"");
        }

        var textElement = element.GetProperty("text");
        // A blank or whitespace-only text is refused.
        if (textElement.ValueKind != JsonValueKind.String || string.IsNullOrWhiteSpace(textElement.GetString()))
        {
            return (null, where + ": the text must be a sentence");
        }

        // The length limit applies after trimming, so surrounding whitespace does not count
        // against it.
        var text = textElement.GetString()!.Trim();
        if (text.Length > MaxFindingTextLength)
        {
            return (null, $"{where}: the text is longer than {MaxFindingTextLength} characters");
        }

        var atElement = element.GetProperty("atSeconds");
        double? atSeconds = null;
        if (atElement.ValueKind == JsonValueKind.Number)
        {
            // Any number that does not read as a finite double of zero or more is refused.
            if (!atElement.TryGetDouble(out var seconds) || double.IsNaN(seconds) || double.IsInfinity(seconds) || seconds < 0)
            {
                return (null, where + ": atSeconds must be a time of zero or more");
            }

            atSeconds = seconds;
        }
        else if (atElement.ValueKind != JsonValueKind.Null)
        {
            return (null, where + ": atSeconds must be a number or null");
        }

        if (kind == ReviewSubjectKind.StartFrame && atSeconds is not null)
        {
            return (null, where + ": a still picture has no time");
        }

        if (kind == ReviewSubjectKind.Draft && atSeconds is null)
        {
            return (null, where + ": a finding on a clip needs the time of its frame");
        }

        return (new ReviewFinding(severity.Value, atSeconds, text), null);
    }

    // ------------------------------------------------------------------
    // The shape of the answer
    // ------------------------------------------------------------------

    /// <summary>
    /// Says which properties an object must have that it does not, and which
    /// it has that it must not. An answer whose properties are not exactly
    /// the ones expected is not read as if it were.
    /// </summary>
    private static string? PropertyProblem(JsonElement element, string[] expected)
    {
        // Names are gathered into a list, not a set, so a repeated name survives to the count
        // check below.
        var found = new List<string>();
        foreach (var property in element.EnumerateObject())
        {
            found.Add(property.Name);
        }

        var missing = expected.Except(found, StringComparer.Ordinal).ToList();
        if (missing.Count > 0)
        {
            return "missing " + string.Join(", ", missing);
        }

        var extra = found.Except(expected, StringComparer.Ordinal).ToList();
        if (extra.Count > 0)
        {
            return "unexpected " + string.Join(", ", extra);
        }

        // For example, "verdict", "findings", "verdict" has nothing missing and nothing extra, but
        // three names against two expected means one is repeated.
        if (found.Count != expected.Length)
        {
            return "a property is repeated";
        }

        return null;
    }

    private static ReviewVerdict? VerdictOf(string word)
    {
        // Only these exact lowercase words are accepted; anything else is refused by the caller.
        return word switch
        {
            "pass" => ReviewVerdict.Pass,
            "fix-first" => ReviewVerdict.FixFirst,
            _ => null,
        };
    }

    private static FindingSeverity? SeverityOf(string word)
    {
        return word switch
        {
            "major" => FindingSeverity.Major,
            "minor" => FindingSeverity.Minor,
            _ => null,
        };
    }

    // ------------------------------------------------------------------
    // The fence
    // ------------------------------------------------------------------

    /// <summary>
    /// Strips a surrounding <c>```</c> fence, with or without a language
    /// name, and the whitespace around it.
    /// </summary>
    private static string Unfenced(string reply)
    {
        var text = reply.Trim();
        // The length check is evaluated only when both ends are fences. It stops a lone or
        // overlapping fence such as "```" from being sliced, which would throw.
        if (!text.StartsWith("```", StringComparison.Ordinal) || !text.EndsWith("```", StringComparison.Ordinal) || text.Length < 6)
        {
            return text;
        }

        var inner = text[3..^3];
        var newline = inner.IndexOf('\n');
        // The first line is dropped only when it holds no brace. So "```json\n{...}\n```" gives
        // "{...}", while JSON that starts on the fence line is kept.
        if (newline >= 0 && !inner[..newline].Contains('{'))
        {
            inner = inner[(newline + 1)..];
        }

        return inner.Trim();
    }

    /// <summary>A review that cannot be read was not run: the reviewer is <b>advisory</b></summary>
    private static TakeReviewOutcome Refused(string reason)
    {
        return TakeReviewOutcome.DidNotRun(reason + "; nothing was stored");
    }
}
