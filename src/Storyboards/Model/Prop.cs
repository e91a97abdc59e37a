/*
 * Holds a prop that is kept across the whole project: its name, texts describing how it looks, a
 * prompt, a reference image, a colour rule and a list of other states. Each PropState is a stored
 * child with its own name, prompt change and image. Both types get a friendly id from Name, and
 * when the name is blank or only whitespace they fall back to a prefix followed by the entity's
 * _id as 32 hex digits.
 */
using TELTATRO.Data.Core;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;
using TELTATRO.VideoProducerContext.Core.Domain.Shared.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

/// <summary>
/// A prop drawn once and kept across the project, with its colour rule and its other states.
/// </summary>
public class Prop : PersistableEntity
{
    [PlanFileMeaning("the prop's name")]
    public string Name { get; set; } = "";

    /// <summary>
    /// For people only: these notes are never sent to an image tool, while Look, Size and Never
    /// describe the picture.
    /// </summary>
    [PlanFileMeaning("what the prop is in the story; notes for people, never sent to an image tool")]
    public string Description { get; set; } = "";

    [PlanFileMeaning("what the prop looks like")]
    public string Look { get; set; } = "";

    [PlanFileMeaning("how big the prop is")]
    public string Size { get; set; } = "";

    [PlanFileMeaning("what the prop must never look like or do")]
    public string Never { get; set; } = "";

    /// <summary>
    /// Blank means the composed prompt is used instead.
    /// </summary>
    [PlanFileMeaning("the prompt that draws the prop's reference image; blank uses the composed one")]
    public string PropPrompt { get; set; } = "";

    [PlanFileMeaning("the prop's main image: a media item's id")]
    public Guid? ReferenceMediaItemID { get; set; }

    /// <summary>
    /// Marked SetByApp: the linked picture and its field snapshot.
    /// </summary>
    [SetByApp]
    public PictureBaseline? PictureBaseline { get; set; }

    [PlanFileMeaning("FollowStoryboard, AlwaysColour or BlackAndWhite")]
    public PropColourRule ColourRule { get; set; }

    [PlanFileMeaning("the prop's other states")]
    public List<PropState> States { get; set; } = [];

    /// <summary>
    /// For example, a Name of "  " gives "PROP-" followed by the id's 32 hex digits with no
    /// hyphens.
    /// </summary>
    protected override Func<string> FriendlyIDFunc =>
        () => string.IsNullOrWhiteSpace(Name) ? $"PROP-{_id:N}" : Name;
}

/// <summary>
/// One of a prop's states, shown as an additional image with its own name and prompt change.
/// </summary>
public class PropState : PersistableEntity
{
    [PlanFileMeaning("the state's name")]
    public string Name { get; set; } = "";

    /// <summary>
    /// Only the change from the prop's main look, not a full prompt.
    /// </summary>
    [PlanFileMeaning("what changes from the main look")]
    public string Prompt { get; set; } = "";

    [PlanFileMeaning("the state's image: a media item's id")]
    public Guid? MediaItemID { get; set; }

    [SetByApp]
    public PictureBaseline? PictureBaseline { get; set; }

    /// <summary>
    /// Same fallback as Prop, with "STATE-" as the prefix.
    /// </summary>
    protected override Func<string> FriendlyIDFunc =>
        () => string.IsNullOrWhiteSpace(Name) ? $"STATE-{_id:N}" : Name;
}
