using System.Linq;
using System.Text;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// The storyboard as the text the agent receives: the base prompt's parts, the story, the
/// scenes, the storyboard shots, the script, and the library sections.
/// </summary>
public static class StoryboardContextText
{
    /// <summary>
    /// The prompt file rules, then the line on where media is saved, then the given deletion rule.
    /// </summary>
    private static string FolderConventionsWith(string deletionRule) => PromptFileConventions +
        "\n- Keyframe images and video clips are saved in this folder or its subfolders." +
        "\n- " + deletionRule;

    /// <summary>The agent's prompt: heading, then each parts section in turn.</summary>
    public static string Compose(Storyboard storyboard, bool withCardFiles = false,
        IReadOnlyList<string>? extraLines = null)
    {
        var text = new StringBuilder();
        AppendSection(text, "## Base prompt", BasePromptSection(storyboard, extraLines));
        AppendSection(text, ComposeAfterBasePrompt(storyboard, withCardFiles));
        return text.ToString();
    }

    /// <summary>
    /// Everything <see cref="Compose"/> writes after the base prompt: story, scenes,
    /// storyboard shots, script, character sheets, props, and locations.
    /// </summary>
    public static string ComposeAfterBasePrompt(Storyboard storyboard, bool withCardFiles = false)
    {
        var text = new StringBuilder();
        AppendSection(text, "## Story", StoryContextText.Story(storyboard));
        AppendSection(text, "## Scenes", StoryContextText.Scenes(storyboard));
        AppendSection(text, "## Storyboard", StoryboardLines(storyboard, withCardFiles));
        // The script section is written only when there is narration. The empty string makes
        // AppendSection skip the heading.
        AppendSection(text, "## Script", ScriptText.HasNarration(storyboard) ? ScriptText.Of(storyboard) : "");
        AppendSection(text, "## Character sheets", CharacterSheetLines(storyboard));
        AppendSection(text, "## Props", PropLines(storyboard));
        AppendSection(text, "## Locations", LocationLines(storyboard));
        return text.ToString();
    }

    /// <summary>The whole prompt as one document, with a heading line and a note on the files folders.</summary>
    public static string Document(Storyboard storyboard, IReadOnlyList<string>? extraLines = null)
    {
        // The title line starts the builder, so every section after it is preceded by a blank
        // pair.
        var text = new StringBuilder("# ").Append(storyboard.Title.Trim());
        // Compose runs here without card files, so shot lines carry no ids or file names.
        AppendSection(text, Compose(storyboard, extraLines: extraLines));
        // This document uses the rule that forbids deleting or renaming any file.
        AppendSection(text, "## Files in this folder", FolderConventions);
        return text.ToString();
    }

    /// <summary>
    /// The composed base prompt, followed by the headroom, automation and animatic lines
    /// when they apply.
    /// </summary>
    public static string BasePromptSection(Storyboard storyboard, IReadOnlyList<string>? extraLines = null)
    {
        var body = BasePromptComposer.Compose(storyboard.BasePrompt, extraLines);
        // The headroom offer travels with the animatic lines below: one modifiers block.
        var basePromptLines = new List<string>();
        var headroom = storyboard.BasePrompt.HeadroomPercent;
        // The headroom line is added only when some card has positive seconds, since headroom
        // lengthens each clip beyond its card's seconds.
        if (headroom > 0 && storyboard.Keyframes.Any(keyframe => keyframe.DurationSeconds > 0))
        {
            basePromptLines.Add($"Headroom: {headroom}% (each generation is asked for a clip " +
                "longer than its card's seconds, so it can be trimmed to the voice)");
        }
        if (storyboard.BasePrompt.AutomaticMode)
        {
            basePromptLines.Add($"Automation level: {AutomationLevels.Label(storyboard.BasePrompt.Level)} " +
                $"(Automatic Mode on), max drafts {storyboard.BasePrompt.MaxDrafts}" +
                (storyboard.BasePrompt.TakesPerDraft > 1
                    ? $", takes per draft {storyboard.BasePrompt.TakesPerDraft}"
                    : ""));
        }
        var animatic = AnimaticState.For(storyboard);
        if (animatic != null && animatic.HasAny) basePromptLines.Add(animatic.Line() + ". " + animatic.BuiltLine());
        // The body is put first and empty parts are dropped, so an empty composed body leaves no
        // leading blank pair. It also means no lines at all yields "".
        return string.Join("\n\n", basePromptLines.Prepend(body).Where(part => part.Length > 0));
    }

    // — Shared parts ———————————————————————————————————————————————————————————————————————————————

