namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

/// <summary>
/// One music entry on a cue sheet: what the track is called, its mood and
/// tempo, and how it begins. A cue that sets nothing has no more than its join.
/// </summary>
public sealed class MusicCue
{
    public string Name { get; set; } = "";

    public string Mood { get; set; } = "";

    public int? TempoBPM { get; set; }

    public MusicCueJoin Join { get; set; } = MusicCueJoin.ChangesOnCut;

    public bool ContinuesPrevious { get; set; }

    /// <summary>
    /// A whitespace-only Name or Mood counts as unset, and Join is never looked at, so a cue that
    /// only changes Join is still empty.
    /// </summary>
    public bool IsEmpty() =>
        !ContinuesPrevious && string.IsNullOrWhiteSpace(Name) && string.IsNullOrWhiteSpace(Mood) &&
        TempoBPM is null;
}
