using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// The no-music house rule: a video prompt must ask for sound effects and room tone and never for
/// music of any kind, and the prompt goes up ending with its Audio line. Music requests are taken
/// out of the prompt's lines, a music entry is added to its negative line, and the house audio line
/// closes it.
/// </summary>
public static class VideoPromptSound
{
    /// <summary>
    /// The Label pattern does without these options: it lists both letter cases itself, and its
    /// labels are looked up in case-insensitive sets.
    /// </summary>
    private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant;

    /// <summary>
    /// The house's audio line, which every cleaned prompt ends with.
    /// </summary>
    public const string AudioClause = "Audio: natural sound effects and room tone only, tied to what is on screen. No music of any kind: no score, no singing, no humming, no melody, no beat, no musical swell, no ambient pad.";

    /// <summary>The short word for music in a negative prompt's negative entry.</summary>
    public const string NegativeEntry = "music of any kind";

    // Labels that mark a line as a direction about sound: in such a line every music word counts,
    // the sound-only ones included.
    private static readonly HashSet<string> SoundLabels = new([
        "sound", "sounds", "audio", "sfx",
        "sound effects", "sound design", "music", "score", "soundtrack", "foley", "ambience", "ambient sound",
    ], StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Lines under these labels are never cleaned, but only "negative" and "negative prompt"
    /// receive the music entry; a prompt whose only such line is "Avoid:" gets a separate Negative
    /// line added.
    /// </summary>
    private static readonly HashSet<string> NegativeLabels = new([
        "negative", "negative prompt", "avoid", "avoids", "do not", "don't",
    ], StringComparer.OrdinalIgnoreCase);

    // "Label:" opening a line, tolerant of the ** a model's markdown adds around the heading.
    private static readonly Regex Label = new(@"^\s*(?:[-*]\s+)?\**\s*(?<label>[A-Za-z][A-Za-z' ]{0,24}?)\s*:\**\s*", RegexOptions.Compiled | RegexOptions.CultureInvariant);
    /// <summary>
    /// AnyMusic serves sound contexts and AlwaysMusic the rest; SoundOnlyMusic only finds the words
    /// to flag.
    /// </summary>
    private static readonly Regex AlwaysMusic = WordsPattern(MusicWords.Always);
    private static readonly Regex AnyMusic = WordsPattern(MusicWords.Always.Concat(MusicWords.SoundOnly));
    private static readonly Regex SoundOnlyMusic = WordsPattern(MusicWords.SoundOnly);

    /// <summary>
    /// A sentence holding any of these words counts as a sound context even without a sound label.
    /// </summary>
    private static readonly Regex AudioCue = new(
        @"\b(?:sound|sounds|audio|hear|hears|heard|hearing|listen|listens|noise|noises|sfx|foley|soundscape|ambience|room\s+tone)\b",
        Options
    );

    // Negation inside the same clause: "no music or audience noise", "without beats". The clause is
    // the text between the nearest clause word before the reference ("as", "but", "when", "while", ...)
    // and the reference itself, so a prohibition closed off by a clause word is not carried past it.
    private static readonly Regex Negation = new(
        @"\b(?:no|not|nor|without|never|zero|avoid|avoiding)\b",
        Options
    );

    // A musical word with "free" right after it: "music-free" is the prohibited state itself.
    private static readonly Regex FreeAfter = new(@"^[\s-]*free\b", Options);

    /// <summary>
    /// Between spaces, "as", "but" and "while" are also item seams, so in AsksFor they are already
    /// cut out of the item; Flag works on whole sentences and meets all of these words.
    /// </summary>
    private static readonly Regex ClauseWord = new(
        @"\b(?:as|but|when|while|until|though|although|yet|because|so|if|except|instead)\b",
        Options
    );

    /// <summary>
    /// Only an end mark followed by whitespace ends a sentence, so "3.5s" stays whole.
    /// </summary>
    private static readonly Regex SentenceBreak = new(@"(?<=[.!?])\s+", RegexOptions.Compiled);

    // The seam between words in one description: commas and semicolons, "and", "with", "plus",
    // "over", "under", "underneath", "beneath", "while", "then", "as" and "but", so each item of a
    // direction is judged on its own.
    private static readonly Regex ItemBreak = new(
        @"(\s*[,;]\s*|\s+(?:and|with|plus|over|under|underneath|beneath|while|then|as|but)\s+)",
        Options
    );

    private static readonly Regex ExtraBlankLines = new(@"\n{3,}", RegexOptions.Compiled);

    /// <summary>
    /// Takes a prompt as the person wrote it and returns it cleaned of music, with a music-free
    /// negative entry and the house audio line at the end. A copy of the audio line already in the
    /// prompt is taken out first, so it is not doubled.
    /// </summary>
    public static SoundSafePrompt Finish(string prompt)
    {
        // Line breaks are made plain first so that no line keeps a trailing '\r' in its label or
        // kept text. The house audio line is taken out wherever it stands, ignoring case, so
        // finishing an already finished prompt does not end with it twice.
        string body = (prompt ?? "").Replace("\r\n", "\n").Replace(AudioClause, "", StringComparison.OrdinalIgnoreCase);

        // Null, empty or whitespace-only input, including a prompt that was only the audio line,
        // gives an empty prompt with no negative entry and no audio line; every other input ends
        // with both.
        if (string.IsNullOrWhiteSpace(body))
            return new SoundSafePrompt("", [], []);

        var removed = new List<string>();
        var flagged = new List<string>();
        // A line removed whole comes back null and is dropped, so it leaves no blank line behind;
        // removed and flagged fill in line order.
        string clean = string.Join("\n", body.Split('\n').Select(line => CleanLine(line, removed, flagged)).OfType<string>());
        // Dropping a line that sat between blank lines can leave three or more line breaks in a
        // row; they collapse to one blank line.
        clean = ExtraBlankLines.Replace(clean, "\n\n").Trim();
        // The negative entry goes in before the audio line is appended, so the audio line always
        // ends the result.
        return new(WithNegativeEntry(clean) + "\n\n" + AudioClause, removed, flagged);
    }

    private static string? CleanLine(string line, List<string> removed, List<string> flagged)
    {
        if (!AnyMusic.IsMatch(line))
            return line;

        Match match = Label.Match(line);
        string? label = match.Success ? match.Groups["label"].Value.Trim() : null;

        // A negative line is where the request itself forbids music, and the house works the music
        // word into its negative entry, so such a line stays untouched.
        if (label is not null && NegativeLabels.Contains(label))
            return line;

        // A label that holds a music word but is no sound label names no area of the prompt, so the
        // whole line is read as text, item by item.
        bool soundLabel = label is not null && SoundLabels.Contains(label);
        // With the label dropped the heading is empty, so the label's own text is cleaned along
        // with the first sentence and can be removed with it.
        if (label is not null && !soundLabel && AnyMusic.IsMatch(label))
            label = null;

        // The heading is the whole matched span, list marker, asterisks, colon and the spaces
        // after it, and it is kept verbatim when the line is rebuilt.
        string heading = label is null ? "" : line[..match.Length];

        var kept = new List<string>();
        bool changed = false;
        // The lookbehind keeps each end mark with its sentence and consumes the spaces after it; a
        // changed line gets them back as one space each.
        foreach (string sentence in SentenceBreak.Split(line[heading.Length..]))
        {
            // Under a sound label or in a sentence about hearing, every music word counts; elsewhere
            // only the words that always mean music do, and the sound-only ones are flagged.
            bool soundLine = soundLabel || AudioCue.IsMatch(sentence);
            string cleaned = CleanSentence(sentence, soundLine ? AnyMusic : AlwaysMusic, removed);

            // Flag reads the cleaned sentence, so only words in kept items are reported, once per
            // occurrence that is not forbidden.
            if (!soundLine)
                Flag(cleaned, flagged);

            changed |= cleaned != sentence;

            if (cleaned.Length > 0)
                kept.Add(cleaned);
        }

        // An unchanged line comes back exactly as written; only a changed line is rebuilt.
        if (!changed)
            return line;

        // When every sentence is emptied, the whole line goes, heading included, and no bare label
        // is left.
        return kept.Count == 0 ? null : heading + string.Join(" ", kept);
    }

    /// <summary>
    /// Takes out of a sentence each item that asks for music and keeps the others with their seams.
    /// Returns the sentence unchanged when no item asks for music, and empty when nothing is kept.
    /// </summary>
    private static string CleanSentence(string sentence, Regex music, List<string> removed)
    {
        string core = sentence.TrimEnd();
        // Only the last character is taken as the end mark: "Stop!!" keeps "Stop!" as its body.
        // With no end mark, core[..^0] is the whole string.
        string punctuation = core.Length > 0 && ".!?".Contains(core[^1]) ? core[^1].ToString() : "";
        string body = core[..^punctuation.Length];
        // ItemBreak has a capturing group, so Split keeps the seams: "A, B and C" gives ["A", ",
        // ", "B", " and ", "C"], with items at even indexes and seams at odd ones.
        string[] parts = ItemBreak.Split(body);
        // Each item is judged alone, so a negation never reaches past a seam: in "no A, B" the
        // item "B" is read without the "no".
        bool asksForMusic = parts.Where((_, index) => index % 2 == 0).Any(item => AsksFor(item, music));

        if (!asksForMusic)
            return sentence;

        var keep = new StringBuilder();

        for (int i = 0; i < parts.Length; i += 2)
        {
            string item = parts[i];

            if (AsksFor(item, music))
            {
                removed.Add(item.Trim());
                continue;
            }

            // Empty items, as from ",," or a seam at the start of the sentence, are skipped
            // together with their seam.
            if (item.Trim().Length == 0)
                continue;

            // The seam written is the one just before this item, so a removed item takes its own
            // leading seam with it: in "A, B and C" with B removed, the result is "A and C".
            if (keep.Length > 0)
                keep.Append(parts[i - 1]);

            // The first kept item loses its leading space, and its seam is not written because
            // nothing comes before it.
            keep.Append(keep.Length == 0 ? item.TrimStart() : item);
        }

        if (keep.Length == 0)
            return "";

        // When the sentence opened with a capital and the kept text now opens in lowercase, the
        // first letter is raised.
        if (char.IsUpper(body.TrimStart().FirstOrDefault()) && char.IsLower(keep[0]))
            keep[0] = char.ToUpperInvariant(keep[0]);

        // The sentence's trailing whitespace is not put back, only its end mark.
        return keep + punctuation;
    }

    // An item asks for music when one of its music words is not forbidden.
    private static bool AsksFor(string item, Regex music) => music.Matches(item).Any(match => !IsProhibited(item, match));

    // The word is forbidden when a negation stands between the nearest clause word before it and
    // the word itself, or when "free" follows it.
    private static bool IsProhibited(string text, Match match)
    {
        string before = text[..match.Index];
        // Only the last clause word before the music word counts; with none, the whole text before
        // it is searched for a negation.
        Match? clause = ClauseWord.Matches(before).LastOrDefault();
        int start = clause is null ? 0 : clause.Index + clause.Length;

        if (!Negation.IsMatch(before[start..]))
            return FreeAfter.IsMatch(text[(match.Index + match.Length)..]);

        return true;
    }

    private static void Flag(string sentence, List<string> flagged)
    {
        // Flag checks the whole sentence, so here any clause word, "as", "but" and "while"
        // included, closes off a negation.
        foreach (Match match in SoundOnlyMusic.Matches(sentence))
            if (!IsProhibited(sentence, match))
                flagged.Add($"\"{match.Value}\" in \"{sentence.Trim()}\"");
    }

    private static string WithNegativeEntry(string body)
    {
        var lines = body.Split('\n');
        // Only the first line labelled "negative" or "negative prompt", in any case, is changed.
        int negative = Array.FindIndex(lines, line =>
        {
            Match match = Label.Match(line);
            if (match is not { Success: true })
                return false;

            string label = match.Groups["label"].Value.Trim();
            return label.Equals("negative", StringComparison.OrdinalIgnoreCase) || label.Equals("negative prompt", StringComparison.OrdinalIgnoreCase);
        });

        // With no such line one is added after a blank line; when every line was removed, the body
        // is just the Negative line.
        if (negative < 0)
            return (body.Length == 0 ? "" : body + "\n\n") + $"Negative: {NegativeEntry}";

        // A negative line that already names music is left as it is.
        if (lines[negative].Contains("music", StringComparison.OrdinalIgnoreCase))
            return body;

        // An empty negative line gets the entry after a space; otherwise the entry follows the
        // line's own entries after a comma.
        int labelLength = Label.Match(lines[negative]).Length;
        // Trailing periods are dropped and not put back: "Negative: blur, text." becomes
        // "Negative: blur, text, music of any kind".
        string tail = lines[negative][labelLength..].TrimEnd().TrimEnd('.');
        lines[negative] = tail.Length == 0
            ? lines[negative].TrimEnd() + " " + NegativeEntry
            : lines[negative][..labelLength] + tail + $", {NegativeEntry}";

        return string.Join("\n", lines);
    }

    // Whole-word pattern for a list of words, longest first so the alternation never cuts a word
    // short; a word written with spaces matches any run of whitespace there.
    private static Regex WordsPattern(IEnumerable<string> words) => new(
        @"\b(?:" + string.Join("|", words.OrderByDescending(word => word.Length).Select(word => Regex.Escape(word).Replace(@"\ ", @"\s+"))) + @")\b",
        Options
    );
}

/// <summary>
/// The wording of the chat request for one clip: the prompt and the clip's settings ("Settings: ..."
/// with its start, end and reference images named by their file names), then either the missing
/// frames or the steps for the new take.
/// </summary>
public static class WeissClipRequestText
{
    // The draft-approval step when no automatic drafting is set.
    public const string DraftApprovalStep = "This clip is a draft, so once the steps above are done: make a frame sheet of the draft yourself in the shell (check first that ffmpeg or a similar tool is installed, and tile frames taken across the clip into one image saved beside the clip), show it, say what is right and what is wrong against the prompt, say in one line whether the sound is effects-led or has a sustained musical bed (as the no-music house rule says), and ask the person whether to upgrade it to full. Do not upgrade it until they approve.";

