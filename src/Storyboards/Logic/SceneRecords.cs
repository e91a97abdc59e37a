namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

using System.Linq;
using Model;

/// <summary>
/// Finding, numbering and naming the scenes of a storyboard.
/// </summary>
public static class SceneRecords
{
  /// <summary>
  /// The scene record with the given number.
  /// </summary>
  /// <param name="storyboard">The storyboard.</param>
  /// <param name="sceneNumber">Which scene.</param>
  /// <returns>The scene, or <see langword="null"/> where there is no record of it.</returns>
  public static Scene? Find(Storyboard storyboard, int sceneNumber)
    => storyboard.Scenes.FirstOrDefault(scene => scene.Number == sceneNumber);

  /// <summary>
  /// Every scene number in use, by a shot or by a scene record, once each and in order.
  /// </summary>
  /// <param name="storyboard">The storyboard.</param>
  /// <returns>The numbers.</returns>
  public static IReadOnlyList<int> Numbers(Storyboard storyboard)
    => storyboard.Keyframes.Select(keyframe => keyframe.SceneNumber)
      .Concat(storyboard.Scenes.Select(scene => scene.Number))
      .Distinct()
      .Order()
      .ToList();

  /// <summary>
  /// The scene's number, with its title where it has one.
  /// </summary>
  /// <param name="scene">The scene.</param>
  /// <returns>The heading.</returns>
  public static string Heading(Scene scene)
    => string.IsNullOrWhiteSpace(scene.Title)
      ? $"Scene {scene.Number}"
      : $"Scene {scene.Number}, {scene.Title.Trim()}";

  /// <summary>
  /// The number after the highest one in use, 1 where none is.
  /// </summary>
  /// <param name="storyboard">The storyboard.</param>
  /// <returns>The number.</returns>
  public static int NextUnusedNumber(Storyboard storyboard)
    => Numbers(storyboard).DefaultIfEmpty(0).Max() + 1;
}
