using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// One request for a single take, handed over whole. As a record, two sends are equal only when
/// every member is, and the list members compare by reference, so equal contents in separate lists
/// do not make them equal. Members left out at the end give null lists and a TakesPerDraft of 1.
/// </summary>
public record ClipPromptSend
(
    string Prompt,
    /// <summary>
    /// What is being generated. The caller has this already in hand; the message
    /// fills in how long the clip will be, how it was made and whether there is audio.
    /// </summary>
    PromptRecord Record,
    /// <summary>
    /// Where the take goes.
    /// </summary>
    TakeTarget Target,
    /// <summary>
    /// A file name with no extension. The downloader adds <c>_1</c>, <c>_2</c>, ... for
    /// alternatives, so <c>B3_K{n}_S{n}_take_{n}</c> becomes <c>…_take_1_1.mp4</c>.
    /// </summary>
    string SaveAs,
    /// <summary>
    /// Which take this will be - one more than the shot already has.
    /// </summary>
    int TakeNumber,
    ImagePromptReference StartImage,
    ImagePromptReference EndImage,
    /// <summary>
    /// Up to six, used as tags. Empty for most takes.
    /// </summary>
    IReadOnlyList<ImagePromptReference> References,
    double LengthSeconds,
    string MadeWith,
    ClipQuality Quality,
    bool WithAudio,
    string AspectRatio,
    /// <summary>
    /// Set when a draft is being upgraded; null when this is a fresh take.
    /// </summary>
    DraftUpgrade? Upgrade,
    /// <summary>
    /// Frames this clip is waiting on, so the message says those keyframes are not
    /// ready. Empty otherwise - most takes.
    /// </summary>
    IReadOnlyList<MissingFrame>? MissingFrames = null,
    int? AutomaticMaxDrafts = null,
    /// <summary>
    /// Earlier drafts that should also be made when this one arrives. Null and empty
    /// both mean single-draft mode.
    /// </summary>
    IReadOnlyList<ReservedTake>? FurtherDrafts = null,
    /// <summary>
    /// Words that were removed from the filed sound prompt. Null when nothing was removed.
    /// </summary>
    IReadOnlyList<string>? SoundRemoved = null,
    IReadOnlyList<string>? CaptionLines = null,
    /// <summary>
    /// How many drafts this take replaces in the automatic run.
    /// </summary>
    int TakesPerDraft = 1);