    // The download step for a full-quality clip.
    private const string OriginalNotPreviewStep = " Save the full-quality original, never the preview: the task-status result often gives only a preview copy, about a quarter of the full size. After the task succeeds, find the entry with this generation's task id in the connector's recent-assets list (limit 20 or more; raise it if the entry is missing) and download that entry's own address. Never edit the preview address to build one: each file has its own signed token, so an edited address is refused. Check the size after downloading: a full 1080p clip is roughly 1 MB per second or more, and a file a quarter of that is a preview. If the entry cannot be found, save the preview, say so plainly in your reply, and tell the person to download the original from the generation history on the site.";

    // The audio setting's text when the clip has sound.
    public const string SoundOnText = "on, for sound effects and room tone only, never music. Send the prompt as written, ending with its Audio line, and add nothing that asks for music.";

    // The level's own sentence; the per-clip text carrying real values is composed below.
    public const string LevelSentence = "The automation level is Assisted or higher (Automatic Mode on)";

    /// <summary>
    /// The draft step in automatic mode, capped by the number of drafts: below the cap the agent
    /// fixes the listed Major issues, says in one line what changed, and drafts again; at the cap it
    /// stops and asks. With more than one take per draft the drafts run as rounds of takes.
    /// </summary>
    public static string AutomaticModeStep(ClipPromptSend send, int maxDrafts)
    {
        // Zero or negative takes per draft also get the single-take wording.
        if (send.TakesPerDraft <= 1)
            return SingleTakeAutomaticStep(send, maxDrafts);

        return AutomaticTakesStep(send, maxDrafts);
    }

