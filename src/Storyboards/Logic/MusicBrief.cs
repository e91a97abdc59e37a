using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// The read-only music view of one storyboard. It reads the music the scenes
/// and the shots already carry, in the order the finished picture runs, and
/// works out what each part says about the others. Nothing here is stored.
/// </summary>
public sealed record MusicBrief(
    IReadOnlyList<MusicBriefCue> Cues,
    IReadOnlyList<MusicBriefHit> Hits,
    IReadOnlyList<MusicBriefHitToFix> HitsToFix,
    double RunningSeconds)
{
    /// <summary>Whether there is any music on this storyboard at all.</summary>
    public bool IsEmpty => Cues.Count == 0 && Hits.Count == 0 && HitsToFix.Count == 0;

    /// <summary>
    /// Builds the brief for a storyboard's keyframes, in sequence order. A
    /// continuation folds into the cue before it, because the finished
    /// video plays it as one track. A change, a drop-out, or music that a
    /// scene writes without a cue before it each start a new cue.
    /// </summary>
    public static MusicBrief For(Storyboard storyboard)
    {
        var cues = new List<MusicBriefCue>();
        var hits = new List<MusicBriefHit>();
        var hitsToFix = new List<MusicBriefHitToFix>();
        OpenCue? open = null;
        int? openScene = null;

        // Cues and hit times follow playing order, so keyframes are walked by sequence.
        foreach (var card in storyboard.Keyframes.OrderBy(card => card.Sequence))
        {
            var start = RunningTime.StartOf(storyboard, card);

            // A scene's cue is read only where the scene number changes; a scene that returns
            // after another is read again.
            if (card.SceneNumber != openScene)
            {
                open = NextCue(
                    SceneRecords.Find(storyboard, card.SceneNumber)?.MusicCue,
                    card.SceneNumber,
                    start,
                    open,
                    cues);
                openScene = card.SceneNumber;
            }

            // Shots of a scene with no music, or a continuation with nothing open, belong to no
            // cue.
            if (open is not null)
            {
                // Each shot pushes the end out, so a cue ends where its last shot ends: a 4 s shot
                // starting at 12 s gives 16.
                open.End = start + card.DurationSeconds;
                open.Shots.Add(card.ShotName());
            }

            if (card.MusicHitSeconds is { } into)
            {
                // A hit at exactly the shot's length still counts as on screen.
                if (MusicHits.IsPastShotEnd(card))
                {
                    hitsToFix.Add(new MusicBriefHitToFix(
                        card.ShotName(), into, card.DurationSeconds, card.MusicHitNote.Trim()));
                }
                else
                {
                    // Hits are placed on the running timeline: 1.5 s into a shot starting at 12 s
                    // gives 13.5 s.
                    hits.Add(new MusicBriefHit(card.ShotName(), start + into, card.MusicHitNote.Trim()));
                }
            }
        }

        // Nothing closes the last cue inside the loop, so it is added here.
        if (open is not null)
        {
            cues.Add(open.Close());
        }

        return new MusicBrief(cues, hits, hitsToFix, RunningTime.Total(storyboard));
    }

    /// <summary>
    /// Decides whether a scene's cue joins the cue it listens to or begins a
    /// new one. Only a continuation whose first cue is still open joins;
    /// anything else closes what is open and may open a fresh cue.
    /// </summary>
    private static OpenCue? NextCue(MusicCue? cue, int sceneNumber, double start, OpenCue? open, List<MusicBriefCue> closed)
    {
        if (cue is not null && !cue.IsEmpty() && cue.ContinuesPrevious && open is not null)
        {
            // The later scene's join replaces the earlier one; name, mood and tempo stay the first
            // scene's.
            open.Join = cue.Join;
            open.Scenes.Add(sceneNumber);
            return open;
        }

        if (open is not null)
        {
            closed.Add(open.Close());
        }

        return cue is null || cue.IsEmpty() || cue.ContinuesPrevious
            ? null
            : new OpenCue(cue, sceneNumber, start);
    }

    /// <summary>A cue still collecting the shots and scenes it covers.</summary>
    private sealed class OpenCue(MusicCue first, int sceneNumber, double start)
    {
        private readonly MusicCue _first = first;
        private readonly double _start = start;

        public List<int> Scenes { get; } = [sceneNumber];
        public List<string> Shots { get; } = [];
        public double End { get; set; } = start;
        public MusicCueJoin Join { get; set; } = first.Join;

        public MusicBriefCue Close() => new(
            _first.Name.Trim(), _first.Mood.Trim(), _first.TempoBPM, Join, _start, End, Scenes, Shots);
    }
}

/// <summary>One piece of music as the whole short hears it.</summary>
public sealed record MusicBriefCue(
    string Name,
    string Mood,
    int? TempoBPM,
    MusicCueJoin Join,
    double StartSeconds,
    double EndSeconds,
    IReadOnlyList<int> Scenes,
    IReadOnlyList<string> Shots)
{
    /// <summary>How long the cue runs across the shots it covers, in seconds.</summary>
    public double LengthSeconds => EndSeconds - StartSeconds;
}

/// <summary>An accent that lands on screen, at a time the writer marked.</summary>
public sealed record MusicBriefHit(string Shot, double Seconds, string Note);

/// <summary>An accent the writer marked past the end of its shot.</summary>
public sealed record MusicBriefHitToFix(string Shot, double HitSeconds, double ShotSeconds, string Note);
