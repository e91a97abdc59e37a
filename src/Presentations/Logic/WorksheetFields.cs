using System.Text;
using TELTATRO.VideoProducerContext.Core.Domain.Presentations.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Presentations.Logic;

/// <summary>
/// One labelled value in a worksheet, and the record and key it fills.
/// </summary>
/// <param name="Label">The <c>**Hook:**</c> label the worksheet uses, or — when the block takes no labels, as <c>## Images</c> does —
/// the hint the worksheet's own value is checked against.</param>
/// <param name="Record">The record the key belongs to.</param>
/// <param name="Key">The plan-file key the value is saved under.</param>
public sealed record WorksheetField(string Label, Type Record, string Key)
{
    /// <summary>True when the label is the heading's own content rather than a <c>**Label:**</c>.</summary>
    public bool IsInHeading => Label.StartsWith('<');
}

/// <summary>
/// The block-by-block table an agent needs to fill a <c>## Importing a worksheet</c> file — built from the
/// same <see cref="VideoPlannerWorksheet"/> the File-app panel parses, so the panel and every agent import
/// from one place and cannot drift apart.
/// </summary>
public static class WorksheetImportText
{
    /// <summary>The instruction heading, <c>## Importing a worksheet</c>, the smoke test checks the file carries.</summary>
    public const string Heading = "## " + VideoPlannerWorksheet.ImportingHeading;

    /// <summary>The reply label for shots whose named source label is on no shot.</summary>
    public const string SourcesNotFound = "sources not found";

    /// <summary>The reply label for shots whose made-from link closes a loop, or points at the shot itself.</summary>
    public const string LinksRefused = "links refused";

    /// <summary>The reply label for shots that name a prop, or a state of one, that no <c>## Props</c> block holds and that is not already on the storyboard.</summary>
    public const string PropsNotFound = "props not found";

