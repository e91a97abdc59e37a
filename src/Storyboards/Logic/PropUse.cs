namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>One use of a prop: its name and the state it was given.</summary>
public record PropUse(string Name, string State)
{
	/// <summary>How the use is shown, made from its name and state.</summary>
	public string Label => PropLabels.Of(Name, State);
}
