using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// Works out the exact words Seedance receives for a keyframe from the
/// storyboard's base prompt. The composition settings are left out.
/// </summary>
public static class BasePromptComposer
{
    /// <summary>The video prompt for this keyframe, including movement.</summary>
    public static string Compose(BasePrompt prompt, IReadOnlyList<string>? extraLines = null)
        => Build(prompt, includeMovement: true, prompt.Lighting, prompt.Mood, extraLines);

    /// <summary>
    /// The keyframe still. Movement only moves frames that play, so a still
    /// keyframe says nothing about it.
    /// </summary>
    public static string ComposeStill(BasePrompt prompt, IReadOnlyList<string>? extraLines = null)
        => Build(prompt, includeMovement: false, prompt.Lighting, prompt.Mood, extraLines);

    /// <summary>The video prompt, the lighting and the mood being the keyframe's own.</summary>
    public static string Compose(BasePrompt prompt, KeyframeLook look, IReadOnlyList<string>? extraLines = null)
        => Build(prompt, includeMovement: true, look.Lighting.Text, look.Mood.Text, extraLines);

    /// <summary>The keyframe still, the lighting and the mood being the keyframe's own.</summary>
    public static string ComposeStill(BasePrompt prompt, KeyframeLook look, IReadOnlyList<string>? extraLines = null)
        => Build(prompt, includeMovement: false, look.Lighting.Text, look.Mood.Text, extraLines);

    /// <summary>
    /// The one place a keyframe's parts are put together. A keyframe may lock
    /// lighting and mood, or may inherit them, so which of the two it gets is
    /// the caller's, not ours.
    ///
    /// The camera control block holds the shot type, the angle, the movement
    /// (for video only) and the lens.
    /// </summary>
    private static string Build(BasePrompt prompt, bool includeMovement, string lighting, string mood, IReadOnlyList<string>? extraLines)
    {
        // Paragraphs go into the prompt in the order they are added: extra lines first, then the
        // fields, then the camera block, with Negative last.
        var lines = new List<string>();
        var extra = PromptLines.Extra(extraLines);
        // Null or empty extra lines add no paragraph at all.
        if (extra is { Length: > 0 })
        {
            lines.Add(extra);
        }

        PromptLines.Add(lines, "Style", prompt.Style);
        PromptLines.Add(lines, "Subject", prompt.Subject);
        PromptLines.Add(lines, "Action", prompt.Action);
        PromptLines.Add(lines, "Setting", prompt.Setting);
        PromptLines.Add(lines, "Lighting", lighting);
        PromptLines.Add(lines, "Mood", mood);

        // Camera entries are gathered apart so they form one paragraph under a single heading, and
        // the heading is left out when there are none.
        var camera = new List<string>();
        PromptLines.Add(camera, "Shot type", prompt.CameraControl.ShotType);
        PromptLines.Add(camera, "Angle", prompt.CameraControl.Angle);
        // Only the video prompt carries movement; a still keyframe leaves it out.
        if (includeMovement)
        {
            PromptLines.Add(camera, "Movement", prompt.CameraControl.Movement);
        }
        PromptLines.Add(camera, "Lens", prompt.CameraControl.Lens);

        if (camera.Count > 0)
        {
            lines.Add("Camera control:\n" + string.Join("\n", camera));
        }

        PromptLines.Add(lines, "Negative", prompt.Negative);
        // Paragraphs are split by a blank line, camera entries by a single newline, e.g.
        // "extra\n\nStyle…\n\nCamera control:\nShot type…".
        return string.Join("\n\n", lines);
    }
}
