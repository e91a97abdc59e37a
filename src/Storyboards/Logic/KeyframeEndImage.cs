using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// The picture drawn last in a keyframe, whatever makes the keyframe.
/// </summary>
/// <remarks>
/// A keyframe's own end image when it sets one; a keyframe that sets none ends on the image of the next
/// keyframe.
/// </remarks>
public static class KeyframeEndImage
{
	/// <summary>
	/// A keyframe's own end image wins even when the next keyframe has an image. With no end image
	/// and no next keyframe, the result is null.
	/// </summary>
	public static Guid? Of(Storyboard storyboard, Keyframe keyframe) =>
		keyframe.EndImageMediaItemID ?? KeyframeNeighbours.Of(storyboard, keyframe).After?.ImageMediaItemID;
}
