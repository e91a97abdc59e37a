using System.Globalization;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>One paragraph per thing being filmed.  This text goes into the text-to-image and
/// text-to-video prompts, so anything LTX-2 would rather attend to than the picture stays out
/// of it - the clip length, the story, what was asked of the writing, what line is being
/// spoken, the room around the line - which is why it is said once, in <see cref="SoundSafePrompt.Direction"/>.
/// The reference images themselves are never named either; they are already attached on their
/// own ports.</summary>
public static class KeyframePromptComposer
{
    /// <param name="imageNames">The human-readable handle of each attached reference image,
    /// when there are any - the render endpoints cannot send them on their own (a multipart
    /// file has no name), so they are called out where they are used.</param>
    /// <param name="extraLines">Anything more that the writing asks of this image, on its own
    /// line - a cut or the advance of one card into the next.</param>
    public static string Compose(Storyboard storyboard, Keyframe keyframe,
        KeyframeImageNames? imageNames = null, IReadOnlyList<string>? extraLines = null)
    {
        var paragraphs = new List<string>
        {
            // Order is the directionality FLUX gives it - the picture's normal prompt, what
            // to do, who and what is in it, how it looks, where it is, and then the story
            // around it: which clip this is and where it sits.
            BasePromptComposer.Compose(storyboard.BasePrompt, KeyframeLook.Of(storyboard, keyframe), extraLines),
            keyframe.Prompt
        };

        paragraphs.AddRange(PropParagraphs.Of(storyboard, keyframe));
        paragraphs.AddRange(new[]
        {
            FieldLines(storyboard, keyframe),
            SceneContext(storyboard, keyframe),
            SequenceContext(storyboard, keyframe),
            ImageLine(imageNames)
        });

        // Blank pieces are dropped and the rest trimmed, so a missing field never leaves an empty
        // paragraph or a doubled gap between paragraphs.
        return string.Join("\n\n", paragraphs
            .Where(paragraph => !string.IsNullOrWhiteSpace(paragraph))
            .Select(paragraph => paragraph.Trim()));
    }

    /// <summary>The picture's prompt followed by the clip's sound-safe direction - the one the
    /// multimodal video generator is actually handed, saying once how long the generation is.</summary>
    public static SoundSafePrompt ComposeVideo(Storyboard storyboard, Keyframe keyframe,
        KeyframeImageNames? imageNames = null, IReadOnlyList<string>? extraLines = null)
    {
        // The video prompt is the same text as the still's, handed on to be finished for sound.
        return VideoPromptSound.Finish(Compose(storyboard, keyframe, imageNames, extraLines));
    }

    /// <summary>The clip's own fields - motion, camera, and what it does in the story - but
    /// not the storyboard's adjectives, which already read as part of its prompt.</summary>
    public static string FieldLines(Storyboard storyboard, Keyframe keyframe)
    {
        return Lines(keyframe, KeyframeStoryLine.Of(storyboard, keyframe), storyboard.BasePrompt);
    }

    /// <summary>The line of the script this clip is built from - on its own paragraph, where
    /// it is not common to spell out what is being spoken - or empty when the clip is not built
    /// from a line of its own.</summary>
    /// <remarks>The scene's place, people and picture sit with it: the line has no address of
    /// its own, and without where the scene is set the model invents one.</remarks>
    public static string SceneContext(Storyboard storyboard, Keyframe keyframe)
    {
        var scene = SceneRecords.Find(storyboard, keyframe.SceneNumber);
        if (scene is null) return "";

        var heading = SceneRecords.Heading(scene);
        if (scene.StoryLine != StoryLine.None)
            heading += $" ({StoryLineNames.For(scene.StoryLine)})";

        if (!string.IsNullOrWhiteSpace(scene.LineText))
            heading += $": {scene.LineText.Trim()}";

        var lines = new List<string> { heading };

        AddLine(lines, "Picture", scene.Picture);
        AddLine(lines, "People", scene.People);
        AddLine(lines, "Place", scene.Place);
        AddLine(lines, "Gesture", scene.Gesture);

        // The scene is left out only when it has nothing beyond its heading: no picture, people,
        // place or gesture lines, no title, no story line and no spoken line.
        return lines.Count == 1 && string.IsNullOrWhiteSpace(scene.Title) && scene.StoryLine == StoryLine.None
               && string.IsNullOrWhiteSpace(scene.LineText)
            ? ""
            : string.Join("\n", lines);
    }

