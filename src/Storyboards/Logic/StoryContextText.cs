using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// Formats the storyboard's scenes and story lines as the plain text the chat shows and the model
/// reads, with the scene numbers a card can refer to.
/// </summary>
public static class StoryContextText
{
    /// <summary>The story lines, one labelled paragraph per line.</summary>
    public static string Story(Storyboard storyboard)
    {
        IReadOnlyList<StoryLineGroup> groups = StoryLines.Of(storyboard);

        // Scenes with no story line are in no group, so a storyboard whose scenes all have none
        // also gives an empty string rather than five "no scene yet" lines.
        if (groups.All(group => group.Scenes.Count == 0))
        {
            return "";
        }

        // A line with no scene yet is stated rather than omitted, so the model knows
        // nothing has been written there.
        IEnumerable<string> lines = groups.SelectMany(group =>
            group.Scenes.Count == 0
                ? [$"{StoryLineNames.For(group.Line)}: no scene yet"]
                : group.Scenes.Select(scene =>
                    $"{StoryLineNames.For(group.Line)}: {SceneRecords.Heading(scene)}{LineText(scene)}"));

        // For example "Setup: <heading>: <line text>", or just "Setup: <heading>" when the line
        // text is blank.
        return string.Join("\n", lines);
    }

    /// <summary>Every scene whole, with its story lines and the sentence it speaks.</summary>
    public static string Scenes(Storyboard storyboard)
    {
        IEnumerable<string> blocks = storyboard.Scenes
            .OrderBy(scene => scene.Number)
            .Select(scene =>
            {
                List<string> lines = [$"### {SceneRecords.Heading(scene)}{ContextIDs.Tag(scene._id)}"];

                // A scene with no line gets no "Story line" row rather than "No line".
                if (scene.StoryLine != StoryLine.None)
                {
                    lines.Add($"Story line: {StoryLineNames.For(scene.StoryLine)}");
                }

                // Blank or whitespace-only fields add no row, so a block may be just its heading.
                AddLine(lines, "Line text", scene.LineText);
                AddLine(lines, "Picture", scene.Picture);
                AddLine(lines, "People", scene.People);
                AddLine(lines, "Place", scene.Place);
                AddLine(lines, "Gesture", scene.Gesture);
                return string.Join("\n", lines);
            });

        // A blank line separates scenes; no scenes gives an empty string.
        return string.Join("\n\n", blocks);
    }

    private static string LineText(Scene scene) =>
        string.IsNullOrWhiteSpace(scene.LineText) ? "" : $": {scene.LineText.Trim()}";

    private static void AddLine(List<string> lines, string label, string value)
    {
        if (!string.IsNullOrWhiteSpace(value))
        {
            lines.Add($"{label}: {value.Trim()}");
        }
    }
}