    /// <summary>
    /// The rules and the worksheet-to-record table, as a file should carry them. Everything an agent needs
    /// to import a worksheet — the panel only parses the file. One worksheet block sets one record, found
    /// by its heading; a block with several of a record (<c>## Props</c>) sets one entry of it each. A
    /// shot's characters, props and location are named in the block and become links; a worksheet value is
    /// only ever filled where the key is blank, and a disagreement waits for the person's choice.
    /// </summary>
    public static string Rules
    {
        // Built anew on every read from VideoPlannerWorksheet, so a change to the worksheet's
        // blocks or labels shows up here with no edit to this text.
        get
        {
            // The text opens with Heading, the line the smoke test looks for. The two newlines
            // leave a blank line before the first paragraph.
            StringBuilder builder = new StringBuilder(Heading).Append("\n\n");

            builder.Append("A worksheet is a markdown file that starts with `").Append(VideoPlannerWorksheet.Title)
                .Append("`, filled in by a brainstorming chat. ");
            builder.Append("When the person gives you one, import it into this presentation's plan files, following the Plan files rules:\n");
            // Reading everything before writing anything is what lets the later rules tell a blank
            // key from one that disagrees with the worksheet.
            builder.Append("- Read the whole worksheet first, then `presentation.json`, `storyboard.json` and the cards, so you know what is already there.\n");
            // Characters, props and locations come first because a shot's links are their ids,
            // which do not exist until those records are written.
            builder.Append("- Each block in the worksheet finds its record as listed below, or adds a new record with a new id when none matches. Add characters, props and locations, with their outfits, states and views, before the scenes and the shots that name them.\n");
            builder.Append("- A blank value, or one such as \"TBD\", \"?\" or \"none\", changes nothing. Leave out the hints in brackets that the blank worksheet carries.\n");
            // A worksheet value never overwrites one already set. Keys that differ are left alone
            // and reported until the person chooses.
            builder.Append("- Fill a key that is blank or missing. Where a key already holds a different value, leave it as it is and list it in your reply: the record, what it holds, what the worksheet says. Change it only once the person says which to keep.\n");
            builder.Append("- Fit each value to its key: yes and no are true and false; a choice is the enum name listed under the keys (Screen recording is `ScreenRecording`, Behind figure is `BehindFigure`); a date is year-month-day; seconds and numbers are numbers.\n");
            builder.Append("- A shot's **Characters:** are the ids of the sheets with those names, each with the id of the outfit named in brackets, or null for none. Its **Location:** and **View:** are the ids of that location and of one of its views. A shot with no one on screen gets `noOneOnScreen` true and no characters.\n");
            // PropsNotFoundRule is shared with ToolRules, so both texts report missing props under
            // the same reply label, PropsNotFound.
            builder.Append("- A shot's **Props:** are the ids of the props with those names, each with the id of the state named in brackets, or null for the main look. ").Append(PropsNotFoundRule("leave the prop out of the shot")).Append('\n');
            builder.Append("- A new shot goes into `cardOrder` right after the shot that comes before it in the worksheet, or at the end when there is none. A matched shot keeps its place.\n");
            // With plan files nothing refuses a bad link, so the third argument tells the agent to
            // write none. In ToolRules the tool refuses it instead.
            builder.Append(MadeFromRule("set `madeFromKeyframeID` and `changeFromSource` on its card", "leave `madeFromKeyframeID` out of its card", "write nothing for that link"));
            builder.Append("- An image value (a key ending in `MediaItemID`) and each row of `## Images` name a file. Find it among the files attached to this chat, in a folder the person names, or in `## Media` by its file name. ");
            builder.Append("One already in `## Media`: link its id. Otherwise copy it, keeping its name, into a `worksheet` subfolder of this folder; write its media row first, as for an image you make yourself, with what the worksheet says it shows as `caption`; then set the slot key to that row's id. ");
            builder.Append("A row of `## Images` has no slot: copy the file and write its row only. A file you cannot find: leave the slot as it is and list the file in your reply.\n");
            builder.Append("- Save the worksheet as you were given it in the project folder, as `worksheets\\<today as year-month-day> worksheet.md`, so the brainstorm stays with the plan.\n");
            // The reply labels come from the constants, so the rules and the reply use the same
            // words. NotesHeading[3..] drops its first three characters and throws if it is
            // shorter than that.
            builder.Append("- Read back every file you changed. Then reply with what you added, what you filled, the differences waiting for the person's choice, the files you could not find, the ").Append(SourcesNotFound).Append(", the ").Append(PropsNotFound).Append(" and ").Append(LinksRefused).Append(" (each with its shot), and the worksheet's `").Append(VideoPlannerWorksheet.NotesHeading[3..]).Append("`.\n\n");

            builder.Append("Where each worksheet value goes: the block, the record it fills and how it is found, then each label and its key.\n");
            // One line per entry, in the order of VideoPlannerWorksheet.Entries.
            foreach (WorksheetEntry entry in VideoPlannerWorksheet.Entries)
            {
                builder.Append("- `").Append(entry.Heading).Append("`: ").Append(entry.Into).Append(", found by ").Append(entry.MatchedBy).Append(". ");
                // Fields are joined with "; ", giving for example "**A:** → `a`; **B:** → `b`".
                builder.Append(string.Join("; ", entry.Fields.Select(Mapping))).Append('\n');
            }

            // TrimEnd removes every trailing newline, so the text ends on the last table line and
            // the caller chooses what follows. With no entries it ends on the table's lead-in
            // sentence.
            return builder.ToString().TrimEnd('\n');
        }
    }

