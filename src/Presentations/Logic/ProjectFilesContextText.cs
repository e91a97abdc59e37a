/*
 * Builds the Markdown sections about the plan files that PresentationContextText.Compose appends
 * when the project folder could be read: the folder layout with each record's keys and the editing
 * rules, the media list, and the problems found in the plan. Each public method reads one
 * ProjectFilesContext and returns one section as a string. Media and NeedFixing return an empty
 * string when their list is empty, and Compose's block appender then adds nothing for them, not
 * even a heading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TELTATRO.Data.Core;
using TELTATRO.VideoProducerContext.Core.Domain.Presentations.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Presentations.Logic;

/// <summary>The project's plan files, spelled out for the agent: the folder, the records and the rules for editing them, the media
/// that can be used, and the problems the app found in the plan.</summary>
public static class ProjectFilesContextText
{
    /// <summary>
    /// The section is fixed rule text with three values from the context spliced in: the folder
    /// path, the record key tables and the media folder. The key tables come before the rules
    /// because the rule on enum names says to write them "as listed above".
    /// </summary>
    public static string PlanFiles(ProjectFilesContext files)
    {
        var text = new StringBuilder("## Plan files\n\n");
        text.Append("The plan is in the project folder: ").Append(files.Folder).Append('\n');
        // The doubled backslashes are C# escapes, so the agent reads `cards\<id>.json` and
        // `media\<id>.json` with a single backslash.
        text.Append("- One card per file, `cards\\<id>.json`, named by the card's `_id`. `cardOrder` in `storyboard.json` lists the card ids in shot order.\n");
        text.Append("- `storyboard.json` holds the base prompt, character sheets, outfits, props with their states, locations with their views, scenes, next-step marks and `cardOrder`.\n");
        text.Append("- `presentation.json` holds the brief and the steps. `media\\<id>.json` is the app's row for one media file.\n\n");
        AppendKeys(text, files.RecordKeys);
        text.Append("Rules. The app rejects or ignores whatever breaks them:\n");
        text.Append("- Never change an existing `_id`. Never change `contentRootPath` in `presentation.json`: it links this computer to the media folder.\n");
        text.Append("- Ids are GUIDs in quotes. To link an existing record, copy its id from this file. To add a record, mint a new id with a tool and paste it: PowerShell `[guid]::NewGuid().ToString()`, ");
        text.Append("Node `node -e \"console.log(require('crypto').randomUUID())\"`, Python `python -c \"import uuid;print(uuid.uuid4())\"`. Never invent or alter the digits yourself, and never reuse the id of another record. Leave `friendlyID` out: the app makes it.\n");
        text.Append("- Write enum names exactly as listed above.\n");
        text.Append("- Keep every key you do not mean to change as it is.\n");
        text.Append("- To add a card, write `cards\\<new id>.json` with `_id` equal to the file name (every other key may be left out), then add the same id to `cardOrder` where you want it, in that order. Do not write `sequence` or `storyboardID`.\n");
        text.Append("- To add a character sheet, outfit, prop, prop state, location, view, scene, mark or step, add an object with a new `_id` to its list. A prop is a recurring object: never keep one as a character sheet, an outfit or a location view.\n");
        text.Append("- To remove a card, delete `cards\\<id>.json`, then remove its id from `cardOrder`. Nothing else refers to a card except another card's `madeFromKeyframeID`: leave that as it is, and the shot made from the removed card shows that its source is gone.\n");
        // The nested bullets under this rule name, for each kind of record, the card keys that
        // point at it, so that removing the record leaves no link to be reported under "Files that
        // need fixing".
        text.Append("- Removing a record also means fixing what links it; whatever you miss is listed under \"Files that need fixing\" on your next turn:\n");
        text.Append("  - A character sheet: in every card, remove the `characters` element whose `characterSheetID` is its id.\n");
        text.Append("  - An outfit: in every card, set `characterVariantID` to null where it was that outfit.\n");
        text.Append("  - A prop (its states go with it): in every card, remove the `props` element whose `propID` is its id.\n");
        text.Append("  - A prop state: in every card, set `propStateID` to null where it was that state; the shot shows the prop's main look.\n");
        text.Append("  - A location (its views go with it): in every card with its `locationID`, set `locationID` and `locationViewID` to null.\n");
        text.Append("  - A view: in every card with its `locationViewID`, set `locationViewID` to null; the shot falls back to the location's main image.\n");
        text.Append("  - A scene or a step: nothing links it. Cards keep their `sceneNumber`.\n");
        // This rule runs over five Append calls and ends only with the line break after the
        // example. The four backdrop endings are spliced in, each in backticks and joined by "; ",
        // so the agent sees the exact patterns to find and rewrite.
        text.Append("- To replace a location's main view with view V: copy V's `mediaItemID` to the location's `referenceMediaItemID`, and V's `lighting` and `mood` to the location's where V's are not blank. ");
        text.Append("Give every other view that has a blank `lighting` or `mood` the old main's value, or the base prompt's when the old main's was blank and V's was not. ");
        text.Append("Leave `backdropPrompt` as it is, except an ending the app wrote from the old lighting and mood, which you rewrite from the new lighting and mood in the same pattern. The endings are: ");
        text.Append(String.Join("; ", BackdropEndingForms().Select(form => "`" + form + "`"))).Append(". ");
        text.Append("Then remove V as above; cards that pointed at V now show the new main. ").Append(LocationMainReplaceExample.Text).Append('\n');
        text.Append("- To add media, copy the file into this folder (or a subfolder); the app writes its media row and lists it under `## Media` on your next turn. Link media by the id from `## Media`.\n");
        text.Append("- An image you make yourself with the generate-image skill, or one you copy in while importing a worksheet, is where you write the media row yourself, because its id must exist in the same turn: write `media\\<new id>.json` first, then save the image, then set the slot key to that id. ");
        // A blank MediaFolder gives the plain phrase. Otherwise the folder is named as the path's
        // first part, so with MediaFolder "media" the agent reads "`media/` then the image's
        // path", which is the prefix RelativeTo strips in the media list.
        text.Append("The row holds `_id`, `relativePath` (").Append(String.IsNullOrWhiteSpace(files.MediaFolder) ? "the image's path inside this folder" : "`" + files.MediaFolder + "/` then the image's path inside this folder").Append(", forward slashes) and, for a take, `take`; the app fills in the rest. ");
        text.Append("The app keeps a row whose image arrives after it and does not add a second row for the same path. If the image cannot be made, delete the row you wrote.\n");
        text.Append("- ").Append(AllowedDeletions).Append('\n');
        text.Append("- Change a card, `storyboard.json` or `presentation.json` with Read, then Edit (a change) or Write (the whole file), one file at a time, and Read it back after. Many cards means many Edits.\n");
        // This rule spans two Appends. It prefers Edit to Write because Edit replaces only the
        // matched text, so a change that another chat made elsewhere in the file survives.
        text.Append("- Other chats with you may be editing this folder at the same time. Read a file right before you change it; prefer Edit to Write for a change to an existing file, so a change made meanwhile is not overwritten; ");
        text.Append("if an Edit fails because the text moved, Read the file again and redo the change from what it now holds. An image you make is saved under the name you were given for it, never one you choose.\n");
        // The last rule has no trailing line break; Compose's AppendBlock puts "\n\n" before the
        // next section.
        text.Append("- Changing many cards with a script is fine, following the house rules on scripts. Read every changed card back after.");
        return text.ToString();
    }
    /// <summary>The endings the app writes on a view's backdrop prompt, one for each of lighting and mood being given or blank.</summary>
    private static IEnumerable<string> BackdropEndingForms()
    {
        // Each placeholder is passed both given and blank, which covers all four combinations, so
        // the agent has a pattern for whichever ending ClosingLine produced for a view.
        return new[]
        {
            LocationPrompt.ClosingLine("<old lighting>", "<old mood>"),
            LocationPrompt.ClosingLine("<old lighting>", ""),
            LocationPrompt.ClosingLine("", "<old mood>"),
            LocationPrompt.ClosingLine("", ""),
        };
    }

    /// <summary>Each file's keys, as the app writes them, so the agent copies the layout instead of guessing it, with an example where
    /// the record has one.</summary>
    private static void AppendKeys(StringBuilder text, IReadOnlyList<PlanFileRecordKeys> records)
    {
        // With no records, not even the "Keys, by file" heading is written, and the rules follow
        // the file list directly.
        if (records.Count == 0)
            return;
        text.Append("Keys, by file. A key left out takes its default:\n\n");
        foreach (var record in records)
        {
            text.Append("**").Append(record.Heading).Append("**\n");
            // Keys the agent may write come first, one bullet each giving name, type and meaning;
            // keys the app sets are gathered into a single line after them.
            foreach (var key in record.Keys.Where(key => !key.SetByApp))
                text.Append("- `").Append(key.Name).Append("` (").Append(key.Type).Append("): ").Append(key.Meaning).Append('\n');
            // For a record whose keys A and B are set by the app, this yields "- Set by the app,
            // keep as is: `A`, `B`"; when there are none, the line is left out.
            var setByApp = record.Keys.Where(key => key.SetByApp).Select(key => "`" + key.Name + "`").ToList();
            if (setByApp.Count > 0)
                text.Append(SetByAppPrefix).Append(String.Join(", ", setByApp)).Append('\n');
            // An empty example adds nothing; otherwise the example goes inside a json code fence
            // after a one-line note.
            if (record.Example.Length > 0)
                text.Append("\nAs the app writes it (the ids are placeholders):\n\n```json\n").Append(record.Example).Append("```\n");
            text.Append('\n');
        }
    }

    /// <summary>
    /// Appended whole as one bullet of the PlanFiles rules; it allows only two deletions: a card
    /// file together with its `cardOrder` entry, and a media file the person asked to remove.
    /// </summary>
    public const string AllowedDeletions =
        "Delete or rename only what the app itself deletes: a card file under `cards\\` when its id is also removed from `cardOrder`, "
        + "and a media file the person asked you to remove. Never delete or rename anything else; other tools and the Dropbox sync see the same folders.";

    public const string SetByAppPrefix = "- Set by the app, keep as is: ";

    /// <summary>The project's media, by id and relative path, so shots can be linked to files by id. One line per file, its caption in brackets.</summary>
    public static string Media(ProjectFilesContext files)
    {
        // The empty string makes Compose skip the section instead of printing a bare heading.
        if (files.Media.Count == 0)
            return "";
        // Sorting uses the full relative path, ignoring case, before the media folder prefix is
        // cut off. With MediaFolder "media", an item at "media/shots/a.png" captioned " wide "
        // gives "<id> shots/a.png (wide)"; a blank caption drops the brackets.
        var lines = files.Media.OrderBy(item => item.RelativePath, StringComparer.OrdinalIgnoreCase)
            .Select(item => $"{item._id:D} {RelativeTo(files.MediaFolder, item.RelativePath)}" + (String.IsNullOrWhiteSpace(item.Caption) ? "" : " (" + item.Caption.Trim() + ")"));
        return "## Media\n\n" + String.Join("\n", lines);
    }

    /// <summary>A path relative to the media folder, or the path as it is when it is outside that folder.</summary>
    private static string RelativeTo(string folder, string relativePath)
    {
        // The prefix must be the folder followed by a slash, compared ignoring case. With folder
        // "media", "Media/a.png" becomes "a.png", while "other/a.png" and a bare "media" come back
        // unchanged. An empty folder makes the prefix "/", so ordinary relative paths are left as
        // they are.
        if (!relativePath.StartsWith(folder + "/", StringComparison.OrdinalIgnoreCase))
            return relativePath;
        return relativePath[(folder.Length + 1)..];
    }

    /// <summary>Every problem in the plan, with what the agent should do about it, or nothing when there are none.</summary>
    public static string NeedFixing(ProjectFilesContext files)
    {
        if (files.Problems.Count == 0)
            return "";
        // Each problem becomes one bullet: the file, the app's message, the parser's detail when
        // there is one, and then the fix for its kind. For an Unreadable problem, the bullet ends
        // "The parser said: <detail> Make the file valid JSON again and change nothing else in
        // it."
        var lines = files.Problems.Select(problem => $"- `{problem.FileForPeople}`: {problem.Message}"
            + (String.IsNullOrWhiteSpace(problem.Detail) ? "" : " The parser said: " + problem.Detail)
            + " " + ExpectedFix(problem.Kind));
        return "## Files that need fixing\n\nThe app checked the plan files and found these:\n" + String.Join("\n", lines);
    }

    /// <summary>
    /// This throws for a kind that has no case. NeedFixing calls it inside a lazy Select, so the
    /// exception surfaces when String.Join walks the lines, and the whole section fails rather than
    /// one bullet going without its fix.
    /// </summary>
    public static string ExpectedFix(ProjectFileProblemKind kind) => kind switch
    {
        ProjectFileProblemKind.Unreadable => "Make the file valid JSON again and change nothing else in it.",
        ProjectFileProblemKind.MergeConflict => "Remove the git conflict markers and keep the right side.",
        ProjectFileProblemKind.ValueIgnored => "Replace the value with one the app allows.",
        ProjectFileProblemKind.UnknownKey => "Move the value to the key the app knows, or remove the key.",
        ProjectFileProblemKind.FileNameMismatch => "Make `_id` equal the file name.",
        ProjectFileProblemKind.NotARecordFile => "Copy its values into the card file they belong to and leave this file for the person to remove.",
        ProjectFileProblemKind.DuplicateID => "Give the second one an `_id` of its own, a new GUID minted with a tool.",
        ProjectFileProblemKind.MissingID => "Add an `_id` of its own, a new GUID minted with a tool.",
        ProjectFileProblemKind.DeadLink => "Point the link at an id listed in this file, or set it to null.",
        _ => throw new ArgumentOutOfRangeException(nameof(kind), kind, "No expected fix is defined for this kind of problem.")
    };
}
