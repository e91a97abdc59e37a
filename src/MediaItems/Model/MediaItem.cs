using System.Text.Json.Serialization;
using TELTATRO.FilesContext.Core.Files;
using TELTATRO.VideoProducerContext.Core.Domain.Presentations.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Shared.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;

/// <summary>
/// One file registered to a presentation, card, work item, collage or prompt.
/// </summary>
/// <remarks>
/// <para>
/// <c>IsUsed</c> is the live part. It's <c>false</c> for files that exist on disk but aren't
/// referenced anywhere yet. Once a plan file picks the media up, <c>IsUsed</c> becomes <c>true</c>.
/// </para>
/// </remarks>
public class MediaItem : AuditedEntity
{
    /// <summary>
    /// What kind of file this is. Set by the app.
    /// </summary>
    [SetByApp]
    public FileKind Kind { get; set; }

    /// <summary>
    /// Path to the file, relative to the owner's folder. Empty on the owner's own
    /// row, which is the folder itself.
    /// </summary>
    [SetByApp]
    public string RelativePath { get; set; } = "";

    /// <summary>
    /// The plan file this media belongs to — one presentation, one storyboard, one card, one
    /// work item, one background generation, one collage or one image prompt.
    /// <c>Guid.Empty</c> when unattached.
    /// </summary>
    [SetByApp]
    public Guid OwnerID { get; set; }

    /// <summary>
    /// The kind of record <see cref="OwnerID"/> names. The pair of kind and id identifies the
    /// owner. <c>""</c> pairs with an empty <see cref="OwnerID"/>.
    /// </summary>
    [SetByApp]
    public string OwnerKind { get; set; } = "";

    /// <summary>
    /// <c>true</c> once the plan references the file.
    /// </summary>
    [PlanFileMeaning("true once the plan uses the file")]
    public bool IsUsed { get; set; }

    /// <summary>
    /// What the file shows — a per-image caption, for an image. Empty for most records: it is one
    /// optional note.
    /// </summary>
    [PlanFileMeaning("what the file shows")]
    public string Caption { get; set; } = "";

    /// <summary>
    /// <c>true</c> when the registered file was no longer on disk at the last scan.
    /// </summary>
    public bool IsMissing { get; set; }

    /// <summary>
    /// The file's size in bytes, as of the last scan. <c>null</c> when unknown.
    /// </summary>
    public long? SizeBytes { get; set; }

    /// <summary>
    /// The file's last-modified time, as of the last scan. <c>null</c> when unknown.
    /// </summary>
    public DateTimeOffset? DateModified { get; set; }

    /// <summary>
    /// What this file is the saved result of, when it is one. <c>null</c> for an ordinary
    /// reference or source file.
    /// </summary>
    [PlanFileMeaning("marks the file as one saved result for a target; absent for an ordinary file")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public MediaTake? Take { get; set; }

    /// <summary>
    /// The style the image was made with, when it is one a generation job saved. <c>null</c> for
    /// any file that was not made in a style.
    /// </summary>
    [PlanFileMeaning("the style the image was made with; absent for an ordinary file")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public StyleStamp? StyleStamp { get; set; }

    /// <summary>
    /// The path when there is one, else the number. Number 7 gives "MEDIA-0007", and because D4
    /// only pads, 12345 gives "MEDIA-12345". The owner's own row, whose RelativePath is empty,
    /// always takes the numbered form, and so does a whitespace-only path.
    /// </summary>
    protected override Func<string> FriendlyIDFunc =>
        () => string.IsNullOrWhiteSpace(RelativePath)
            ? $"MEDIA-{Number:D4}"
            : RelativePath;

    /// <summary>
    /// Public parameterless constructor, through which System.Text.Json creates a row before
    /// filling its settable properties. Take and StyleStamp stay null when the plan file leaves
    /// them out, and they are left out again when written as null, so an ordinary file's row
    /// carries neither key.
    /// </summary>
    public MediaItem()
    {
    }
}
