using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// What a prop reference sheet's image style is filed and named under: the prop's own label
/// rows, so a look pick keeps its own list of variants, of states and a view that do not
/// agree for another.
/// </summary>
public static class PropLabels
{
	public static string Of(Prop prop, PropState? state) => Of(prop.Name, state?.Name);

	public static string Of(string propName, string? stateName)
	{
		var name = propName.Trim();
		var state = stateName?.Trim() ?? "";
		// (" Lamp ", "lit") gives "Prop: Lamp, state lit", ("", "lit") gives "Prop, state lit",
		// and ("", null) gives "Prop".
		var label = name.Length == 0 ? "Prop" : "Prop: " + name;
		return state.Length == 0 ? label : label + ", state " + state;
	}
}
