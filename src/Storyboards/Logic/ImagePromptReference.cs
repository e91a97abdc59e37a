using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// One image a prompt is sent to a generator with: which media item it is and
/// where it sits on disk. The label is the name the image is given in the
/// prompt.
/// </summary>
public record ImagePromptReference(Guid MediaItemID, string RelativePath, string Label);

/// <summary>
/// Resolving the images a request names into references that really are on
/// disk. One that is missing is left out.
/// </summary>
public static class ImagePromptReferences
{
    public static ImagePromptReference? OnDisk(
            IEnumerable<MediaItem> rows,
            Guid? mediaItemID,
            string label)
    {
        var file = ReferenceImageFiles.OnDisk(rows, mediaItemID);
        return file is null ? null : new(file._id, file.RelativePath, label);
    }

    /// <summary>
    /// A keyframe's own attached images, with the labels they have there.
    /// </summary>
    public static IReadOnlyList<ImagePromptReference> Of(
            IEnumerable<MediaItem> rows,
            IEnumerable<KeyframeReferenceImage> images)
    {
        // Materialised once so a lazy sequence is not enumerated again for every image.
        var mediaRows = rows as IReadOnlyCollection<MediaItem> ?? rows.ToList();
        // Images keep their given order. Those not found on disk are dropped rather than left as
        // null.
        return images.Select(image => OnDisk(mediaRows, image.MediaItemID, image.Label))
                .OfType<ImagePromptReference>()
                .ToList();
    }

    /// <summary>
    /// The on disk images a request's attachments named.
    /// What was asked for but was not on disk is left out.
    /// </summary>
    public static IReadOnlyList<ImagePromptReference> Of(
            IEnumerable<MediaItem> rows,
            IEnumerable<PromptAttachment> attachments)
    {
        var mediaRows = rows as IReadOnlyCollection<MediaItem> ?? rows.ToList();
        // Attachments not flagged as on disk are skipped before the rows are searched. Those that
        // pass are still checked against the rows.
        return attachments
                .Where(attachment => attachment.IsOnDisk)
                .Select(attachment => OnDisk(mediaRows, attachment.MediaItemID, attachment.Label))
                .OfType<ImagePromptReference>()
                .ToList();
    }

    /// <summary>
    /// What a copy of this image is named: the file name it keeps and its
    /// label.
    /// </summary>
    public static ReferenceImageName NameOf(ImagePromptReference reference)
    {
        // Only '/' counts as a separator. "refs/face.png" gives "face.png", and a path with no
        // slash is kept whole, because -1 + 1 starts at 0.
        var start = reference.RelativePath.LastIndexOf('/') + 1;
        return new(reference.RelativePath[start..], reference.Label);
    }
}
