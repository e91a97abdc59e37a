using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>After a fix-up the shot's written picture
/// belongs to the image it started from, not the one now
/// marked — so the next render asks the camera to keep
/// something that is no longer on screen.
///
/// This fills that space: the image to start from is
/// attached FIRST and is the one being changed, followed by
/// every character and prop reference picture on the shot
/// (no character pictures when no one is on screen). The
/// prompt says to change only the wanted change and keep
/// the camera, framing, lighting, room and everyone's
/// position as they are; prop paragraphs follow. Pure
/// logic; the media is read, not written.</summary>
public static partial class StartFromFramePromptComposer
{
    /// <summary>How the source is named when its image is
    /// not stored.</summary>
    public const string SourceLabel = "The image to start from";

    /// <summary>Compose for a keyframe, or null when it
    /// does not carry the pair — has no change wanted and
    /// no made-from, or names a source that is gone.</summary>
    public static FixUpPrompt? Compose(
        Storyboard storyboard,
        Keyframe keyframe,
        IEnumerable<MediaItem> rows)
    {
        // Newlines and runs of spaces become one space, and trailing full stops are dropped. So
        // "make it night.\n" reads "Change only: make it night." with one stop. A change made only
        // of dots or spaces ends up empty and counts as none.
        string change = OneLine(keyframe.ChangeFromSource)
            .TrimEnd('.');

        // Read into a list once, since the same rows are searched by several calls below.
        List<MediaItem> mediaRows = rows.ToList();

        // Not a pair unless it wants a change and has a
        // source the renderer can actually be sent.
        if (change.Length == 0
            || KeyframeMadeFrom.SourceOf(storyboard, keyframe)
                   is not { } source
            || KeyframeMadeFrom.FixedImageIsGone(
                keyframe, mediaRows))
        {
            // StartImagePrompt turns this null into the reason the fix-up is blocked.
            return null;
        }

        // The source must stay first, because the prompt says to edit the first attached image.
        List<PromptAttachment> attached =
        [
            PromptAttachment.For(
                PromptAttachmentKind.EditedImage,
                SourceSubjectID(keyframe),
                SourceName(storyboard, keyframe, source,
                    mediaRows),
                source.MediaItemID,
                mediaRows)
        ];

        // Cast reference image on this shot, except the
        // source's own when that is a cast sheet too (the
        // first image already stands for that character).
        List<(Guid CharacterID, KeyframeReferenceImage Image)>
            characters = keyframe.NoOneOnScreen
                ? []
                : KeyframeReferenceImages
                    .CharacterImagesBySheet(
                        storyboard, keyframe)
                    .Where(entry => entry.Image.MediaItemID
                                    != source.MediaItemID)
                    .ToList();

        // The order is the source, then cast pictures, then props. The wording below relies only
        // on the source being first.
        attached.AddRange(characters.Select(entry =>
            PromptAttachment.For(
                PromptAttachmentKind.Character,
                entry.CharacterID,
                entry.Image.Label,
                entry.Image.MediaItemID, mediaRows)));

        // Prop reference image on this shot (same source
        // rule).
        List<(Guid PropID, KeyframeReferenceImage Image)>
            props = KeyframeReferenceImages.PropImagesByProp(
                    storyboard, keyframe)
                .Where(entry => entry.Image.MediaItemID
                                != source.MediaItemID)
                .ToList();

        attached.AddRange(props.Select(entry =>
            PromptAttachment.For(
                PromptAttachmentKind.Prop,
                entry.PropID,
                entry.Image.Label,
                entry.Image.MediaItemID,
                mediaRows)));

        string general =
            "Edit the first attached image. "
            + "Change only: " + change + ". "
            + "Keep the camera, framing, lighting, room "
            + "and everyone's position exactly as they "
            + "are.";

        // Each reference sentence is added only when such pictures are attached, so the prompt
        // never points at images that are not sent.
        if (characters.Count > 0)
        {
            general +=
                " The other attached images are character "
                + "references: keep each person's face, "
                + "hair, build and clothes matching them.";
        }

        if (props.Count > 0)
        {
            general +=
                " The attached prop images are prop "
                + "references: keep each prop's shape, size "
                + "and colours matching its image.";
        }

        // The general paragraph comes first, then the prop paragraphs, separated by blank lines.
        return new FixUpPrompt(
            string.Join("\n\n",
                new[] { general }.Concat(
                    PropParagraphs.Of(storyboard, keyframe))),
            attached);
    }

    /// <summary>
    /// Guid.Empty when the source is not another keyframe, such as an image made elsewhere.
    /// </summary>
    private static Guid SourceSubjectID(Keyframe keyframe) =>
        keyframe.MadeFromKeyframeID ?? Guid.Empty;

    /// <summary>How the source is named inside its own
    /// paragraph — "the image to start from: shot 3" when
    /// made from a shot, otherwise the on-disk file name of
    /// an image made elsewhere.</summary>
    private static string SourceName(
        Storyboard storyboard,
        Keyframe keyframe,
        TakeSource source,
        List<MediaItem> rows)
    {
        // A shot source is named by its shot, even when its file could be found.
        if (KeyframeMadeFrom.SourceShotOf(storyboard, keyframe)
            is { } shot)
        {
            return "The image to start from: shot "
                + shot.ShotName();
        }

        MediaItem? row = ReferenceImageFiles.OnDisk(
            rows, source.MediaItemID);

        // A source whose media row is not found still gets the plain label instead of a file name.
        return row is null
            ? SourceLabel
            : "The image to start from: "
              + ReferenceImageFiles.NameOf(row);
    }

    private static string OneLine(string value) =>
        Whitespace().Replace(value, " ").Trim();

    [System.Text.RegularExpressions.GeneratedRegex(@"\s+")]
    private static partial System.Text.RegularExpressions.Regex Whitespace();
}