    /// <summary>
    /// The rules and the worksheet-to-record table, as the agent that has the storyboard tools should carry
    /// them — Codex and MCP. Everything an agent needs to import a worksheet, but every value goes in through
    /// the tool that owns its record rather than into a plan file: an edit made on disk would be overwritten
    /// the next time the app saved the same record. A worksheet block finds the record it fills from what
    /// <c>get_storyboard</c> returns; where none matches, the block is a new record, saved with no id. A
    /// shot's characters, props and location are named in its block and resolve to ids the tools take. Every
    /// value is filled where the key is empty; a disagreement waits in the reply for the person's choice.
    /// </summary>
    public static string ToolRules
    {
        // Same layout as Rules. Only the sentences differ, since here every value goes through a
        // storyboard tool and no plan file is edited.
        get
        {
            StringBuilder builder = new StringBuilder(Heading).Append("\n\n");

            builder.Append("A worksheet is a markdown file that starts with `").Append(VideoPlannerWorksheet.Title)
                .Append("`, filled in by a brainstorming chat. ");
            builder.Append("There is no import tool. When the person gives you one, read it yourself and save it through the storyboard tools:\n");
            builder.Append("- Read the whole worksheet first, then `get_storyboard` (and `get_presentation_brief` when you have it), so you know what is already there.\n");
            // A new record is saved with no id and the tool hands one back. The later shots link
            // to that returned id, which is why the records are saved in this order.
            builder.Append("- Each block in the worksheet finds its record as listed below, by name or number, from what `get_storyboard` returned. A match is saved with its `id`; no match is a new record, saved with no `id`, and the tool returns the new `id`. Do the characters with their outfits, the props with their states and the locations with their views first, then the scenes, then the shots that name them.\n");
            // Sending only the keys being set keeps a save from blanking the keys the worksheet
            // leaves empty.
            builder.Append("- A blank value, or one such as \"TBD\", \"?\" or \"none\", changes nothing. Leave out the hints in brackets that the blank worksheet carries. A tool changes only the keys you send: leave out every key you are not setting.\n");
            builder.Append("- Fill a key that is blank or missing. Where a key already holds a different value, leave it as it is and list it in your reply: the record, what it holds, what the worksheet says. Change it only once the person says which to keep.\n");
            builder.Append("- Fit each value to its key: yes and no are true and false; a choice is the name listed under the keys (Screen recording is `ScreenRecording`, Behind figure is `BehindFigure`); a date is year-month-day; seconds and numbers are numbers.\n");
            builder.Append("- A shot's **Characters:** are `characters`, a list of the `characterSheetID` of the sheet with that name and the `characterVariantID` of the outfit named in brackets (leave `characterVariantID` out for the main look). Its **Location:** and **View:** are `locationID` and `locationViewID`, the ids of that location and of one of its views. A shot with no one on screen gets `noOneOnScreen` true and no characters.\n");
            builder.Append("- A shot's **Props:** are `props`, a list of the `propID` of the prop with that name and the `propStateID` of the state named in brackets (leave `propStateID` out for the main look). ").Append(PropsNotFoundRule("leave the prop out of the list")).Append('\n');
            builder.Append("- A new shot is added with `add_card` and `afterCardID` set to the shot that comes before it in the worksheet, or with no `afterCardID` to put it at the end when none comes before it. A matched shot keeps its place.\n");
            // Here the tool is what refuses a self-link or a loop, so the third argument reports
            // that rather than telling the agent to skip it.
            builder.Append(MadeFromRule("call `update_card` with `madeFromKeyframeID` and `changeFromSource`", "leave `madeFromKeyframeID` out of the call", "the tool refuses it and saves nothing"));
            builder.Append("- An image value (a key ending in `MediaItemID`) and each row of `## Images` name a file. Find it with `list_media`, among the files attached to this chat, or in a folder the person names. ");
            builder.Append("One already in the media list: link it with `link_media` by its `mediaItemID`. Otherwise copy it, keeping its name, into a `worksheet` subfolder of the record's folder, then link it with `link_media` by its `relativePath` and set what the worksheet says it shows with `set_media_caption`. ");
            builder.Append("A row of `## Images` has no slot: copy the file and set its caption only. A file you cannot find: leave the slot as it is and list the file in your reply.\n");
            builder.Append("- Save the worksheet as you were given it in the record's folder, as `worksheets\\<today as year-month-day> worksheet.md`, so the brainstorm stays with the record.\n");
            builder.Append("- Read back with `get_storyboard`. Then reply with what you added, what you filled, the differences waiting for the person's choice, the files you could not find, the ").Append(SourcesNotFound).Append(", the ").Append(PropsNotFound).Append(" and ").Append(LinksRefused).Append(" (each with its shot), and the worksheet's `").Append(VideoPlannerWorksheet.NotesHeading[3..]).Append("`.\n\n");

            builder.Append("Where each worksheet value goes: the block, the tool that saves it and how an existing record is found, then each label and its key.\n");
            foreach (WorksheetEntry entry in VideoPlannerWorksheet.Entries)
            {
                // ToolFor and ToolMatchedBy switch on the record of the entry's first field and
                // throw InvalidOperationException for any record they do not list. A block added
                // to Entries without a case there makes reading ToolRules throw. An entry with no
                // fields fails on Fields[0].
                builder.Append("- `").Append(entry.Heading).Append("`: ").Append(ToolFor(entry)).Append(", found by ").Append(ToolMatchedBy(entry)).Append(". ");
                builder.Append(string.Join("; ", entry.Fields.Select(Mapping))).Append('\n');
            }

            return builder.ToString().TrimEnd('\n');
        }
    }

