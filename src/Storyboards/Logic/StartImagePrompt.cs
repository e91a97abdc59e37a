using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>Chooses how a shot's start-image prompt is made.
///
/// A shot made from an image HAS a start image — the image
/// being edited — so that image is sent as a start image and
/// the prompt is written to change it.
///
/// So a shot that has a made-from source and a wanted change
/// writes a fix-up: the attachment plus a short "edit this
/// first image, change only this" prompt, built by
/// StartFromFramePromptComposer. A shot with no made-from
/// stays plain text. Pure logic; the media is read, not
/// written.</summary>
public static class StartImagePrompt
{
    /// <summary>Decide, for one keyframe and its media
    /// items.</summary>
    public static StartImagePromptChoice Decide(
        Storyboard storyboard,
        Keyframe keyframe,
        IEnumerable<MediaItem> rows)
    {
        // No made-from: the written prompt. Otherwise an
        // image edit when it can be composed, else the reason
        // it cannot.
        if (!KeyframeMadeFrom.HasLink(keyframe))
        {
            // With no made-from link, the prompt is plain text with no attachments, and the media
            // is not read.
            return new StartImagePromptChoice(
                StartImagePromptKind.Text, null);
        }

        // Listed once so Compose and MadeFromState read the same rows.
        List<MediaItem> mediaRows = rows.ToList();

        // Compose gives null when there is no wanted change, no source, or the fixed image is
        // gone. The fallback below then reports NeedsChange for every made-from state other than
        // SourceNotMade or SourceMissing.
        if (StartFromFramePromptComposer.Compose(
                storyboard, keyframe, mediaRows) is { } frame)
        {
            // Only this kind carries a Frame; every other choice has it null.
            return new StartImagePromptChoice(
                StartImagePromptKind.StartFromFrame, frame);
        }

        // A fix-up is wanted but cannot be made: finish the
        // source's image first, mark a gone source, or ask
        // for the change.
        return new StartImagePromptChoice(
            MadeFromState.Of(storyboard, keyframe, mediaRows)
                is MadeFromStateKind.SourceNotMade
                    ? StartImagePromptKind.MakeSourceFirst
                : MadeFromState.Of(storyboard, keyframe,
                        mediaRows)
                    is MadeFromStateKind.SourceMissing
                    ? StartImagePromptKind.SourceGone
                    : StartImagePromptKind.NeedsChange,
            null);
    }
}

/// <summary>The result of StartImagePrompt.Decide: how the
/// prompt was made, and the written text plus attachments to
/// send when it was decided that way.</summary>
/// <param name="Kind">How the prompt is made, or why a
/// fix-up could not be.</param>
/// <param name="Frame">The written prompt and the media to
/// attach, when Kind is StartFromFrame; null
/// otherwise.</param>
public sealed record StartImagePromptChoice(
    StartImagePromptKind Kind,
    FixUpPrompt? Frame)
{
    /// <summary>Whether the prompt is blocked by a fix-up the
    /// media cannot satisfy.</summary>
    public bool IsBlocked =>
        Kind is StartImagePromptKind.MakeSourceFirst
            or StartImagePromptKind.SourceGone
            or StartImagePromptKind.NeedsChange;
}