    /// <summary>The storyboard shots, ordered the way the person's timeline lays them out.</summary>
    private static string StoryboardLines(Storyboard storyboard, bool withCardFiles)
    {
        // The start time is shown only when some shot uses the scene/shot fields; until then
        // the lines stay in the plain order-based form the agents know.
        var usesShotFields = storyboard.Scenes.Count > 0 ||
            storyboard.Keyframes.Any(KeyframeShotText.HasAny);
        // Scene number comes first, then sequence within the scene. Two cards with the same scene
        // and sequence keep their stored order, because OrderBy is stable.
        return string.Join("\n", storyboard.Keyframes
            .OrderBy(keyframe => keyframe.SceneNumber)
            .ThenBy(keyframe => keyframe.Sequence)
            .Select(keyframe =>
            {
                // Card ids and file names are written only when the agent works with card files,
                // so it can match each shot to its file.
                var cardRef = withCardFiles ? $"Shot {keyframe.ShotName()} (id {keyframe._id:D}, file {CardFileNames.For(keyframe._id)})" : $"Shot {keyframe.ShotName()}";
                // This flag is computed once for the whole storyboard, so every line either shows
                // a start time or none does.
                var shotRef = usesShotFields
                    ? $", starts {RunningTime.Format(RunningTime.StartOf(storyboard, keyframe))}"
                    : "";
                return $"{cardRef}, scene {keyframe.SceneNumber}{shotRef}, {KeyframePromptComposer.Seconds(keyframe.DurationSeconds)} s: " +
                    $"{FirstLine(keyframe.Prompt)}{ShotFields(storyboard, keyframe, withCardFiles)}";
            }));
    }

    /// <summary>Picture-to-video's shot fields (motion, camera, transition) and linked library items, on one line.</summary>
    private static string ShotFields(Storyboard storyboard, Keyframe keyframe, bool withCardFiles)
    {
        var parts = new List<string>();
        if (!string.IsNullOrWhiteSpace(keyframe.Motion)) parts.Add($"motion: {keyframe.Motion.Trim()}");
        if (!string.IsNullOrWhiteSpace(keyframe.CameraMovement)) parts.Add($"camera: {keyframe.CameraMovement.Trim()}");
        if (!string.IsNullOrWhiteSpace(keyframe.Transition)) parts.Add($"transition: {keyframe.Transition.Trim()}");
        parts.AddRange(KeyframeShotText.Fields(storyboard, keyframe));
        parts.AddRange(KeyframeLookText.Fields(storyboard, keyframe));
        // Without card files, links starts empty. The props field is still added below, so props
        // appear in both forms.
        var links = withCardFiles ? KeyframeLinkText.Fields(storyboard, keyframe).ToList() : new List<string>();
        // Linked props sit after the linked characters, so the conversation names each one's
        // current state right where the action is described.
        var propsField = PropsField(storyboard, keyframe);
        // FindIndex gives -1 when no "characters: " entry is present, so the props field goes
        // first (index 0). This covers the case without card files, where links starts empty. With
        // "characters: " at index 2, props land at index 3.
        if (propsField is { Length: > 0 }) links.Insert(links.FindIndex(link => link.StartsWith("characters: ", StringComparison.Ordinal)) + 1, propsField);
        parts.AddRange(links);
        // The leading space and parentheses join this onto the shot line. A shot with no fields
        // gets nothing added.
        return parts.Count > 0 ? $" ({string.Join("; ", parts)})" : "";
    }

    /// <summary>A keyframe's linked props, "name (state name)" each.</summary>
    private static string PropsField(Storyboard storyboard, Keyframe keyframe)
        => keyframe.Props.Count == 0
            ? ""
            : "props: " + string.Join(", ", keyframe.Props.Select(link => PropName(storyboard, link)));

    private static string PropName(Storyboard storyboard, KeyframeProp link)
    {
        // A stale link -- a prop removed from the storyboard after the link was made.
        var prop = storyboard.Props.FirstOrDefault(candidate => candidate._id == link.PropID);
        // A stale link is still written out, so the agent sees that the shot refers to something
        // missing.
        if (prop == null) return "(a prop that is not on the storyboard)";
        // A link with no state names the prop alone.
        if (link.PropStateID is not { } stateID) return prop.Name.Trim();
        // A stale state link -- a state removed from the prop after the link was made.
        var state = prop.States.FirstOrDefault(candidate => candidate._id == stateID);
        // A state id not found among the prop's states keeps the prop name and gets a placeholder
        // in place of the state.
        return $"{prop.Name.Trim()} ({(state?.Name.Trim() ?? "a state that is not one of the prop's states")})";
    }

    private static string CharacterSheetLines(Storyboard storyboard)
        => string.Join("\n\n", storyboard.CharacterSheets.Select(sheet =>
        {
            var lines = new List<string> { $"### {sheet.Name.Trim()}{ContextIDs.Tag(sheet._id)}" };
            if (!string.IsNullOrWhiteSpace(sheet.Description)) lines.Add(sheet.Description.Trim());
            PromptLines.Add(lines, "Look", sheet.Look);
            // Only a costume with an empty id and a blank outfit is skipped. A blank outfit with a
            // real id still gets a line carrying its id.
            lines.AddRange(sheet.Variants
                .Where(variant => variant._id != Guid.Empty || !string.IsNullOrWhiteSpace(variant.Outfit))
                .Select(variant => VariantLine(variant)));
            return string.Join("\n", lines);
        }));