    private static string AutomaticTakesStep(ClipPromptSend send, int maxDrafts)
    {
        // perRound is at least 2 here, so the count of other takes is never zero, and the plural
        // "s" appears from 3 takes upward.
        int perRound = send.TakesPerDraft;

        // A round counts as one draft, so Max drafts caps the rounds, not the takes.
        return $"{LevelSentence} for this clip, with Max drafts {maxDrafts} and Takes per draft {perRound}. A round is {perRound} takes of the same draft, made from the same prompt and the same start and end frames, and one round counts as one draft toward Max drafts. " +
            $"Once the steps above are done for the round's first take, follow the automation levels house rule: request the round's other {perRound - 1} take{(perRound > 2 ? "s" : "")} together with it, all {perRound} generation requests in one message, and wait for all of them. " +
            $"Then, for each take: make its frame sheet in the shell (check first that ffmpeg or a similar tool is installed, and tile frames taken across the clip into one image saved beside the clip), list what is right and what is wrong against the prompt with each wrong item marked Major or Minor (check \"Sound: no music requested\" against the prompt you sent; a prompt that asks for or allows music is a Major item), and send it to the reviewer when the house rules give you one. " +
            $"When the round's takes are judged, link the best one as the shot's clip as the house rule says, with the `link_best_take` tool when you have a reviewer. While a Major item remains in the best take and fewer than {maxDrafts} rounds are made, fix the Major items only and make the next round: when every take of the round shares the same Major item, change the prompt or the frames, never send the same request again, and say in one line what changed. " +
            $"Make at most {maxDrafts} rounds in all, and never end the turn between rounds. {FurtherTakeNames(send)}Every take is a new take with its own media row written first with `isDraft=true` and its own take number, and its frame sheet is saved beside it; `{ImageSlots.Of(send.Target).Key}` ends each round holding the best take's `_id`. " +
            "Do not upgrade any draft to full and start no full render: when the loop stops, ask the person whether to upgrade the best take, and wait for their answer.";
    }

