namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>Who made one picture-field save. Chat and Turn are optional and stay empty when the change
/// comes from the screen.</summary>
public sealed record PictureChangeSource(string Author, string Chat = null, string Turn = null) : IPictureChangeSource
{
	/// <summary>The source used for changes made on the screen.</summary>
	public static PictureChangeSource Screen { get; } = new(Author: "Dana");
}

/// <summary>Who made a picture-field save.</summary>
public interface IPictureChangeSource
{
    string Author { get; }
    string? Chat { get; }
    string? Turn { get; }
}
