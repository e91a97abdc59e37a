using System;
using System.Collections.Generic;
using System.Linq;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Presentations.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Presentations.Logic;

/// <summary>What the quick actions send, in one module, so every chat sends the same words. Each one is a question or an
/// instruction, one turn long: the agent reads the plan files for the rest.</summary>
public static class PresentationQuickPrompts
{
    /// <summary>What the Steps tab sends: put the next step forward and hold it against its done-when.</summary>
    public static IReadOnlyList<string> ForSteps { get; } = new[]
    {
        "What is the next step, and is its done-when true yet?"
    };

    /// <summary>What a shot sends: the check against its sheets, or nothing when there is nothing on disk to check.</summary>
    public static IReadOnlyList<string> ForShot(Storyboard storyboard, Keyframe card, IEnumerable<MediaItem> media)
    {
        var check = CheckShotAgainstSheets(storyboard, card, media);
        if (check == null)
            return Array.Empty<string>();
        return new[] { check };
    }

    /// <summary>Asks the chat to compare a shot's start image with the character sheets and the style reference, naming each file,
    /// as advice only; or null when the start image, or every file to compare it with, is not on disk.</summary>
    public static string CheckShotAgainstSheets(
        Storyboard storyboard, Keyframe card, IEnumerable<MediaItem> media)
    {
        // The media is copied into a list once, because it is searched for the start image, each
        // sheet and the style reference.
        var existing = new List<MediaItem>(media);
        // Without the start image on disk there is nothing to check: null here makes ForShot
        // return an empty list.
        var start = ReferenceImageFiles.OnDisk(existing, card.ImageMediaItemID);
        if (start == null)
            return null;

        // Only the people the card names, each with the sheet or outfit the link picks.
        var references = card.NoOneOnScreen
            ? new List<string>()
            : card.Characters.Select(link => SheetFile(storyboard, link, existing)).OfType<string>().Distinct().ToList();

        // The style reference is looked up even when no one is on screen, so a shot with no people
        // can still be checked against it.
        var style = ReferenceImageFiles.OnDisk(existing, storyboard.BasePrompt.StyleReferenceMediaItemID);

        // Nothing on disk to hold the image against: do not send the chat down a path that has no file to open.
        if (references.Count == 0 && style == null)
            return null;

        // Character sheets come first and the style reference last, all joined with "; ".
        var against = new List<string>(references);
        if (style != null)
            against.Add("the style reference image " + ReferenceImageFiles.FileForPeople(style));
        return $"Open shot {card.ShotName()}'s start image {ReferenceImageFiles.FileForPeople(start)}, then compare it with {String.Join("; ", against)}. "
            + "List anything off-model: hair, face shape, clothes, accent colour, line style, colour level. "
            + "This check is advice only; change no files.";
    }

    /// <summary>The person's sheet, named with the outfit the link picks, and its file; or none when the sheet can't be found or its
    /// image is not on disk.</summary>
    private static string SheetFile(Storyboard storyboard, KeyframeCharacter link, List<MediaItem> media)
    {
        // A link to a sheet that is no longer on the storyboard gives null, which OfType<string>
        // then drops.
        var sheet = storyboard.CharacterSheets.FirstOrDefault(candidate => candidate._id == link.CharacterSheetID);
        if (sheet == null)
            return null;
        // A variant id that matches none of the sheet's outfits falls back to the sheet's own
        // reference image.
        var variant = link.CharacterVariantID is { } variantID
            ? sheet.Variants.FirstOrDefault(candidate => candidate._id == variantID)
            : null;

        // The outfit's image wins over the sheet's own reference image when the outfit has one.
        var file = ReferenceImageFiles.OnDisk(media, variant?.MediaItemID ?? sheet.ReferenceMediaItemID);
        if (file == null)
            return null;
        // Blank parts are dropped. Sheet "Pilot" with outfit "Flight suit" reads "the character
        // sheet for Pilot, Flight suit"; both blank reads "the character sheet".
        var name = String.Join(", ", new[] { sheet.Name.Trim(), variant?.Outfit.Trim() ?? "" }.Where(part => part.Length > 0));
        return (name.Length == 0 ? "the character sheet" : "the character sheet for " + name) + " " + ReferenceImageFiles.FileForPeople(file);
    }

    public const string NextStep = "What is the next step, and is its done-when true yet?";

    /// <summary>
    /// The prompt gives the card's id and its file name so the agent opens the right card file.
    /// </summary>
    public static string PlanShot(Keyframe card) =>
        $"Plan shot {card.ShotName()} (id {card._id:D}): fill in its characters, outfit, location and the start image prompt in its card file {CardFileNames.For(card._id)}.";

    public const string PlanShots =
        "Plan every shot that has no characters or location yet: fill in characters, outfit, location and the start image prompt in its card file.";

    /// <summary>
    /// Message is followed directly by " Fix it", so it should end with its own full stop.
    /// </summary>
    public static string FixFile(ProjectFileProblem problem) =>
        $"The file {problem.FileForPeople} could not be read by the app: {problem.Message} Fix it and change nothing else in it.";
}
