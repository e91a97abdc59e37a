// A full identifier for something under review: a take, or one reference in
// a reference-image set.

namespace TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;

/// <summary>
/// A full identifier for an individual media file — a single MP4 under a
/// shot's <c>.files</c> folder, a single PNG under
/// <c>Assets/ReferenceImages/&lt;attachment&gt;.files</c> — not just the
/// container key.
/// </summary>
public sealed record ReviewReference(ReviewReferenceKind Kind, string Path);