    // The reserved names of the takes after the first, or nothing when none are reserved: the app
    // reserves every take's name before the request.
    private static string FurtherTakeNames(ClipPromptSend send)
    {
        // Gives either nothing or text ending in ". ", so it can stand directly before the next
        // sentence.
        if (send.FurtherDrafts is not { Count: > 0 } takes)
            return "";

        // Index 0 is the second take overall, hence index + 1. With three takes per draft, index 0
        // is round 1 take 2, index 1 is round 1 take 3, and index 2 is round 2 take 1.
        return "The app reserved these names, so save each take under exactly its own name, never one you pick: " +
            string.Join("; ", takes.Select((take, index) => $"round {(index + 1) / send.TakesPerDraft + 1}, take {(index + 1) % send.TakesPerDraft + 1}: take number {take.Number}, `{take.Name}`")) + ". ";
    }


    private static string SingleTakeAutomaticStep(ClipPromptSend send, int maxDrafts) => $"{LevelSentence} for this clip, with Max drafts {maxDrafts}. " +
        "Once the steps above are done for the first draft, follow the automation levels house rule: make its frame sheet in the shell (check first that ffmpeg or a similar tool is installed, and tile frames taken across the clip into one image saved beside the clip), list what is right and what is wrong against the prompt with each wrong item marked Major or Minor (check \"Sound: no music requested\" against the prompt you sent; a prompt that asks for or allows music is a Major item), and while a Major item remains and fewer than " +
        $"{maxDrafts} drafts are made, fix the Major items only, say in one line what changed, and draft again. " +
        $"Make at most {maxDrafts} drafts in all, and never end the turn between drafts. {FurtherDraftNames(send)}Every further draft is a new take with its own media row written first with `isDraft=true` and its own take number, `{ImageSlots.Of(send.Target).Key}` is set to that row's `_id` so it becomes the shot's clip and can be watched, and its frame sheet is saved beside it. " +
        "Do not upgrade any draft to full and start no full render: when the loop stops, ask the person whether to upgrade the best draft, and wait for their answer.";

