using TELTATRO.Data.Core;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// Whether the animatic approved for a storyboard still stands, and if it does
/// not, exactly which cards have changed since the approval.
public sealed record AnimaticState
{
    /// <summary>
    /// Timings within half a millisecond count as equal: 2.5 against 2.5004 is no re-time, but 2.5
    /// against 2.501 is.
    /// </summary>
    private const double SecondsTolerance = 0.0005;

    public AnimaticState (
        Standing Status,
        int? Version,
        int? BuiltVersion,
        IReadOnlyList<Change> Changes)
    {
        this.Status = Status;
        this.Version = Version;
        this.BuiltVersion = BuiltVersion;
        this.Changes = Changes;
    }

    /// Whether the human approved the animatic standing now.
    public Standing Status { get; init; }

    /// The version the human approved. Null only while Status is NotApproved.
    public int? Version { get; init; }

    /// The version the animatic was last recorded as built at; null when none.
    public int? BuiltVersion { get; init; }

    /// What changed. Empty unless Status is OutOfDate.
    public IReadOnlyList<Change> Changes { get; init; }

    /// Whether there is anything to say: an approval, or a recorded build.
    public bool HasAny => Status != Standing.NotApproved || BuiltVersion is not null;

    /// Reads the storyboard's standing fresh, updates nothing and produces
    /// nothing but this.
    public static AnimaticState For (Storyboard storyboard)
    {
        var built = storyboard.AnimaticBuiltVersion;
        var approval = storyboard.AnimaticApproval;

        // With no approval the built version is still reported, while Version stays null and
        // Changes stays empty.
        if (approval is null)
            return new (Standing.NotApproved, Version: null, built, Array.Empty<Change>());

        // Sorting by Sequence lists added, re-timed and caption changes in card order; removals
        // follow in approved order.
        var cards = storyboard.Keyframes.OrderBy(c => c.Sequence).ToList();
        // A null shot list counts as empty, so every card then reports as added.
        var approved = approval.Shots ?? new ();
        // If one card appears in several approved shots, only the first is compared.
        var sheets = approved.GroupBy(s => s.KeyframeID).ToDictionary(g => g.Key, g => g.First());

        var changes = new List<Change>();

        foreach (var card in cards)
        {
            // A card missing from the approval has no earlier timing, and is not checked for
            // re-timing or captions.
            if (!sheets.TryGetValue(card._id, out var shot))
            {
                changes.Add(new (ChangeKind.ShotAdded, card._id, card.ShotName(), null, card.DurationSeconds));
                continue;
            }

            // This check and the caption check are independent, so one card can report both.
            if (Math.Abs(shot.Seconds - card.DurationSeconds) > SecondsTolerance)
                changes.Add(new (ChangeKind.ShotRetimed, card._id, card.ShotName(), shot.Seconds, card.DurationSeconds));

            // Compares the lines as ShotCaptions.Lines splits them, with ordinal comparison, so a
            // change of case or of a single character counts.
            if (!ShotCaptions.Lines(shot.Captions).SequenceEqual(ShotCaptions.Lines(card.Captions), StringComparer.Ordinal))
                changes.Add(new (ChangeKind.CaptionChanged, card._id, card.ShotName(), null, null));
        }

        // Approved shots whose card no longer exists.
        var ids = cards.Select(c => c._id).ToHashSet();
        // The card is gone, so the name is the label kept at approval and there are no seconds
        // now.
        changes.AddRange(approved.Where(shot => !ids.Contains(shot.KeyframeID))
            .Select(shot => new Change(ChangeKind.ShotRemoved, shot.KeyframeID, shot.Label, shot.Seconds, null)));

        // Approved only when nothing differs; the approved Version is reported either way.
        return new (changes.Count == 0 ? Standing.Approved : Standing.OutOfDate, approval.Version, built, changes);
    }

    /// The whole state on one line.
    public string Line () =>
        Status switch
        {
            Standing.Approved => $"Animatic approved (v{Version})",
            Standing.OutOfDate => $"Animatic out of date (v{Version} approved): {string.Join("; ", Changes.Select(c => c.Words))}",
            _ => "Animatic not approved"
        };

    /// The version the animatic was last built at, on its own line.
    public string BuiltLine () =>
        BuiltVersion is int built ? $"Newest animatic built: v{built}" : "No animatic built yet";

    public void Deconstruct (out Standing Status, out int? Version, out int? BuiltVersion, out IReadOnlyList<Change> Changes)
    {
        Status = this.Status;
        Version = this.Version;
        BuiltVersion = this.BuiltVersion;
        Changes = this.Changes;
    }

    public enum Standing { NotApproved, Approved, OutOfDate }

    /// One difference between the cards now and the cards as approved.
    public sealed record Change
    {
        public Change (ChangeKind Kind, Guid KeyframeID, string Shot, double? SecondsBefore, double? SecondsNow)
        {
            this.Kind = Kind;
            this.KeyframeID = KeyframeID;
            this.Shot = Shot;
            this.SecondsBefore = SecondsBefore;
            this.SecondsNow = SecondsNow;
        }

        public ChangeKind Kind { get; init; }
        public Guid KeyframeID { get; init; }

        /// The card's shot name.
        public string Shot { get; init; }
        public double? SecondsBefore { get; init; }
        public double? SecondsNow { get; init; }

        public string Words =>
            Kind switch
            {
                ChangeKind.ShotAdded => $"shot {Shot} added",
                ChangeKind.ShotRemoved => $"shot {Shot} removed",
                ChangeKind.ShotRetimed => $"shot {Shot} re-timed {KeyframePromptComposer.Seconds(SecondsBefore.GetValueOrDefault())}s → {KeyframePromptComposer.Seconds(SecondsNow.GetValueOrDefault())}s",
                _ => $"caption changed in shot {Shot}"
            };

        public void Deconstruct (out ChangeKind Kind, out Guid KeyframeID, out string Shot, out double? SecondsBefore, out double? SecondsNow)
        {
            Kind = this.Kind;
            KeyframeID = this.KeyframeID;
            Shot = this.Shot;
            SecondsBefore = this.SecondsBefore;
            SecondsNow = this.SecondsNow;
        }
    }

    public enum ChangeKind { ShotAdded, ShotRemoved, ShotRetimed, CaptionChanged }
}
