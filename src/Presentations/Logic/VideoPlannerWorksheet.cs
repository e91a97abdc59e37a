/*
 * Holds the fixed parts of the planner worksheet: its headings, folder names, layout version, the
 * blank page, and a table that maps each heading to where its text is stored. The blank page lives
 * in a markdown file embedded in the assembly. It is read the first time Template is used and then
 * reused. Entries is built once when the class is first used, in the page's heading order. Each
 * field pairs its label on the page with a model type and a property path; a dotted path such as
 * "cameraControl.shotType" names a property nested inside another. Headings written with angle
 * brackets, such as "### <character name>", repeat once per item, and their bracketed part is
 * itself listed as a field.
 */
using TELTATRO.VideoProducerContext.Core.Domain.Presentations.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Presentations.Logic;

/// <summary>
/// The worksheet the planner fills in: the start brief, the look, every
/// sheet, every scene and every shot in one markdown page, so a brief can be
/// filled in with any tool that can save a text file.
///
/// The page is read from a heading to the next. Entries says where each
/// heading's sentences go and which fields each heading holds.
/// </summary>
public static class VideoPlannerWorksheet
{
    /// <summary>
    /// The single level-one heading at the top of the page; every other heading in the table sits
    /// below it at level two or deeper.
    /// </summary>
    public const string Title = "# Video Planner worksheet";
    /// <summary>
    /// A level-two heading outside Entries, so no fields are mapped from the block under it.
    /// </summary>
    public const string ImagesHeading = "## Images";
    /// <summary>
    /// Like ImagesHeading, this heading has no row in Entries, so no fields are mapped from its
    /// text.
    /// </summary>
    public const string NotesHeading = "## Notes and open questions";
    /// <summary>
    /// Unlike the three headings above, this text has no leading hash marks.
    /// </summary>
    public const string ImportingHeading = "Importing a worksheet";
    /// <summary>The folder under the project the worksheet's own pictures sit in.</summary>
    public const string MediaSubfolder = "worksheet";
    /// <summary>The folder saved copies of the page are written into.</summary>
    public const string SavedCopyFolder = "worksheets";
    /// <summary>The version of the page's layout.</summary>
    public const int Version = 2;

    /// <summary>
    /// The blank page, word for word, read from the markdown file embedded
    /// in this assembly, with its line endings as plain \n.
    /// </summary>
    public static string Template => TemplateText.Value;

    /// <summary>
    /// The manifest resource name GetManifestResourceStream looks up, matched exactly. If the
    /// embedded file is renamed or moved to another logical name without updating this constant,
    /// ReadTemplate throws on the first read of Template.
    /// </summary>
    private const string TemplateResourceName =
        "TELTATRO.VideoProducerContext.Core.VideoPlannerWorksheet.md";

    /// <summary>
    /// Lazy with a value factory and the default thread-safety mode runs ReadTemplate at most once,
    /// even when several threads read Template at the same time. If the factory throws, Lazy keeps
    /// that exception and throws it again on every later read instead of retrying.
    /// </summary>
    private static readonly Lazy<string> TemplateText = new(ReadTemplate);

    /// <summary>
    /// Called only through TemplateText. Calling it directly would read and decode the resource
    /// again on every call.
    /// </summary>
    private static string ReadTemplate()
    {
        // GetManifestResourceStream returns null when the assembly embeds nothing under that name.
        // The null-coalescing throw turns that into an InvalidOperationException naming the
        // assembly and the resource, rather than a null stream failing inside StreamReader.
        using var stream =
            typeof(VideoPlannerWorksheet).Assembly.GetManifestResourceStream(TemplateResourceName)
            ?? throw new InvalidOperationException(
                $"The blank worksheet is not embedded in {typeof(VideoPlannerWorksheet).Assembly.GetName().Name} as {TemplateResourceName}.");
        // StreamReader decodes as UTF-8 unless a byte order mark says otherwise. Disposing the
        // reader also disposes the stream; the earlier using then disposes it a second time, which
        // has no further effect.
        using var reader = new StreamReader(stream);
        // Only CRLF pairs are replaced, so "a\r\nb" becomes "a\nb" while a lone "\r" stays as it
        // is. This makes Template the same text whether the embedded file was saved with Windows
        // or Unix line endings.
        return reader.ReadToEnd().Replace("\r\n", "\n");
    }

