using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// Reads and edits the props a storyboard carries and where they are used. A prop's state lives on
/// its card ("holding a phone") while every state of the prop shares its reference image; the
/// <see cref="Model.PropState"/> kept here is the prop's vocabulary of them. Nothing here reads the
/// database or a library.
/// </summary>
public static class StoryboardProps
{
    /// <summary>
    /// A new state, added at the end of the prop's list. The name is trimmed; it may come out
    /// empty.
    /// </summary>
    public static PropState AddState(Prop prop, string name)
    {
        // Each state gets a fresh ID, so two states with the same name stay distinct and links
        // tell them apart by ID.
        PropState state = new()
        {
            _id = Guid.NewGuid(),
            Name = name.Trim(),
        };
        // A new list is built and assigned instead of adding in place, so the list object the prop
        // held before is left unchanged.
        prop.States = prop.States.Append(state).ToList();
        return state;
    }

    /// <summary>How many cards hold a link to <paramref name="propID"/>, in any of its states.</summary>
    public static int CardsUsing(Storyboard storyboard, Guid propID) =>
        storyboard.Keyframes.Count(card => card.Props.Any(link => link.PropID == propID));

    /// <summary>How many cards use <paramref name="stateID"/>.</summary>
    public static int CardsUsingState(Storyboard storyboard, Guid stateID) =>
        storyboard.Keyframes.Count(card => card.Props.Any(link => link.PropStateID == stateID));

    /// <summary>
    /// Removes a prop from the storyboard and from every link to it on cards. False when it is
    /// not there.
    /// </summary>
    public static bool Remove(Storyboard storyboard, Guid propID)
    {
        // Checked first so that a missing prop returns false without rewriting any card's list.
        if (storyboard.Props.All(prop => prop._id != propID))
        {
            return false;
        }

        // Drops every prop with this ID, so duplicates go too.
        storyboard.Props = storyboard.Props.Where(prop => prop._id != propID).ToList();

        foreach (Keyframe card in storyboard.Keyframes)
        {
            // The whole link goes, whatever state it named, not just its state.
            card.Props = card.Props.Where(link => link.PropID != propID).ToList();
        }

        return true;
    }

    /// <summary>
    /// Removes one state everywhere it appears: from the prop's state list and from the links on
    /// cards, a link left with no state and keeping its prop. False when the prop or the state is
    /// not there.
    /// </summary>
    public static bool RemoveState(Storyboard storyboard, Guid propID, Guid stateID)
    {
        Prop? prop = storyboard.Props.FirstOrDefault(candidate => candidate._id == propID);
        // The state must belong to this prop; a state ID found only under another prop returns
        // false.
        if (prop == null || prop.States.All(state => state._id != stateID))
        {
            return false;
        }

        prop.States = prop.States.Where(state => state._id != stateID).ToList();

        foreach (Keyframe card in storyboard.Keyframes)
        {
            // Any link naming this state loses it, whatever its PropID. The link stays, so the
            // card still holds the prop with no state.
            card.Props = card.Props
                .Select(link => link.PropStateID == stateID ? link with { PropStateID = null } : link)
                .ToList();
        }

        return true;
    }

    /// <summary>
    /// The row for deleting <paramref name="prop"/>: its name, how many states it has and how many
    /// cards use it.
    /// </summary>
    public static DeleteRequestItem DeleteItem(Storyboard storyboard, Prop prop)
    {
        return new DeleteRequestItem
        {
            ID = prop._id,
            Label = $"{DisplayName(prop)} ({Count(prop.States.Count, "state")}, {UsedOn(CardsUsing(storyboard, prop._id))})",
        };
    }

    /// <summary>
    /// The row for deleting one state, carrying its prop as owner.
    /// </summary>
    public static DeleteRequestItem DeleteItem(Storyboard storyboard, Prop prop, PropState state)
    {
        return new DeleteRequestItem
        {
            ID = state._id,
            OwnerID = prop._id,
            Label = $"{DisplayName(prop)}, state {(string.IsNullOrWhiteSpace(state.Name) ? "with no name" : state.Name.Trim())} ({UsedOn(CardsUsingState(storyboard, state._id))})",
        };
    }

    private static string DisplayName(Prop prop) =>
        string.IsNullOrWhiteSpace(prop.Name) ? "an unnamed prop" : prop.Name.Trim();

    private static string UsedOn(int cards) =>
        cards == 0 ? "used on no cards" : $"used on {Count(cards, "card")}";

    /// <summary>
    /// Only exactly 1 is singular: 0 gives "0 states", 2 gives "2 cards".
    /// </summary>
    private static string Count(int count, string noun) => count == 1 ? $"1 {noun}" : $"{count} {noun}s";
}
