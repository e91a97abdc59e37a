/*
 * The base prompt's default camera, as four free-text fields that start empty.
 */
namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

public class CameraControl
{
    public string ShotType { get; set; } = "";
    public string Angle { get; set; } = "";
    public string Movement { get; set; } = "";
    public string Lens { get; set; } = "";
}
