using System.Globalization;
using System.Text;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Logic;

/// <summary>
/// The words a review is written in, as one place to read them: the checklist the reviewer is asked against,
/// the English names of the files in the job folder, and the brief that lists them.
/// </summary>
public static class ReviewChecklistText
{
    /// <summary>The one page a skill asks the reviewer against.</summary>
    public const string Checklist =
        "You are the reviewer of one picture for a film. You have not seen the prompt that made it and must not guess "
        + "at it: judge only what is drawn, against the reference pictures and the rules you are given. You can only "
        + "read the picture files named in the brief. Do not run commands, edit files or open anything else.\n"
        + "\n"
        + "Check, in this order:\n"
        + "1. Bodies: hands, arms and limbs are attached where they should be; no extra or missing fingers; a face "
        + "matches its character picture.\n"
        + "2. What is in front of what: a hand in front of the screen it touches, a sleeve over a pasted screen, an "
        + "object not floating or passing through another.\n"
        + "3. Continuity with the neighbouring pictures: who is where, clothing, size of a person against fixed "
        + "objects such as a screen or a desk, what a screen shows.\n"
        + "4. Cause: a thing that moves is moved by someone (a lid is opened by a hand).\n"
        + "5. Brands: no real company's logo or product mark.\n"
        + "6. Text: no readable text, caption or watermark anywhere in the picture (captions are added afterwards).\n"
        + "7. Colour: the colour rule in the brief, when it gives one.\n"
        + "8. Style: the picture matches the style line in the brief, when it gives one.\n"
        + "9. Standing rulings: each ruling in the brief, when it gives any; a breach is a major finding whose text "
        + "quotes the ruling.\n"
        + "\n"
        + "Do not judge whether the shot is good or to your taste: only report defects from the list. A finding is a "
        + "defect you can point to, in one plain sentence that says where in the picture.\n"
        + "\n"
        + "Severity: \"major\" means the picture cannot be used, or breaks a rule above (a wrong body, an object in "
        + "front or behind the wrong way, a real logo, readable text, a wrong colour, a face that does not match). "
        + "\"minor\" means small, fixable in the edit, or acceptable. When unsure, choose \"minor\".\n"
        + "\n"
        + "Answer with one JSON object and nothing else: no words before or after it, no markdown. The shape is\n"
        + "{\"verdict\": \"pass\" or \"fix-first\", \"findings\": [{\"severity\": \"major\" or \"minor\", \"atSeconds\": a "
        + "number or null, \"text\": \"one sentence\"}]}\n"
        + "\"fix-first\" when there is at least one major finding, otherwise \"pass\". For a still picture atSeconds "
        + "is null. For a frame sheet of a clip atSeconds is the time stamped on the frame where the defect is seen, "
        + "in seconds. A picture with no defects is {\"verdict\": \"pass\", \"findings\": []}.";

    /// <summary>The English name the subject is written to.</summary>
    public const string SubjectFileName = "subject.png";

    /// <summary>The word a passing review carries.</summary>
    public const string PassWord = "pass";

    /// <summary>The word a review with a major finding carries, whatever a skill writes instead.</summary>
    public const string FixFirstWord = "fix-first";

    /// <summary>The word for a defect the take cannot be used with; a skill may write another word of its own.</summary>
    public const string MajorWord = "major";

    /// <summary>The word for a defect that is small or fixable in the edit.</summary>
    public const string MinorWord = "minor";

    /// <summary>The English words a listed distance is reported in, against its limit.</summary>
    public const string OverWord = "OVER the limit";

    /// <inheritdoc cref="OverWord"/>
    public const string WithinWord = "within the limit";

    /// <summary>The English words a skipped measurement is reported in.</summary>
    public const string NotMeasuredWord = "not measured";

    /// <summary>The words the brief opens with when the storyboard holds ruling lines.</summary>
    public const string RulingsHeading =
        "Standing rulings (hold the picture to each; a breach is a major finding that quotes the ruling):";

    /// <summary>The words the brief opens with when the film keeps rules of its own about what a picture may show.</summary>
    public const string ExtraLinesHeading =
        "The film's own picture rules (hold the picture to each that applies to what is drawn; a breach is a major "
        + "finding that quotes the rule):";

    /// <summary>Said only when the keyframe is marked locked off and is drawn with a moving camera.</summary>
    public const string LockedOffNote = "The camera for this shot is marked locked off: it should not move.";

    /// <summary>The checklist line the ruling block hangs off.</summary>
    public const string StandingRulingsCheck =
        "9. Standing rulings: each ruling in the brief, when it gives any; a breach is a major finding whose text "
        + "quotes the ruling.";

    /// <summary>The name a neighbouring picture is copied into the job folder under.</summary>
    public static string NeighbourFileName(int number) =>
        "neighbour-" + number.ToString(CultureInfo.InvariantCulture) + ".png";

    /// <summary>
    /// The names the packet's references are copied into the job folder under, kinds counted independently, in packet order.
    /// </summary>
    public static IReadOnlyList<string> ReferenceFileNames(ReviewPacket packet)
    {
        // Counts per kind, so each kind is numbered from 1 on its own. References Character, Prop,
        // Character, Location give character-1, prop-1, character-2 and location-1. There is one
        // name per reference, in the same order, and BriefFor relies on that when it pairs names
        // with references by index.
        var count = new Dictionary<ReviewReferenceKind, int>();
        var names = new List<string>();
        foreach (var reference in packet.References)
        {
            // GetValueOrDefault gives 0 the first time a kind is seen, so the first name of each
            // kind ends in 1.
            count[reference.Kind] = count.GetValueOrDefault(reference.Kind) + 1;
            names.Add(KindWord(reference.Kind) + "-" + count[reference.Kind].ToString(CultureInfo.InvariantCulture)
                + ".png");
        }

        return names;
    }