    private static string PropLines(Storyboard storyboard)
        => string.Join("\n\n", storyboard.Props.Select(prop =>
        {
            var lines = new List<string> { $"### {prop.Name.Trim()}{ContextIDs.Tag(prop._id)}" };
            if (!string.IsNullOrWhiteSpace(prop.Description)) lines.Add(prop.Description.Trim());
            PromptLines.Add(lines, "Look", prop.Look);
            PromptLines.Add(lines, "Size", prop.Size);
            // The default rule, following the storyboard, is left out.
            if (prop.ColourRule != PropColourRule.FollowStoryboard) lines.Add("Colour rule: " + ColourRuleName(prop.ColourRule));
            PromptLines.Add(lines, "Never", prop.Never);
            lines.AddRange(prop.States
                .Where(state => state._id != Guid.Empty || !string.IsNullOrWhiteSpace(state.Name))
                .Select(state => $"- State: {state.Name.Trim()}{ContextIDs.Tag(state._id)}"));
            return string.Join("\n", lines);
        }));

    /// <summary>The conversation's spelling of a prop's colour rule.</summary>
    private static string ColourRuleName(PropColourRule rule) => rule switch
    {
        PropColourRule.AlwaysColour => "always colour",
        PropColourRule.BlackAndWhite => "black and white",
        _ => rule.ToString(),
    };

    private static string LocationLines(Storyboard storyboard)
        => string.Join("\n\n", storyboard.Locations.Select(location =>
        {
            var lines = new List<string> { $"### {location.Name.Trim()}{ContextIDs.Tag(location._id)}" };
            if (!string.IsNullOrWhiteSpace(location.BackdropPrompt)) lines.Add(location.BackdropPrompt.Trim());
            if (!string.IsNullOrWhiteSpace(location.Lighting)) lines.Add($"Lighting: {location.Lighting.Trim()}");
            if (!string.IsNullOrWhiteSpace(location.Mood)) lines.Add($"Mood: {location.Mood.Trim()}");
            if (!string.IsNullOrWhiteSpace(location.Notes)) lines.Add($"Notes: {location.Notes.Trim()}");
            lines.AddRange(location.Views
                .Where(view => view._id != Guid.Empty || !string.IsNullOrWhiteSpace(view.Name))
                .Select(view => ViewLine(view)));
            return string.Join("\n", lines);
        }));

    /// <summary>A costume as read in a conversation: its outfit, carrying the costume id the agent must quote back.</summary>
    private static string VariantLine(CharacterVariant variant) => "- " + variant.Outfit.Trim() + ContextIDs.Tag(variant._id);

    /// <summary>A location view as read in a conversation, carrying the view id the agent quotes back.</summary>
    private static string ViewLine(LocationView view) => $"- View: {view.Name.Trim()}{ContextIDs.Tag(view._id)}";

    private static string FirstLine(string text)
        => text.Split('\n').Select(line => line.Trim()).FirstOrDefault(line => line.Length > 0) ?? "";

    private static void AppendSection(StringBuilder text, string heading, string content)
    {
        // Whitespace-only content drops the whole section, heading included, so an empty library
        // writes no heading.
        if (string.IsNullOrWhiteSpace(content)) return;
        AppendSection(text, $"{heading}\n\n{content.Trim()}");
    }

    private static void AppendSection(StringBuilder text, string block)
    {
        if (block.Length == 0) return;
        // The separator goes only between blocks, so the result never starts with a blank pair.
        if (text.Length > 0) text.Append("\n\n");
        text.Append(block);
    }

    /// <summary>
    /// The plan folder's prompt file conventions as the conversation's context tells them:
    /// where prompt files go, how they are named, and what a video prompt asks for.
    /// </summary>
    public static readonly string PromptFileConventions =
        $"- Prompt files go in the `prompts` folder, which may not exist until the first " +
        $"prompt file is saved (Write creates it): `{PromptFileNames.ForKeyframe(1)}` is card 1's video prompt, " +
        $"`{PromptFileNames.ForKeyframeImage(1)}` its first frame image prompt, `{PromptFileNames.ForReference("<name>")}` a prompt " +
        "for a reference image. " +
        "A video prompt asks for sound effects and room tone only, never music, and ends with the standard " +
        "audio clause (the no-music house rule).";

    /// <summary>The shared file conventions, as the conversation's context tells them.</summary>
    public static readonly string FolderConventions =
        FolderConventionsWith("Never delete or rename files.");

    /// <summary>
    /// The same conventions for the context that reads the plan's own folder files
    /// (conversation messages in file mode): the agent deletes or renames only what the
    /// app itself deletes.
    /// </summary>
    public static readonly string FolderConventionsOfPlanFiles = FolderConventionsWith(
        "Delete or rename only what the app itself deletes: a card file under `cards\\` " +
        "when its id is also removed from `cardOrder`, and a media file the person asked you to remove. " +
        "Never delete or rename anything else; other tools and the Dropbox sync see the same folders.");
}
