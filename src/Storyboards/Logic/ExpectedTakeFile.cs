using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// Picks the number and file name for a new take on one target. Each search stops after
/// MostTakesTried numbers, so a folder where every name is taken cannot loop forever.
/// </summary>
public static class ExpectedTakeFile
{
    /// <summary>
    /// Takes 1, 2 and 5 give a next number of 6, because gaps are never filled. A target with no
    /// take gives 1, since the maximum of an empty sequence defaults to 0.
    /// </summary>
    private const int MostTakesTried = 1000;

    /// <summary>
    /// The number of the next take on this target, reset to one when the
    /// target has no take yet.
    /// </summary>
    public static int NextNumber(TakeTarget target, IEnumerable<MediaItem> rows) =>
            rows.Where(row => row.Take?.Target == target)
                    .Select(row => row.Take!.Number)
                    .DefaultIfEmpty()
                    .Max() + 1;

    /// <summary>
    /// The name suggested for the next take: the recorded reservation when there
    /// is one, else the lowest numbered file not yet on disk.
    /// </summary>
    public static string? Name(
            Storyboard storyboard,
            TakeTarget target,
            IEnumerable<MediaItem> rows,
            Func<string, bool> fileExists)
    {
        var reserved = NextStepMarks.Find(storyboard, target);
        // Unlike Reserve, the recorded name is returned even when its file already exists.
        if (reserved?.ExpectedFileName is { Length: > 0 } name)
            return name;

        var number = NextNumber(target, rows);
        // A null candidate means no name can be formed, and it is returned at once. Once every
        // tried name exists, the name for the number after the last one tried is returned without
        // a check.
        for (var tried = 0; tried < MostTakesTried; tried++, number++)
        {
            var candidate = TakeFileNames.Expected(storyboard, target, number);
            if (candidate is null || !fileExists(TakeFileNames.StorePath(storyboard, candidate)))
                return candidate;
        }
        return TakeFileNames.Expected(storyboard, target, number);
    }

    /// <summary>
    /// The take number and file name a new take should use: the number a
    /// pending step was told to save as when its file is still free, else the
    /// first of the next numbers whose file is free. Null when no free name
    /// is found.
    /// </summary>
    public static ReservedTake? Reserve(
            Storyboard storyboard,
            TakeTarget target,
            IEnumerable<MediaItem> rows,
            Func<string, bool> isTaken)
    {
        var first = NextNumber(target, rows);
        var reserved = NextStepMarks.Find(storyboard, target);
        // The reserved name is kept only when its file is free and it equals, case ignored, the
        // name of one of the next MostTakesTried numbers. Otherwise the first free number wins.
        if (reserved?.ExpectedFileName is { Length: > 0 } name
            && !isTaken(TakeFileNames.StorePath(storyboard, name)))
        {
            for (var offset = 0; offset < MostTakesTried; offset++)
            {
                var candidate = TakeFileNames.Expected(storyboard, target, first + offset);
                if (string.Equals(candidate, name, StringComparison.OrdinalIgnoreCase))
                    return new ReservedTake(first + offset, name);
            }
        }
        for (var offset = 0; offset < MostTakesTried; offset++)
        {
            var candidate = TakeFileNames.Expected(storyboard, target, first + offset);
            if (candidate is null)
                return null;
            if (!isTaken(TakeFileNames.StorePath(storyboard, candidate)))
                return new ReservedTake(first + offset, candidate);
        }
        return null;
    }

    /// <summary>
    /// The imported file, not yet a take nor linked anywhere, already saved as
    /// the take this step is expecting: the name the step's mark recorded, else
    /// the next number's name.
    /// </summary>
    public static MediaItem? Match(Storyboard storyboard, TakeTarget target, IReadOnlyList<MediaItem> rows)
    {
        var expected = NextStepMarks.Find(storyboard, target)?.ExpectedFileName is { Length: > 0 } name
                ? name
                : TakeFileNames.Expected(storyboard, target, NextNumber(target, rows));
        if (expected is null)
            return null;

        // Stems are compared without their extensions, case ignored. A file saved with any
        // extension of the right kind still matches.
        var expectedStem = TakeFileNames.StorePath(storyboard, WithoutExtension(expected));
        var linked = TakeTargets.LinkedAnywhere(storyboard);
        var kind = TakeFileNames.KindOf(target.Kind);
        // When several files match, the first in row order is taken.
        return rows.FirstOrDefault(row =>
                row.Take is null
                        && !row.IsMissing
                        && !linked.Contains(row._id)
                        && TELTATRO.FilesContext.Core.Files.FileKindByExtension.Of(row.RelativePath) == kind
                        && string.Equals(WithoutExtension(row.RelativePath), expectedStem, StringComparison.OrdinalIgnoreCase));
    }

    private static string WithoutExtension(string path)
    {
        var slash = path.Replace('\\', '/');
        var dot = slash.LastIndexOf('.');
        // Only a dot after the last separator counts, so "dir.v2\take" becomes "dir.v2/take" and
        // keeps its whole stem.
        return dot > slash.LastIndexOf('/') ? slash[..dot] : slash;
    }
}