    // The reserved names of the further drafts, or nothing for one: the app reserves every name before the request so no draft has to guess which number its media row will hold.
    private static string FurtherDraftNames(ClipPromptSend send)
    {
        if (send.FurtherDrafts is not { Count: > 0 } drafts)
            return "";

        // Index 0 is draft 2; the first draft is the take the main steps save.
        return "The app reserved these names, so save each further draft under exactly its own name, never one you pick: " +
            string.Join("; ", drafts.Select((take, index) => $"draft {index + 2}: take {take.Number}, `{take.Name}`")) + ". ";
    }

    /// <summary>
    /// The request for the clip from its text, its settings, the images it needs and the missing ones.
    /// </summary>
    public static string Of(ClipPromptSend send)
    {
        var slot = ImageSlots.Of(send.Target);
        var text = new StringBuilder("Use your video generation connector to make this clip, and make it yourself:\n\n");
        text.Append(send.Prompt).Append("\n\n");
        AppendSettings(text, send);

        // With any frame missing, the request still lists the settings but has no captions and no
        // take steps, and it tells the agent to generate nothing.
        if (send.MissingFrames is { Count: > 0 } missing)
        {
            AppendMissingFrames(text, missing);
        }
        else
        {
            text.Append('\n').Append(ShotCaptions.RequestText(send.CaptionLines));
            AppendTakeSteps(text, send, slot);
        }

        return text.ToString();
    }