    static string Lines(Keyframe keyframe, StoryLine storyLine, BasePrompt? basePrompt)
    {
        var lines = new List<string>();

        AddLine(lines, "Motion", keyframe.Motion);
        AddLine(lines, "Camera movement", keyframe.CameraMovement);
        AddLine(lines, "Transition", keyframe.Transition);

        // A zero or negative duration gives no length line at all.
        if (keyframe.DurationSeconds > 0)
            lines.Add(LengthLine(keyframe, basePrompt));

        AddLine(lines, "Shot type", keyframe.ShotType);
        AddLine(lines, "Angle", keyframe.Angle);

        if (storyLine != StoryLine.None)
            lines.Add($"Story line: {StoryLineNames.For(storyLine)}");

        AddLine(lines, "Why", keyframe.Why);

        return string.Join("\n", lines);
    }

    /// <remarks>The LTX-2 generation is not the cut: it carries the headroom, and its middle is
    /// the same frame, so a still cut up to that length holds. Saying so is the whole point of
    /// the line - without it the model would be asked to fill the difference.</remarks>
    static string LengthLine(Keyframe keyframe, BasePrompt? basePrompt)
    {
        var generation = GenerationLength.Of(keyframe, basePrompt);

        // For example, a 6 s generation for a 4.5 s cut reads "Length: 6 s (the cut uses 4.5 s;
        // the rest is headroom to trim)". When the generation is no longer than the cut, only the
        // duration is stated.
        return generation > keyframe.DurationSeconds
            ? $"Length: {Seconds(generation)} s (the cut uses {Seconds(keyframe.DurationSeconds)} s; the rest is headroom to trim)"
            : $"Duration: {Seconds(keyframe.DurationSeconds)} s";
    }

    /// <summary>Where the clip sits in the video - which one of how many it is, and the one it
    /// follows and the one it leads into - so each picture and clip can aim in the same
    /// direction as the rest of it.  Clips are written one at a time, and a clip has to begin
    /// from where the one before it ended.</summary>
    public static string SequenceContext(Storyboard storyboard, Keyframe keyframe)
    {
        var (position, total) = KeyframeNeighbours.PositionOf(storyboard, keyframe);
        var (previous, next) = KeyframeNeighbours.Of(storyboard, keyframe);

        var lines = new List<string>();

        // The single-shot case comes first, so a lone shot is never called the opener. A shot with
        // no previous is read as opening the video before it is checked for a next.
        if (total == 1)
            lines.Add("A single shot.");
        else if (previous is null)
            lines.Add($"Shot {position} of {total}; it opens the video.");
        else if (next is null)
            lines.Add($"Shot {position} of {total}; it closes the video.");
        else
            lines.Add($"Shot {position} of {total} in a longer video.");

        if (previous is not null)
            lines.Add("Follows: " + Describe(previous));

        if (next is not null)
            lines.Add("Leads into: " + Describe(next));

        // The scene number is named only when the storyboard spans more than one scene.
        if (storyboard.Keyframes.Select(card => card.SceneNumber).Distinct().Count() > 1)
            lines.Add($"Scene {keyframe.SceneNumber}.");

        return string.Join(" ", lines);
    }

    static string Describe(Keyframe neighbour)
    {
        // The neighbour's own direction already says what it is, in words the video model is
        // keyed on.
        var description = FirstLine(neighbour.Prompt);
        // When the prompt is empty or all blank, the neighbour is named by its shot name instead.
        if (description.Length == 0)
            description = "Shot " + neighbour.ShotName();

        // These lines are joined with spaces into one run of sentences, so each gets closing
        // punctuation unless it already ends with some.
        return description.EndsWith('.') || description.EndsWith('!') || description.EndsWith('?')
            ? description
            : description + ".";
    }

    static string FirstLine(string text)
    {
        // Returns the first non-blank line, trimmed, or an empty string when there is none.
        return text.Split('\n').Select(line => line.Trim()).FirstOrDefault(line => line.Length > 0) ?? "";
    }

    /// <summary>
    /// The invariant culture keeps a decimal point whatever the locale. For example, 4.5 gives
    /// "4.5", 4.0 gives "4" and 2.333 gives "2.33".
    /// </summary>
    public static string Seconds(double seconds) => seconds.ToString("0.##", CultureInfo.InvariantCulture);

    static string ImageLine(KeyframeImageNames? imageNames)
    {
        var images = new List<string>();

        // With no names, or only blank ones, this is empty and the paragraph is dropped.
        if (!string.IsNullOrWhiteSpace(imageNames?.Start))
            images.Add($"Start image: {imageNames.Start.Trim()}.");

        if (!string.IsNullOrWhiteSpace(imageNames?.End))
            images.Add($"End image: {imageNames.End.Trim()}.");

        return string.Join(" ", images);
    }

    static void AddLine(List<string> lines, string label, string? value)
    {
        if (!string.IsNullOrWhiteSpace(value))
            lines.Add($"{label}: {value.Trim()}");
    }
}