    /// <summary>
    /// Every heading of the page, in the page's own order: where its
    /// sentences are written down, what a block under it is matched by, and
    /// the fields it holds, each with the property path it is written to.
    /// </summary>
    public static IReadOnlyList<WorksheetEntry> Entries { get; } =
    [
        new WorksheetEntry(
            "## Brief",
            "`presentation.json`, and the storyboard's title in `storyboard.json`",
            "the presentation itself",
            [
                new("Prospect", typeof(Presentation), "prospect"),
                new("Purpose", typeof(Presentation), "purpose"),
                new("Audience", typeof(Presentation), "audience"),
                new("Due date", typeof(Presentation), "dueDate"),
                new("Target length in seconds", typeof(Presentation), "targetSeconds"),
                new("Hook", typeof(Presentation), "hook"),
                new("Storyboard title", typeof(Storyboard), "title"),
            ]),
        new WorksheetEntry(
            "## Look",
            "`basePrompt` in `storyboard.json`",
            "the storyboard's one base prompt",
            [
                new("Style", typeof(BasePrompt), "style"),
                new("Style reference image", typeof(BasePrompt), "styleReferenceMediaItemID"),
                new("Subject", typeof(BasePrompt), "subject"),
                new("Action", typeof(BasePrompt), "action"),
                new("Setting", typeof(BasePrompt), "setting"),
                new("Lighting", typeof(BasePrompt), "lighting"),
                new("Mood", typeof(BasePrompt), "mood"),
                new("Avoid", typeof(BasePrompt), "negative"),
                new("Shot size", typeof(BasePrompt), "cameraControl.shotType"),
                new("Camera angle", typeof(BasePrompt), "cameraControl.angle"),
                new("Camera movement", typeof(BasePrompt), "cameraControl.movement"),
                new("Lens", typeof(BasePrompt), "cameraControl.lens"),
                new("Video made with", typeof(BasePrompt), "videoMadeWith"),
            ]),
        new WorksheetEntry(
            "### <character name>",
            "a character sheet in `characterSheets`, under `## Characters`",
            "name, ignoring case",
            [
                new("<character name>", typeof(CharacterSheet), "name"),
                new("Who they are", typeof(CharacterSheet), "description"),
                new("Look", typeof(CharacterSheet), "look"),
                new("Character sheet prompt", typeof(CharacterSheet), "panelPrompt"),
                new("Character sheet image", typeof(CharacterSheet), "referenceMediaItemID"),
                new("Accent colour", typeof(CharacterSheet), "accent.colour"),
                new("Accent placement", typeof(CharacterSheet), "accent.placement"),
                new("Accent clothing", typeof(CharacterSheet), "accent.clothing"),
            ]),
        new WorksheetEntry(
            "#### Outfit: <outfit name>",
            "an outfit in the `variants` of the character above it",
            "outfit name within that character, ignoring case",
            [
                new("<outfit name>", typeof(CharacterVariant), "outfit"),
                new("Outfit look", typeof(CharacterVariant), "prompt"),
                new("Outfit image", typeof(CharacterVariant), "mediaItemID"),
            ]),
        new WorksheetEntry(
            "### <prop name>",
            "a prop in `props`, under `## Props`",
            "name, ignoring case",
            [
                new("<prop name>", typeof(Prop), "name"),
                new("What it is", typeof(Prop), "description"),
                new("Look", typeof(Prop), "look"),
                new("Size", typeof(Prop), "size"),
                new("Colour rule", typeof(Prop), "colourRule"),
                new("Never", typeof(Prop), "never"),
                new("Prop prompt", typeof(Prop), "propPrompt"),
                new("Prop image", typeof(Prop), "referenceMediaItemID"),
            ]),
        new WorksheetEntry(
            "#### State: <state name>",
            "a state in the `states` of the prop above it",
            "state name within that prop, ignoring case",
            [
                new("<state name>", typeof(PropState), "name"),
                new("What changes", typeof(PropState), "prompt"),
                new("State image", typeof(PropState), "mediaItemID"),
            ]),
        new WorksheetEntry(
            "### <location name>",
            "a location in `locations`, under `## Locations`",
            "name, ignoring case",
            [
                new("<location name>", typeof(Location), "name"),
                new("Backdrop prompt", typeof(Location), "backdropPrompt"),
                new("Main image", typeof(Location), "referenceMediaItemID"),
                new("Lighting", typeof(Location), "lighting"),
                new("Mood", typeof(Location), "mood"),
                new("Line colour", typeof(Location), "tint.lineColour"),
                new("Background colour", typeof(Location), "tint.backgroundColour"),
                new("Notes", typeof(Location), "notes"),
            ]),
        new WorksheetEntry(
            "#### View: <view name>",
            "a view in the `views` of the location above it",
            "view name within that location, ignoring case",
            [
                new("<view name>", typeof(LocationView), "name"),
                new("What changes", typeof(LocationView), "prompt"),
                new("Lighting", typeof(LocationView), "lighting"),
                new("Mood", typeof(LocationView), "mood"),
                new("View image", typeof(LocationView), "mediaItemID"),
            ]),
        new WorksheetEntry(
            "### Scene <scene number>: <scene title>",
            "a scene in `scenes`",
            "scene number",
            [
                new("<scene number>", typeof(Scene), "number"),
                new("<scene title>", typeof(Scene), "title"),
                new("Story line", typeof(Scene), "storyLine"),
                new("In one line", typeof(Scene), "lineText"),
                new("Picture", typeof(Scene), "picture"),
                new("People", typeof(Scene), "people"),
                new("Place", typeof(Scene), "place"),
                new("Gesture", typeof(Scene), "gesture"),
            ]),
        new WorksheetEntry(
            "### Shot <shot label>: <shot name>",
            "a card file `cards\\<id>.json`",
            "shot label, ignoring case; a shot with no label by its shot name",
            [
                new("<shot label>", typeof(Keyframe), "label"),
                new("<shot name>", typeof(Keyframe), "title"),
                new("Scene", typeof(Keyframe), "sceneNumber"),
                new("Seconds", typeof(Keyframe), "durationSeconds"),
                new("Characters", typeof(Keyframe), "characters"),
                new("Props", typeof(Keyframe), "props"),
                new("No one on screen", typeof(Keyframe), "noOneOnScreen"),
                new("Location", typeof(Keyframe), "locationID"),
                new("View", typeof(Keyframe), "locationViewID"),
                new("Shot size", typeof(Keyframe), "shotType"),
                new("Camera angle", typeof(Keyframe), "angle"),
                new("What the shot shows", typeof(Keyframe), "prompt"),
                new("Motion", typeof(Keyframe), "motion"),
                new("Camera movement", typeof(Keyframe), "cameraMovement"),
                new("Transition", typeof(Keyframe), "transition"),
                new("Narration", typeof(Keyframe), "narration"),
                new("Why", typeof(Keyframe), "why"),
                new("Overlay", typeof(Keyframe), "overlay"),
                new("Captions", typeof(Keyframe), "captions"),
                new("Source", typeof(Keyframe), "source"),
                new("Source file or address", typeof(Keyframe), "sourceReference"),
                new("Lighting", typeof(Keyframe), "lighting"),
                new("Mood", typeof(Keyframe), "mood"),
                new("Start image", typeof(Keyframe), "imageMediaItemID"),
                new("Made from", typeof(Keyframe), "madeFromKeyframeID"),
                new("Change from source", typeof(Keyframe), "changeFromSource"),
                new("Sound", typeof(Keyframe), "withAudio"),
                new("Video made with", typeof(Keyframe), "videoMadeWith"),
                new("Notes", typeof(Keyframe), "notes"),
            ]),
    ];
}