    private static void AppendMissingFrames(StringBuilder text, IReadOnlyList<MissingFrame> missing)
    {
        text.Append("\nDo not make this clip yet. ").
            Append(string.Join(" ", missing.Select(frame => $"The shot's {frame.Slot.ToLowerInvariant()} image `{frame.FileName}` is missing from the media folder."))).
            Append(" Generate nothing, change nothing, and reply naming the missing file").
            Append(missing.Count > 1 ? "s" : "").Append('.');
    }

    private static void AppendSettings(StringBuilder text, ClipPromptSend send)
    {
        text.Append("Settings:\n");
        // Invariant culture keeps a point as the decimal mark, and "0.##" prints 5 as "5" and 7.5
        // as "7.5", with at most two decimals.
        text.Append("- Length: ").Append(send.LengthSeconds.ToString("0.##", CultureInfo.InvariantCulture)).Append(" seconds. Round up to the nearest length the model allows.\n");
        text.Append("- Aspect ratio: ").Append(send.AspectRatio).Append(".\n");

        if (string.IsNullOrWhiteSpace(send.MadeWith))
            text.Append("- Model: none chosen. Pick a suitable model from the connector's list and say which one you used in your reply.\n");
        else
            text.Append("- Model: `").Append(send.MadeWith.Trim()).Append("`. Match this name against the connector's model list.\n");

        AppendQuality(text, send);
        text.Append("- Audio: ").Append(send.WithAudio ? SoundOnText : "off. If the model cannot turn audio off, make the clip anyway and say so in your reply.").Append('\n');

        if (send.SoundRemoved is { Count: > 0 })
            text.Append("  The app took these music requests out of the prompt; do not put them back: ").Append(string.Join("; ", send.SoundRemoved)).Append(".\n");

        AppendImages(text, send);
    }

    private static void AppendQuality(StringBuilder text, ClipPromptSend send)
    {
        // An upgrade overrides the Quality setting and always asks for full quality.
        if (send.Upgrade is { } upgrade)
        {
            if (upgrade.IsPastUpgradeWindow)
                text.Append("- Quality: full (1080p). The draft is older than the upgrade window, so this is a fresh full render. Say so in your reply.\n");
            else
                text.Append("- Quality: full (1080p). This makes an earlier draft full: re-render task `").
                    Append(upgrade.GenerationTaskID).
                    Append("` at full resolution with the connector's draft-upgrade tool, and do not start a new generation. The result is a new take.\n");
        }
        else if (send.Quality == ClipQuality.Draft)
            text.Append("- Quality: draft. Use the model's draft mode when it has one, otherwise its lowest resolution.\n");
        else
            text.Append("- Quality: full (1080p).\n");
    }