    /// <summary>The brief a review job carries: what each English file name holds, and what to hold it against.</summary>
    public static string BriefFor(ReviewPacket packet)
    {
        // A null packet throws before anything is written.
        ArgumentNullException.ThrowIfNull(packet);
        var draft = packet.Kind == ReviewSubjectKind.Draft;
        var brief = new StringBuilder();
        brief.AppendLine(draft
            ? "Review subject.png: the frame sheet of a short clip. Each frame is stamped with its time in seconds."
            : "Review subject.png: a still picture, the start frame of a shot.");
        // Numbered from 1 to the count, the same names NeighbourFileName gives the copied files.
        // With no neighbours there is no heading.
        if (packet.NeighbourFramePaths.Count > 0)
        {
            brief.AppendLine("Neighbouring shots, for continuity (the shot before, then the shot after, as far as they exist):");
            for (var number = 1; number <= packet.NeighbourFramePaths.Count; number++)
            {
                brief.AppendLine($"- {NeighbourFileName(number)}");
            }
        }

        var names = ReferenceFileNames(packet);
        if (names.Count > 0)
        {
            brief.AppendLine("Reference pictures the shot is meant to match:");
            for (var index = 0; index < names.Count; index++)
            {
                // The name and the reference share an index. This holds only while
                // ReferenceFileNames yields exactly one name per reference, in packet order.
                brief.AppendLine($"- {names[index]} ({KindWord(packet.References[index].Kind)} reference)");
            }
        }

        AppendListed(brief, ExtraLinesHeading, packet.ExtraLines);
        // An empty style line or colour rule leaves its line out; the checklist asks for these
        // only when the brief gives one.
        if (packet.StyleLine.Length > 0)
        {
            brief.AppendLine($"Style of the film: {packet.StyleLine}");
        }

        if (packet.ColourRule.Length > 0)
        {
            brief.AppendLine($"Colour rule: {packet.ColourRule}");
        }

        AppendListed(brief, RulingsHeading, packet.Rulings);
        // The locked-off note and the measures belong to a clip only; a still start frame gets
        // neither.
        if (draft)
        {
            if (packet.LockedOff)
            {
                brief.AppendLine(LockedOffNote);
            }

            AppendMeasures(brief, packet.Measures);
        }

        // Drops the line break the last AppendLine leaves.
        return brief.ToString().TrimEnd();
    }

    /// <summary>A heading and one line per entry, the newline inside an entry turned into a space; none when the list is empty.</summary>
    private static void AppendListed(StringBuilder brief, string heading, IReadOnlyList<string> entries)
    {
        // Splitting on null breaks at any white space and drops the empty pieces, so "a\n  b "
        // becomes "a b". An entry of white space alone ends empty and is dropped, and a list
        // holding nothing else writes no heading.
        var lines = entries
            .Select(entry => string.Join(' ', entry.Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries)))
            .Where(line => line.Length > 0)
            .ToList();
        if (lines.Count == 0)
        {
            return;
        }

        brief.AppendLine(heading);
        foreach (var line in lines)
        {
            brief.AppendLine($"- {line}");
        }
    }

    /// <summary>The measured distances, each with its limit, or each marked as not measured.</summary>
    private static void AppendMeasures(StringBuilder brief, Presentations.Model.ClipMeasures measures)
    {
        var lines = TakeReviewRules.MeasureLines(new TakeReview(ReviewVerdict.Pass,
            Array.Empty<ReviewFinding>(), measures, default), true);
        brief.AppendLine("Measures taken from the clip file by a script (report them beside your findings; a measure"
            + " over its limit is a defect):");
        // A line with a reason for not being measured is written with that reason only. Otherwise
        // its value and threshold are read as present.
        foreach (var line in lines)
        {
            // A Within left unset reads as false, so that line is reported as over the limit.
            // Numbers print with up to three decimals and no trailing zeros: 2.50 gives 2.5, 3.0
            // gives 3.
            brief.AppendLine(line.NotMeasuredReason is { } reason
                ? $"- {line.Name}: {NotMeasuredWord} ({reason})"
                : $"- {line.Name}: {Number(line.Value!.Value)}, limit {Number(line.Threshold!.Value)}, "
                + $"{(line.Within.GetValueOrDefault() ? WithinWord : OverWord)}");
        }
    }

    /// <summary>The neutral word a kind of reference is written as in English.</summary>
    private static string KindWord(ReviewReferenceKind kind) =>
        kind switch
        {
            ReviewReferenceKind.Character => "character",
            ReviewReferenceKind.Prop => "prop",
            ReviewReferenceKind.Location => "location",
            _ => throw new ArgumentOutOfRangeException(nameof(kind), kind, "A reference kind with no neutral name."),
        };

    /// <summary>A number in the invariant culture, without a needless trailing zero.</summary>
    private static string Number(double value) => value.ToString("0.###", CultureInfo.InvariantCulture);
}
