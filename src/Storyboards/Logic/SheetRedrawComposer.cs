using System;
using System.Collections.Generic;
using System.Linq;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// The redraw prompt for a character sheet ("Redraw the attached character sheet as a new person ..."):
/// the chosen source sheet is attached as the layout guide and the sheet's name and look describe the
/// new person. The fill-in lines are added when the sheet has no look yet. The prompt also carries the
/// storyboard's style paragraph, the accents and colour line, the negative, and a reference line naming
/// each attached picture's role, with the source sheet labelled as the sheet to redraw.
/// </summary>
public static class SheetRedrawComposer
{
    /// <summary>
    /// The role line this composer gives the sheet being redrawn (every other attachment keeps its
    /// own label).
    /// </summary>
    public const string SheetToRedrawLabel = "sheet to redraw";

    /// <summary>
    /// The saved character sheets a redraw could use as its source: every other sheet on its
    /// storyboard whose reference picture is a file on disk.
    /// </summary>
    public static IReadOnlyList<SheetSourceCandidate> Candidates(
        Storyboard storyboard, CharacterSheet sheet, IEnumerable<MediaItem> rows)
    {
        // Materialized once, because the list is searched again for every other sheet on the
        // storyboard.
        var files = rows.ToList();
        var candidates = new List<SheetSourceCandidate>();
        // The sheet being redrawn is left out, so it never appears as its own source.
        foreach (var other in storyboard.CharacterSheets.Where(s => s._id != sheet._id))
        {
            // Sheets for which OnDisk gives null are skipped and cannot be offered.
            var file = ReferenceImageFiles.OnDisk(files, other.ReferenceMediaItemID);
            if (file is not null)
                candidates.Add(new SheetSourceCandidate(other._id, file._id, ReferenceImageFiles.NameOf(file)));
        }
        // Empty when no other sheet has a reference picture on disk. IsTextOnly and
        // SheetSourceChoice.Saved both rely on this.
        return candidates;
    }

    /// <summary>
    /// Whether the drawer's pick is the fill-in line alone: neither a picked starter image nor any
    /// other sheet to use as a source exists.
    /// </summary>
    public static bool IsTextOnly(Storyboard storyboard, CharacterSheet sheet, IEnumerable<MediaItem> rows) =>
        sheet.StarterMediaItemID is null && Candidates(storyboard, sheet, rows).Count == 0;

    /// <summary>
    /// The full prompt for redrawing this sheet from its description, using the chosen source sheet
    /// as the layout guide.
    /// </summary>
    public static SheetRedrawPrompt Compose(
        Storyboard storyboard, CharacterSheet sheet, SheetSourceCandidate source,
        IEnumerable<MediaItem> rows, IReadOnlyList<string>? extraLines = null)
    {
        // Materialized once, because each PromptAttachment.For call looks through the same files.
        var files = rows.ToList();
        var attachments = new List<PromptAttachment>
        {
            // The source sheet, labelled as the sheet to redraw in the reference line.
            PromptAttachment.For(PromptAttachmentKind.Character, source.CharacterSheetID,
                OwnerName(storyboard, source), source.MediaItemID, files),
        };
        // The style reference is attached only when the base prompt names one. Whether it is on
        // disk is checked later, per attachment.
        if (storyboard.BasePrompt.StyleReferenceMediaItemID is { } styleReferenceID)
            attachments.Add(PromptAttachment.For(PromptAttachmentKind.StyleReference, storyboard._id,
                "style reference", styleReferenceID, files));

        var name = sheet.Name.Trim();
        // Trailing periods are dropped because the sentence adds its own. For example, "red coat."
        // becomes "red coat", so the line ends "red coat." rather than "red coat..".
        var look = sheet.Look.Trim().TrimEnd('.');
        // Name "Ana" with look "red coat" gives "Ana: red coat". Either part alone is used as it
        // stands. When both are empty the result is empty and the short opening sentence is used.
        var identity = name.Length == 0 ? look : look.Length == 0 ? name : $"{name}: {look}";
        var paragraphs = new List<string>
        {
            (identity.Length == 0 ? "Redraw the attached character sheet as a new person."
                : $"Redraw the attached character sheet as a new person: {identity}.")
            + " Keep its three panels, poses, framing, drawing style, line weight, colour level and"
            + " plain gray background exactly; change only the person.",
            // Empty when the sheet already has a look.
            look.Length == 0 ? string.Join("\n", CharacterSheetPrompt.FillInLines("[clothes]")) : "",
            PromptLines.Extra(extraLines),
            BasePromptStyle.Paragraph(storyboard.BasePrompt,
                attachments.Any(attachment => attachment.Kind == PromptAttachmentKind.StyleReference && attachment.IsOnDisk)),
            string.Join("\n",
                (new[] { CharacterAccents.Sentence(sheet), ColourRules.LineFor(storyboard) })
                .Where(line => line.Length > 0)),
        };
        // The negative comes after the accents and colour line and before the reference line.
        PromptLines.Add(paragraphs, "Negative", storyboard.BasePrompt.Negative);
        // Only attachments on disk are named. Every Character attachment is relabelled, and here
        // the source sheet is the only one.
        paragraphs.Add(ReferenceImageLine.Of(attachments
            .Where(attachment => attachment.IsOnDisk)
            .Select(attachment => new ReferenceImageName(attachment.FileName,
                attachment.Kind == PromptAttachmentKind.Character ? SheetToRedrawLabel : attachment.Label))
            .ToList()));

        // Blank paragraphs, such as the empty fill-in slot or absent extra lines, are dropped so
        // no empty gaps appear between the remaining paragraphs.
        return new SheetRedrawPrompt(string.Join("\n\n", paragraphs
            .Where(paragraph => !string.IsNullOrWhiteSpace(paragraph)).Select(paragraph => paragraph.Trim())), attachments);
    }

    /// <summary>The name of the sheet a source points at, for the reference line.</summary>
    private static string OwnerName(Storyboard storyboard, SheetSourceCandidate source) =>
        storyboard.CharacterSheets.FirstOrDefault(other => other._id == source.CharacterSheetID)?.Name.Trim() ?? "";
}

/// <summary>A redraw's finished prompt and the pictures it attaches.</summary>
/// <param name="Text">The prompt to paste.</param>
/// <param name="Attachments">The pictures to attach, first is the source sheet.</param>
public record SheetRedrawPrompt(string Text, IReadOnlyList<PromptAttachment> Attachments);

/// <summary>A saved character sheet that can serve as a redraw's source.</summary>
/// <param name="CharacterSheetID">The sheet itself.</param>
/// <param name="MediaItemID">Its reference picture.</param>
/// <param name="FileName">The picture's file name, for the drawer's picker.</param>
public record SheetSourceCandidate(Guid CharacterSheetID, Guid MediaItemID, string FileName);
