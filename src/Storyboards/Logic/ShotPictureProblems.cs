using System;
using System.Collections.Generic;
using System.Linq;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>A shot card's picture that needs a fix: a picture in the wrong place, or a file that left the disk.</summary>
/// <param name="Card">The shot card whose picture needs the fix.</param>
/// <param name="Kind">What is wrong with the picture.</param>
/// <param name="Picture">The media item the card points at.</param>
/// <param name="Matches">
/// Files on disk of the same kind and owner with the same file name as a missing picture, for the
/// user to relink to; empty when none match.
/// </param>
public sealed record ShotPictureProblem(
    Keyframe Card,
    ShotPictureProblemKind Kind,
    MediaItem Picture,
    IReadOnlyList<MediaItem> Matches);

/// <summary>The fixes a shot card can still need, in storyboard order.</summary>
public static class ShotPictureProblems
{
    /// <summary>What is wrong with the storyboard's shot card pictures.</summary>
    public static IReadOnlyList<ShotPictureProblem> Of(Storyboard storyboard, IReadOnlyDictionary<Guid, MediaItem> rows)
    {
        // The lookup passed in accepts an id only when its row exists and is not missing.
        var problems = new List<ShotPictureProblem>();
        // Cards whose first frame is reported as being in the wrong place.
        var folderOutside = SuppliedFileStills.Candidates(storyboard, id => rows.TryGetValue(id, out var row) && !row.IsMissing)
            .Select(card => card._id)
            .ToHashSet();
        // Ordering by Sequence puts problems in storyboard order, with each card's wrong-place
        // entry before its missing ones.
        foreach (var card in storyboard.Keyframes.OrderBy(card => card.Sequence))
        {
            if (folderOutside.Contains(card._id))
                problems.Add(new ShotPictureProblem(card, ShotPictureProblemKind.WrongPlace, rows[card.ImageMediaItemID.Value], Array.Empty<MediaItem>()));

            // Unset ids are skipped. Distinct reports a picture once per card even when it fills
            // more than one slot, such as start and end frame.
            foreach (var id in new[] { card.ImageMediaItemID, card.EndImageMediaItemID, card.AssetMediaItemID }
                         .Where(id => id.HasValue).Select(id => id!.Value).Distinct())
            {
                // Ids with no row are skipped; only rows flagged as missing are reported.
                if (!rows.TryGetValue(id, out var row) || !row.IsMissing) continue;
                problems.Add(new ShotPictureProblem(card, ShotPictureProblemKind.Missing, row, MatchesFor(row, rows.Values)));
            }
        }
        return problems;
    }

    /// <summary>The file name of a media item's relative path ("images/a.png" → "a.png").</summary>
    public static string FileNameOf(string relativePath)
    {
        // With no slash, LastIndexOf gives -1, so the whole path is kept ("a.png" → "a.png"). Only
        // '/' is treated as a separator.
        var at = relativePath.LastIndexOf('/') + 1;
        return relativePath[at..];
    }

    /// <summary>
    /// Files on disk of the same kind and owner whose name matches the missing one
    /// (case-insensitively), sorted by path, so the user can pick the real one.
    /// </summary>
    private static IReadOnlyList<MediaItem> MatchesFor(MediaItem missing, IEnumerable<MediaItem> rows)
    {
        // The missing row itself and other missing rows are never offered, and neither are files
        // of another kind or owner.
        var name = FileNameOf(missing.RelativePath);
        return rows
            .Where(row => row._id != missing._id
                && !row.IsMissing
                && row.Kind == missing.Kind
                && row.OwnerKind == missing.OwnerKind
                && row.OwnerID == missing.OwnerID
                && string.Equals(FileNameOf(row.RelativePath), name, StringComparison.OrdinalIgnoreCase))
            .OrderBy(row => row.RelativePath, StringComparer.OrdinalIgnoreCase)
            .ToList();
    }
}
