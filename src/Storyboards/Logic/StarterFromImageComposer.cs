/*
 * Turns another character sheet's image into the source for a new sheet's starter picture.
 * Candidates lists the other sheets' reference and starter images that resolve to a media row, and
 * IsTextOnly reports when the sheet has no starter and no candidate exists. Compose attaches one
 * chosen candidate, plus the storyboard's style reference when set, and writes the edit prompt
 * from the sheet's name and look, style, accents, colour rules and negatives.
 */
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

public static class StarterFromImageComposer
{
    public const string ImageToEditLabel = "image to edit";

    public static IReadOnlyList<StarterSourceCandidate> Candidates(Storyboard storyboard, CharacterSheet sheet, IEnumerable<MediaItem> rows)
    {
        var list = rows.ToList();
        // The sheet being built is excluded by id, so it can never be its own source.
        var others = storyboard.CharacterSheets.Where(other => other._id != sheet._id).ToList();

        // All reference images come before all starter images, so one other sheet can appear
        // twice, once per kind.
        return Of(others, StarterSourceKind.Sheet, other => other.ReferenceMediaItemID, list)
            .Concat(Of(others, StarterSourceKind.Starter, other => other.StarterMediaItemID, list))
            .ToList();
    }

    /// <summary>
    /// Nothing at all to build from: no starter and no other sheet's image on disk, so the picture
    /// can only be described.
    /// </summary>
    public static bool IsTextOnly(Storyboard storyboard, CharacterSheet sheet, IEnumerable<MediaItem> rows) =>
        !sheet.StarterMediaItemID.HasValue && Candidates(storyboard, sheet, rows).Count == 0;

    public static StarterFromImagePrompt Compose(Storyboard storyboard, CharacterSheet sheet, StarterSourceCandidate source, IEnumerable<MediaItem> rows)
    {
        var list = rows.ToList();
        var attachments = new List<PromptAttachment>
        {
            PromptAttachment.For(PromptAttachmentKind.Character, source.CharacterSheetID, OwnerName(storyboard, source), source.MediaItemID, list),
        };

        if (storyboard.BasePrompt.StyleReferenceMediaItemID is { } styleReferenceMediaItemID)
        {
            attachments.Add(PromptAttachment.For(PromptAttachmentKind.StyleReference, storyboard._id, "style reference", styleReferenceMediaItemID, list));
        }

        var name = sheet.Name.Trim();
        var traits = sheet.Look.Trim().TrimEnd('.');
        // The trailing period is trimmed first, so name Ada with look "tall, red coat." gives
        // "Ada: tall, red coat"; if either part is empty the other stands alone.
        var identity = name.Length == 0 ? traits : traits.Length == 0 ? name : $"{name}: {traits}";
        var intro = identity.Length == 0
            ? "Edit the attached image into a new person."
            : $"Edit the attached image into a new person: {identity}.";

        var paragraphs = new List<string>
        {
            $"{intro} Keep its drawing style, line weight, colour level and plain gray background exactly; change only the person.",
            traits.Length == 0 ? string.Join("\n", CharacterSheetPrompt.FillInLines("[clothes]")) : "",
            BasePromptStyle.Paragraph(storyboard.BasePrompt, attachments.Any(attachment => attachment.Kind == PromptAttachmentKind.StyleReference && attachment.IsOnDisk)),
            string.Join("\n", new[] { CharacterAccents.Sentence(sheet), ColourRules.LineFor(storyboard) }.Where(line => line.Length > 0)),
        };

        PromptLines.Add(paragraphs, "Negative", storyboard.BasePrompt.Negative);

        // Only on-disk attachments are named, and the character image gets the fixed edit label
        // instead of its owner's name.
        paragraphs.Add(ReferenceImageLine.Of(attachments
            .Where(attachment => attachment.IsOnDisk)
            .Select(attachment => new ReferenceImageName(attachment.FileName, attachment.Kind == PromptAttachmentKind.Character ? ImageToEditLabel : attachment.Label))
            .ToList()));

        return new StarterFromImagePrompt(
            string.Join("\n\n", paragraphs.Where(paragraph => !string.IsNullOrWhiteSpace(paragraph)).Select(paragraph => paragraph.Trim())),
            attachments);
    }

    /// <summary>
    /// Falls back to an empty name when the candidate's sheet is not in the storyboard.
    /// </summary>
    private static string OwnerName(Storyboard storyboard, StarterSourceCandidate source) =>
        storyboard.CharacterSheets.FirstOrDefault(other => other._id == source.CharacterSheetID)?.Name.Trim() ?? "";

    private static IEnumerable<StarterSourceCandidate> Of(List<CharacterSheet> others, StarterSourceKind kind, Func<CharacterSheet, Guid?> imageOf, List<MediaItem> rows)
    {
        foreach (var other in others)
        {
            // Only sheets for which a file comes back are yielded, with that file's id and name.
            var file = ReferenceImageFiles.OnDisk(rows, imageOf(other));
            if (file is not null)
            {
                yield return new StarterSourceCandidate(other._id, kind, file._id, ReferenceImageFiles.NameOf(file));
            }
        }
    }
}
