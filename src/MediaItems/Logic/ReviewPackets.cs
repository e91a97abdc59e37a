using System.Text.RegularExpressions;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Presentations.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Logic;

/// <summary>
/// What a take is reviewed against, read off the film: the shot's keyframe, the media record the take wrote, the
/// neighbouring shots, and the keyframe's own reference pictures.
/// </summary>
public static class ReviewPackets
{
    /// <summary>
    /// Matches "lock off" or "locked off", joined by a space or a hyphen, in any case. The word
    /// boundary keeps "blocked off" from matching.
    /// </summary>
    private static readonly Regex LockedOffWords = new(@"\block(?:ed)?[- ]off\b",
        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

    /// <summary>The packet of the given take, whose file (or frame sheet) the caller has read and names the review of.</summary>
    /// <exception cref="ArgumentException">The target is not one a take is reviewed for.</exception>
    /// <exception cref="InvalidOperationException">The shot, or the take's file, is missing.</exception>
    public static ReviewPacket For(Storyboard storyboard, MediaTake take, IReadOnlyList<MediaItem> media)
    {
        // Only a start image or a clip is reviewed; any other target throws before the storyboard
        // is read.
        var kind = take.Target.Kind switch
        {
            TakeTargetKind.StartImage => ReviewSubjectKind.StartFrame,
            TakeTargetKind.Clip => ReviewSubjectKind.Draft,
            _ => throw new ArgumentException(
                $"A {take.Target.Kind} take is not reviewed: only a start image or a clip is.", nameof(take)),
        };

        var keyframe = storyboard.Keyframes.FirstOrDefault(card => card._id == take.Target.SubjectID)
            ?? throw new InvalidOperationException("The take's shot is not on the storyboard.");
        // The record is found by target and take number together, and the first match is the one
        // used.
        var subject = media.FirstOrDefault(item => item.Take is { } candidate && candidate.Target == take.Target
            && candidate.Number == take.Number)
            ?? throw new InvalidOperationException("The take's file is not in the media list.");
        // A packet is never built around a subject file that is not on the disk.
        if (subject.IsMissing)
        {
            throw new InvalidOperationException("The take's file is missing from the disk.");
        }

        var (before, after) = KeyframeNeighbours.Of(storyboard, keyframe);
        return new ReviewPacket(
            kind,
            subject.RelativePath,
            new[] { before, after }.OfType<Keyframe>().Select(card => PathOf(media, card.ImageMediaItemID)).OfType<string>().ToList(),
            References(storyboard, keyframe, media),
            storyboard.BasePrompt.Style.Trim(),
            ColourRules.LineFor(storyboard),
            IsLockedOff(storyboard, keyframe),
            null);
    }

    /// <summary>Locked off according to the keyframe's camera line, falling back to the film's own when it holds none.</summary>
    private static bool IsLockedOff(Storyboard storyboard, Keyframe keyframe)
    {
        // A camera line of white space alone counts as empty and falls back to the film's.
        var movement = keyframe.CameraMovement.Trim().Length > 0
            ? keyframe.CameraMovement
            : storyboard.BasePrompt.CameraControl.Movement;
        return LockedOffWords.IsMatch(movement);
    }

    /// <summary>The keyframe's reference pictures, characters first, the location's last.</summary>
    private static List<ReviewReference> References(Storyboard storyboard, Keyframe keyframe, IReadOnlyList<MediaItem> media)
    {
        var ids = new List<(ReviewReferenceKind Kind, Guid MediaItemID)>();
        if (!keyframe.NoOneOnScreen)
        {
            ids.AddRange(KeyframeReferenceImages.CharacterImages(storyboard, keyframe)
                .Select(image => (ReviewReferenceKind.Character, image.MediaItemID)));
        }

        ids.AddRange(KeyframeReferenceImages.PropImagesByProp(storyboard, keyframe)
            .Select(entry => (ReviewReferenceKind.Prop, entry.Image.MediaItemID)));
        var location = KeyframeLocation.LocationOf(storyboard, keyframe);
        var view = KeyframeLocation.ViewOf(storyboard, keyframe);
        // When the keyframe has a view, the view's picture is used instead of the location's. A
        // view with no picture gives no location reference at all.
        if (location is not null && (view is null ? location.ReferenceMediaItemID : view.MediaItemID) is { } locationID)
        {
            ids.Add((ReviewReferenceKind.Location, locationID));
        }

        // References with no picture, or with a file missing from the disk, are dropped; the rest
        // keep their order.
        return ids
            .Select(entry => PathOf(media, entry.MediaItemID) is { } path ? new ReviewReference(entry.Kind, path) : null)
            .OfType<ReviewReference>()
            .ToList();
    }

    /// <summary>The picture the id names, or none when it holds no picture or the file is missing from the disk.</summary>
    private static string? PathOf(IReadOnlyList<MediaItem> media, Guid? mediaItemID)
    {
        if (mediaItemID is not { } id)
        {
            return null;
        }

        var item = media.FirstOrDefault(candidate => candidate._id == id);
        return item is not null && !item.IsMissing ? item.RelativePath : null;
    }
}