    /// <summary>The rule for a named prop, or a state of one, the storyboard does not hold.</summary>
    private static string PropsNotFoundRule(string leaveOut) => "A prop, or a state of it, that no `## Props` block holds and that is not already on the storyboard: " + leaveOut + ", do not add a prop or state to make it fit, and list it in your reply under \"" + PropsNotFound + "\" with its shot.";

    /// <summary>
    /// The rule for a shot's <c>madeFromKeyframeID</c>, which the two agents save by different means — Codex
    /// edits the card file, MCP calls a tool that refuses a bad link.
    /// </summary>
    private static string MadeFromRule(string setLink, string leaveOutSource, string refusal)
    {
        // Returns one bullet line ending in a newline, which the callers append straight into
        // their lists.
        StringBuilder builder = new StringBuilder();
        builder.Append("- A shot's **Made from:** is the label of the shot its start image is edited from, and **Change from source:** is the change in plain words. ");
        // Links are set in a second pass because a source shot may come later in the worksheet,
        // and its _id exists only once it is saved.
        builder.Append("Save every shot first, in worksheet order. Then, in a second pass, ").Append(setLink).Append(": the source's `_id` is the `_id` of the shot with that label, ignoring case. ");
        builder.Append("A label that matches no shot: ").Append(leaveOutSource).Append(", still save `changeFromSource`, do not make that shot's image, and list it in your reply under \"").Append(SourcesNotFound).Append("\". ");
        builder.Append("A shot made from itself, or a link that closes a loop (5B from 1A while 1A is, through any chain, made from 5B): ").Append(refusal).Append(", and list it in your reply under \"").Append(LinksRefused).Append("\". ");
        // Image order follows the links. With 1A made from 5B, 5B's start image is made first even
        // though 1A comes first in the worksheet.
        builder.Append("Make a shot's start image only after its source shot has one, so sources are made before the shots made from them.\n");

        return builder.ToString();
    }

    /// <summary>The storyboard tool that saves a block's value.</summary>
    /// <exception cref="InvalidOperationException">A block with no storyboard tool.</exception>
    private static string ToolFor(WorksheetEntry entry) => entry.Fields[0].Record.Name switch
    {
        nameof(Presentation) => "`update_presentation_brief` for the brief values and `update_storyboard` for the storyboard title",
        nameof(BasePrompt) => "`set_base_prompt` (the camera keys are in its `cameraControl` object)",
        nameof(CharacterSheet) => "`upsert_character_sheet` (the accent keys are in its `accent` object)",
        nameof(CharacterVariant) => "`upsert_character_sheet`, in its `outfits` list",
        nameof(Prop) => "`upsert_prop`",
        nameof(PropState) => "`upsert_prop`, in its `states` list",
        nameof(Location) => "`upsert_location` (the colours are in its `tint` object)",
        nameof(LocationView) => "`upsert_location`, in its `views` list",
        nameof(Scene) => "`upsert_scene`",
        nameof(Keyframe) => "`add_card` for a new shot, `update_card` for a matched one",
        _ => throw new InvalidOperationException($"The worksheet block {entry.Heading} has no storyboard tool.")
    };

    /// <summary>How the storyboard tool finds an existing record.</summary>
    /// <exception cref="InvalidOperationException">A block with no storyboard tool.</exception>
    private static string ToolMatchedBy(WorksheetEntry entry) => entry.Fields[0].Record.Name switch
    {
        nameof(Presentation) => "the host's one presentation",
        nameof(BasePrompt) => "the storyboard's one base prompt",
        nameof(CharacterSheet) => "name, ignoring case",
        nameof(CharacterVariant) => "outfit name within that character, ignoring case",
        nameof(Prop) => "name, ignoring case",
        nameof(PropState) => "state name within that prop, ignoring case",
        nameof(Location) => "name, ignoring case",
        nameof(LocationView) => "view name within that location, ignoring case",
        nameof(Scene) => "scene number",
        nameof(Keyframe) => "shot label, ignoring case; a shot with no label by its shot name",
        _ => throw new InvalidOperationException($"The worksheet block {entry.Heading} has no storyboard tool.")
    };

    /// <summary>One field, written as the worksheet labels it and as its key is written.</summary>
    private static string Mapping(WorksheetField field) =>
        field.IsInHeading ? $"{field.Label} in the heading → `{field.Key}`" : $"**{field.Label}:** → `{field.Key}`";
}
