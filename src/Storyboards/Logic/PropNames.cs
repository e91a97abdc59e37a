using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// Why a prop's rows would not go to disk: why a set of prop edits would not be let
/// through. A model names a prop and a state by writing their name into a script, and
/// two rows with one name make that script say which was meant that the server cannot
/// know.
/// </summary>
public static class PropNames
{
	/// <summary>
	/// Why the prop rows would not go to disk, or nothing — the final check that
	/// refuses a save, by which time every edit has been made.
	/// </summary>
	public static string? Refusal(Storyboard storyboard)
	{
		// Stops at the first prop that fails, so only one reason is shown even when several props
		// are wrong.
		foreach (var prop in storyboard.Props)
		{
			var refusal = Refusal(storyboard, prop);
			if (refusal is not null)
				return refusal;
		}

		return null;
	}

	/// <summary>
	/// Why a given prop's rows would not go to disk, or nothing.
	/// </summary>
	public static string? Refusal(Storyboard storyboard, Prop prop)
	{
		var name = prop.Name.Trim();
		if (name.Length == 0)
			return "A prop needs a name.";

		// ReferenceEquals keeps the prop from matching itself. Two rows whose names differ only in
		// spacing or capitals each fail.
		if (storyboard.Props.Any(other => !ReferenceEquals(other, prop) && Same(other.Name, name)))
			return "The storyboard already has a prop named \"" + name + "\". Names are compared without regard to capitals.";

		// States are checked in their stored order, and the first blank or duplicate name is the
		// one reported.
		foreach (var state in prop.States)
		{
			var stateName = state.Name.Trim();
			if (stateName.Length == 0)
				return "A state of \"" + name + "\" needs a name.";

			// Uniqueness holds only within one prop, so states of different props may share a
			// name.
			if (prop.States.Any(other => !ReferenceEquals(other, state) && Same(other.Name, stateName)))
				return $"\"{name}\" already has a state named \"{stateName}\". Names are compared without regard to capitals.";
		}

		return null;
	}

	private static bool Same(string first, string second) =>
		string.Equals(first.Trim(), second.Trim(), StringComparison.OrdinalIgnoreCase);
}