    private static void AppendImages(StringBuilder text, ClipPromptSend send)
    {
        // The slot names "Start" and "End" are matched exactly, case included, and a note for a
        // missing frame takes the place of "none".
        text.Append("- ").Append("Start image: ").Append(send.StartImage is { } start ? "the attached file `" + Name(start) + "`." : MissingNote(send, "Start") ?? "none.").Append('\n');
        text.Append("- ").Append("End image: ").Append(send.EndImage is { } end ? "the attached file `" + Name(end) + "`." : MissingNote(send, "End") ?? "none; the clip has no end frame.").Append('\n');

        if (send.References.Count == 0)
            return;

        text.Append("- Reference images: attached after the start and end images, in this order: ").Append(string.Join("; ", send.References.Select(Name))).Append(".\n");
        text.Append("  Use them only when the model takes reference images together with start and end frames. When it does not, leave them out and say so in your reply. When it takes fewer than are listed, keep the first ones in the order listed, leave out the rest, and say which in your reply.\n");
    }

    private static void AppendTakeSteps(StringBuilder text, ClipPromptSend send, ImageSlot slot)
    {
        // An upgrade is never a draft, so it gets isDraft=false and the step to save the full
        // original.
        bool draft = send.Quality == ClipQuality.Draft && send.Upgrade is null;
        text.Append("\nThe clip is the next take of this shot and becomes its clip. Do these steps in this order:\n");
        text.Append("1. Write the media row first, as `media\\<new id>.json`, with `_id`, `relativePath`, `take` and `styleStamp` as the plan-files rules say for a clip you make. ");
        text.Append("`relativePath` ends with `").Append(send.SaveAs).Append("`: save the clip under exactly that name, never one you pick. ");
        text.Append("`take` is ").Append(WeissImageRequestText.TakeJson(send.Target, send.TakeNumber));
        text.Append(" plus `generationTaskID` (the connector's task id for this clip, once you have it), `isDraft=").Append(draft ? "true" : "false").Append("` and `madeAt` (the time you finished, ISO-8601 UTC). Put the model you used in `styleStamp.madeWith`.\n");
        text.Append("2. Make the clip. Stay in this turn and keep checking the task until it finishes or fails; never end the turn to wait, and do not hand the prompt back. Download the clip to that path.");

        if (!draft)
            text.Append(OriginalNotPreviewStep);

        text.Append('\n');
        text.Append("3. In `").Append(slot.File).Append("`, set `").Append(slot.Key).Append("` to the new row's `_id`.\n");
        text.Append("4. Read `").Append(slot.File).Append("` back and confirm `").Append(slot.Key).Append("` holds the new row's `_id` before you reply.\n");
        text.Append("If the clip cannot be made, delete the media row you wrote and change nothing else. Do not open or change anything else; the person is working elsewhere.\n");

        // Automatic mode needs AutomaticMaxDrafts; without it, the draft waits for the person's
        // approval.
        if (draft)
            text.Append(send.AutomaticMaxDrafts is { } maxDrafts
                ? AutomaticModeStep(send, maxDrafts)
                : DraftApprovalStep)
                .Append('\n');

        text.Append("End your reply with the model used, the length, and the credits spent and credits left.");
    }

    private static string? MissingNote(ClipPromptSend send, string slot) =>
        send.MissingFrames?.FirstOrDefault(missing => missing.Slot == slot) is { } frame
            ? $"the shot's chosen file `{frame.FileName}` is missing."
            : null;

    /// <summary>
    /// A blank label falls back to the relative path; image requests name their references by the
    /// same rule.
    /// </summary>
    private static string Name(ImagePromptReference reference) =>
        string.IsNullOrWhiteSpace(reference.Label) ? reference.RelativePath : reference.Label.Trim();
}

/// <summary>
/// The wording of the chat request for one image: the prompt as the house requires ("use the
/// generate-image skill to make this image"), with the images as attachments named by their file
/// names and the steps the app expects - the media row first under the new id, the file at the
/// row's path, then the chosen image record's key set to the new row's id.
/// </summary>
public static class WeissImageRequestText
{
    /// <summary>The text of the request for a shot's slot image or a take's image.</summary>
    public static string Of(ImagePromptSend send)
    {
        var text = new StringBuilder("Use the generate-image skill to make this image");
        var names = send.References.Select(reference => string.IsNullOrWhiteSpace(reference.Label) ? reference.RelativePath : reference.Label.Trim()).ToList();

        if (names.Count > 0)
            text.Append(", with the attached files as its references, in this order: ").Append(string.Join("; ", names));

        text.Append(":\n\n").Append(send.Prompt).Append("\n\n");

        // With no target, the image is a media-pool picture, with no take object and no record to
        // update.
        if (send.Target is { } take)
            AppendTake(text, send, take);
        else
            AppendPiece(text, send);

        return text.ToString();
    }

