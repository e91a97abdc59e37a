using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// One fix up request as sent to an image editor: the prompt text and the
/// images sent with it, image one first. Image one is always the one being
/// fixed; a further image is the person's sheet.
/// </summary>
public record FixUpPrompt(
        string Text,
        IReadOnlyList<PromptAttachment> Attachments);

/// <summary>
/// The single request asked of an image editor for one fix up change. The
/// person's sheet goes with the request when a drawing drifted, the fixed
/// image goes first, and nothing asks the editor to rename or save anything.
/// </summary>
public static class FixUpPromptComposer
{
    public const string ImageToFixLabel = "The image to fix";

    /// <summary>
    /// Null when a person kind has no resolvable sheet, or when OtherFix, ChangeLighting or Relight
    /// text is blank after whitespace is collapsed.
    /// </summary>
    public static FixUpPrompt? Compose(
            Storyboard storyboard,
            FixUpChange change,
            Guid imageMediaItemID,
            IEnumerable<MediaItem> rows)
    {
        // Materialised once, because every attachment looks up the same rows.
        var mediaRows = rows.ToList();
        var person = PersonOf(storyboard, change);
        // Line breaks and runs of whitespace become single spaces, so the request reads as one
        // clause inside the sentence.
        var instruction = OneLine(change.Text);
        if ((change.Kind is FixUpKind.RedrawPerson or FixUpKind.ChangeExpression) && person is null)
            return null;
        if ((change.Kind is FixUpKind.OtherFix or FixUpKind.ChangeLighting or FixUpKind.Relight) && instruction.Length == 0)
            return null;

        var name = person is null ? "" : PersonName(person.Value.Sheet);
        var request = change.Kind switch
        {
            FixUpKind.RedrawPerson =>
                    $"redraw {name} to match the attached character sheet: same face, hair, build and clothes, same pose and place",
            FixUpKind.ChangeExpression =>
                    $"give {name} this expression: {instruction}",
            FixUpKind.ChangeLighting =>
                    $"the lighting: {instruction}",
            _ =>
                    instruction,
        };
        // The image being fixed is always attachment one. It carries no sheet ID.
        var attachments = new List<PromptAttachment>
        {
            PromptAttachment.For(
                    PromptAttachmentKind.EditedImage,
                    Guid.Empty,
                    ImageToFixLabel,
                    imageMediaItemID,
                    mediaRows),
        };
        // The variant's image is preferred over the sheet's reference. The sheet is not attached
        // when neither exists or when it is the image being fixed. Its label is the name and
        // outfit joined with a comma, leaving out blank parts.
        if (person is not null
            && (change.Kind is FixUpKind.RedrawPerson or FixUpKind.ChangeExpression)
            && (person.Value.Variant?.MediaItemID
                    ?? person.Value.Sheet.ReferenceMediaItemID) is { } sheetMediaItemID
            && sheetMediaItemID != imageMediaItemID)
            attachments.Add(PromptAttachment.For(
                    PromptAttachmentKind.Character,
                    person.Value.Sheet._id,
                    string.Join(", ", new[] { person.Value.Sheet.Name.Trim(), person.Value.Variant?.Outfit.Trim() ?? "" }
                            .Where(part => part.Length > 0)),
                    sheetMediaItemID,
                    mediaRows));
        // Trailing dots are trimmed so "warmer grade." ends as "Change only: warmer grade. Keep
        // everything…".
        return new(
                "Edit this image. Change only: " + request.TrimEnd('.')
                        + ". Keep everything else exactly as it is.",
                attachments);
    }

    private static (CharacterSheet Sheet, CharacterVariant? Variant)? PersonOf(
            Storyboard storyboard,
            FixUpChange change)
    {
        if (change.Person is not { } link)
            return null;
        var sheet = storyboard.CharacterSheets.FirstOrDefault(candidate => candidate._id == link.CharacterSheetID);
        // A sheet ID the storyboard no longer has counts as no person.
        if (sheet is null)
            return null;
        // An unknown variant ID leaves the sheet with no variant.
        var variant = link.CharacterVariantID is { } variantID
                ? sheet.Variants.FirstOrDefault(candidate => candidate._id == variantID)
                : null;
        return (sheet, variant);
    }

    private static string PersonName(CharacterSheet sheet) =>
            sheet.Name.Trim().Length > 0 ? sheet.Name.Trim() : "the character";

    private static string OneLine(string value) =>
            System.Text.RegularExpressions.Regex.Replace(value, @"\s+", " ").Trim();
}
