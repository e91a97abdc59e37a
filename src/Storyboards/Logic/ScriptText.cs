namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

/// <summary>
/// Reading a storyboard as continuous script. Scene headings come from
/// <see cref="SceneRecords"/>.
/// </summary>
public static class ScriptText
{
  /// <summary>
  /// What the script says where no narration has been typed.
  /// </summary>
  public const string NoNarration = "(no narration)";

  /// <summary>
  /// Every scene in order, each with its shots in order.
  /// </summary>
  /// <param name="storyboard">The whole storyboard.</param>
  /// <returns>The script as text.</returns>
  public static string Of(Storyboard storyboard)
  {
    var text = new System.Text.StringBuilder();

    // Scenes are grouped from the shots alone, so a scene record that no shot uses gets no heading
    // here.
    foreach (var scene in SceneGroups.Of(storyboard.Keyframes))
    {
      text.Append(SceneHeading(storyboard, scene.SceneNumber));

      // Find gives null for a scene number that no record carries, and that null is handed to
      // CueLine as it is.
      var cue = MusicPlanText.CueLine(SceneRecords.Find(storyboard, scene.SceneNumber));
      if (cue != null)
        text.Append('\n').Append(cue);

      text.Append("\n\n");

      foreach (var keyframe in scene.Keyframes)
        text.Append(ShotBlock(storyboard, keyframe)).Append("\n\n");
    }

    // The blank line added after the last shot would otherwise end the script; trimming drops it.
    // A storyboard with no shots gives an empty string.
    return text.ToString().TrimEnd();
  }

  /// <summary>
  /// Whether any shot of the storyboard has narration typed in.
  /// </summary>
  /// <param name="storyboard">The whole storyboard.</param>
  /// <returns><see langword="true"/> where at least one shot has narration.</returns>
  public static bool HasNarration(Storyboard storyboard)
    => storyboard.Keyframes.Any(keyframe => !string.IsNullOrWhiteSpace(keyframe.Narration));

  /// <summary>
  /// The heading above a scene's shots, the scene noted with the story line it serves.
  /// </summary>
  /// <param name="storyboard">The storyboard the scene belongs to.</param>
  /// <param name="sceneNumber">Which scene.</param>
  /// <returns>The heading, never <see langword="null"/>, with the story line noted only where it can be known.</returns>
  public static string SceneHeading(Storyboard storyboard, int sceneNumber)
  {
    Scene? scene = SceneRecords.Find(storyboard, sceneNumber);

    // A shot may use a scene number that has no record; the bare number still heads it.
    if ( scene == null )
      return $"Scene {sceneNumber}";

    var heading = SceneRecords.Heading(scene);

    return scene.StoryLine == StoryLine.None ? heading : $"{heading} ({StoryLineNames.For(scene.StoryLine)})";
  }

  /// <summary>
  /// A shot as a single line: its name, where it starts in the running time, and how long it
  /// holds.
  /// </summary>
  /// <param name="storyboard">The storyboard the keyframe belongs to, for where it falls.</param>
  /// <param name="keyframe">The keyframe.</param>
  /// <returns>The line.</returns>
  public static string ShotLine(Storyboard storyboard, Keyframe keyframe)
    => $"Shot {keyframe.ShotName()} · {RunningTime.Format(RunningTime.StartOf(storyboard, keyframe))}"
       + $" · {KeyframePromptComposer.Seconds(keyframe.DurationSeconds)} s";

  private static string ShotBlock(Storyboard storyboard, Keyframe keyframe)
  {
    // The narration line is always there, with a placeholder where nothing was typed, so every
    // block has at least two lines.
    var lines = new List<string>
    {
      ShotLine(storyboard, keyframe),
      string.IsNullOrWhiteSpace(keyframe.Narration) ? NoNarration : keyframe.Narration.Trim()
    };

    if ( !string.IsNullOrWhiteSpace(keyframe.Overlay) )
      lines.Add("Overlay: " + keyframe.Overlay.Trim());

    var captions = ShotCaptions.Lines(keyframe);
    if ( captions.Count > 0 )
      lines.Add("Captions: " + string.Join(" | ", captions));

    var hit = MusicPlanText.HitLine(keyframe);
    if (hit != null)
      lines.Add(hit);

    return string.Join("\n", lines);
  }
}