    /// <summary>The media row's take object for a record (<c>target.kind</c>, <c>target.subjectID</c>, <c>number</c>).</summary>
    public static string TakeJson(TakeTarget target, int number) =>
        $"{{\"target\": {{\"kind\": \"{target.Kind}\", \"subjectID\": \"{target.SubjectID:D}\"}}, \"number\": {number}}}";

    // A record's image is saved as its next take and becomes the record's image.
    private static void AppendTake(StringBuilder text, ImagePromptSend send, TakeTarget target)
    {
        var slot = ImageSlots.Of(target);
        text.Append("The image is the next take of this record and becomes its image. Do these steps in this order:\n");
        text.Append("1. Write the media row first, as `media\\<new id>.json`, with `_id`, `relativePath` and `take` as the plan-files rules say for an image you make. ");
        text.Append("`relativePath` ends with `").Append(send.SaveAs).Append("`: save the image under exactly that name, never one you pick. ");
        text.Append("`take` is ").Append(TakeJson(target, send.TakeNumber)).Append(".\n");
        text.Append("2. Make the image and save it at that path.\n");
        // Where gives either nothing or a clause ending in ", and ", so the step reads "set ..."
        // or "find ..., and set ...".
        text.Append("3. In `").Append(slot.File).Append("`, ").Append(Where(slot, target.SubjectID)).Append("set `").Append(slot.Key).Append("` to the new row's `_id`.\n");
        text.Append("4. Read `").Append(slot.File).Append("` back and confirm `").Append(slot.Key).Append("` holds the new row's `_id` before you reply.\n");
        text.Append("If the image cannot be made, delete the row you wrote and change nothing else. Do not open or change anything else; the person is working elsewhere.");
    }

    // A picture with no target: no take, no record. Its row is part of the media pool and of
    // nothing else.
    private static void AppendPiece(StringBuilder text, ImagePromptSend send)
    {
        text.Append("This picture is no take and links to no record; it goes to the media pool. Do these steps in this order:\n");
        text.Append("1. Write the media row first, as `media\\<new id>.json`, with `_id` and `relativePath` and no `take`. ");
        text.Append("`relativePath` ends with `").Append(send.SaveAs).Append("`: save the image under exactly that name, never one you pick.\n");
        text.Append("2. Make the image and save it at that path.\n");
        text.Append("3. Reply with the saved path in one line. The person will tell you here what to do with the picture.\n");
        text.Append("If the image cannot be made, delete the row you wrote and say so. Change nothing else and open nothing else; the person is working elsewhere.");
    }

    // How to find the subject's element when the slot lies in lists: the last list holds the
    // subject, and each earlier list holds an element around it.
    private static string Where(ImageSlot slot, Guid subjectID)
    {
        if (slot.Lists.Count == 0)
            return "";

        // The last list holds the subject and the chain runs outward: Lists ["a", "b", "c"] give
        // "find the element of `c` with `_id` X, in an element of `b`, in an element of `a`, and
        // ".
        string first = slot.Lists[^1];
        string chain = string.Concat(slot.Lists.Take(slot.Lists.Count - 1).Reverse().Select(list => $", in an element of `{list}`"));
        // The "D" format writes the id as 32 hex digits with hyphens, the same form TakeJson uses
        // for the subject id.
        return $"find the element of `{first}` with `_id` {subjectID:D}{chain}, and ";
    }
}
