/*
 * Finds supplied-file keyframes whose still sits in the image slot and plans moving it to the
 * asset slot, turning the card's start-image takes into clip takes. MoveToLinkedFile does this for
 * chosen cards, and StrandedTakes finds cards that are already moved but whose takes still target
 * the start image. Both return the planned card and take changes without saving them.
 */
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic
{
    public static partial class SuppliedFileStills
    {
        public sealed record TakeChange(Guid MediaItemID, MediaTake Take);
        public sealed record Move(IReadOnlyList<Keyframe> Cards, IReadOnlyList<TakeChange> Takes);

        /// <summary>
        /// IsCandidate runs first, so the image ID is non-null when isOnDisk is called. Results are
        /// ordered by Sequence.
        /// </summary>
        public static IReadOnlyList<Keyframe> Candidates(Storyboard storyboard, Func<Guid, bool> isOnDisk)
            => storyboard.Keyframes
                .Where(card => IsCandidate(card) && isOnDisk(card.ImageMediaItemID!.Value))
                .OrderBy(card => card.Sequence)
                .ToList();

        public static Move MoveToLinkedFile(Storyboard storyboard, IEnumerable<Guid> cardIDs, IEnumerable<MediaItem> rows)
        {
            var rowList = rows.ToList();
            // Rows flagged missing are left out, so a card whose still row is missing, or is
            // absent from rows, is not moved.
            var onDisk = rowList.Where(row => !row.IsMissing).Select(row => row._id).ToHashSet();
            var wanted = cardIDs.ToHashSet();
            var cards = new List<Keyframe>();
            var takes = new List<TakeChange>();
            // Requested IDs that are not candidates are skipped without error, and duplicate IDs
            // collapse in the set.
            foreach (var card in Candidates(storyboard, onDisk.Contains).Where(card => wanted.Contains(card._id)))
            {
                var moved = card.Copy();
                moved.AssetMediaItemID = moved.ImageMediaItemID;
                moved.ImageMediaItemID = null;
                cards.Add(moved);
                // Takes are looked up by the original card's ID, which the copy shares.
                takes.AddRange(Retargeted(card._id, rowList));
            }
            return new Move(cards, takes);
        }

        /// <summary>
        /// Matches cards already moved, meaning the asset is set and the image is empty, whose
        /// asset row's take still targets the card's start image.
        /// </summary>
        public static IReadOnlyList<TakeChange> StrandedTakes(Storyboard storyboard, IEnumerable<MediaItem> rows)
        {
            var rowList = rows.ToList();
            return storyboard.Keyframes
                .Where(card => KeyframeMakings.Of(card) == KeyframeMaking.SuppliedFile
                    && card.ImageMediaItemID is null
                    && card.AssetMediaItemID is { } file
                    && rowList.FirstOrDefault(row => row._id == file)?.Take?.Target
                        == new TakeTarget(TakeTargetKind.StartImage, card._id))
                .SelectMany(card => Retargeted(card._id, rowList))
                .ToList();
        }

        /// <summary>A supplied-file card whose still sits in the image slot while the asset slot is empty.</summary>
        private static bool IsCandidate(Keyframe card)
            => KeyframeMakings.Of(card) == KeyframeMaking.SuppliedFile
                && card.ImageMediaItemID is not null
                && card.AssetMediaItemID is null;

        private static IEnumerable<TakeChange> Retargeted(Guid cardID, IReadOnlyList<MediaItem> rows)
        {
            var from = new TakeTarget(TakeTargetKind.StartImage, cardID);
            var to = new TakeTarget(TakeTargetKind.Clip, cardID);
            // New numbers follow the existing clip takes: if NextNumber returns 3, after is 2, so
            // start-image takes 1 and 2 become clip takes 3 and 4.
            var after = ExpectedTakeFile.NextNumber(to, rows) - 1;
            return rows.Where(row => row.Take?.Target == from)
                .Select(row => new TakeChange(row._id, row.Take! with { Target = to, Number = after + row.Take.Number }))
                .ToList();
        }
    }
}
