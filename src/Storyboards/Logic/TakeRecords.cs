using System.Collections.Generic;
using System.Linq;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// The take record a fresh attach opens for a card: its number, and the lineage
/// stamped from the reference the starting point was copied with.
/// </summary>
public static class TakeRecords
{
    /// <summary>
    /// The record for the row the reader is linking as their own take now: the next
    /// number for the target, the marked copy's lineage when the prompt was copied and
    /// the card still holds the source it was copied with, and the storyboard's own
    /// lineage for the target otherwise.
    /// </summary>
    public static MediaTake Linked(
        Storyboard storyboard,
        TakeTarget target,
        IEnumerable<MediaItem> rows)
    {
        var mark = NextStepMarks.Find(storyboard, target);
        // With no mark, or a mark whose prompt was never copied, the lineage is rebuilt from the
        // storyboard. The && short-circuit means CopiedWith is only read on a non-null mark.
        var sources = mark?.PromptCopiedAt != null
            && HoldsTheSource(storyboard, target, mark.CopiedWith)
                ? mark.CopiedWith
                : TakeSources.Of(storyboard, target);
        // ToList gives the take its own list rather than sharing the mark's or the builder's.
        return new MediaTake(target, ExpectedTakeFile.NextNumber(target, rows), "", sources.ToList());
    }

    /// <summary>
    /// True unless the target is a start image whose card records a source it was made
    /// from and none of the copied sources names that source's subject.
    /// </summary>
    private static bool HoldsTheSource(Storyboard storyboard, TakeTarget target, IReadOnlyList<TakeSource> copiedWith)
    {
        if (target.Kind != TakeTargetKind.StartImage)
        {
            return true;
        }

        var keyframe = storyboard.Keyframes.FirstOrDefault(candidate => candidate._id == target.SubjectID);
        if (keyframe != null)
        {
            var own = KeyframeMadeFrom.SourceOf(storyboard, keyframe);
            if (own != null)
            {
                // The copy counts as stale when the card has since been made from another subject.
                return copiedWith.Any(entry => entry.SubjectID == own.SubjectID);
            }
        }
        return true;
    }
}
