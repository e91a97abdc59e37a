using TELTATRO.Data.Core;
using TELTATRO.VideoProducerContext.Core.Domain.Shared.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

/// <summary>
/// A place in the story, kept across the whole project, with its views.
/// </summary>
public class Location : PersistableEntity
{
    [PlanFileMeaning("the place's name")]
    public string Name { get; set; } = "";

    /// <summary>
    /// A shot whose LocationViewID is null uses this image, and each view is a change from it.
    /// </summary>
    [PlanFileMeaning("the main image: a media item's id")]
    public Guid? ReferenceMediaItemID { get; set; }

    [PlanFileMeaning("the prompt that draws the empty place")]
    public string BackdropPrompt { get; set; } = "";

    [SetByApp]
    public PictureBaseline? PictureBaseline { get; set; }

    [PlanFileMeaning("free notes")]
    public string Notes { get; set; } = "";

    [PlanFileMeaning("line and background colours; null for none")]
    public LocationTint? Tint { get; set; }

    // The shot falls back to these when it sets none.
    [PlanFileMeaning("the lighting for shots set here; blank follows the base prompt")]
    public string Lighting { get; set; } = "";

    [PlanFileMeaning("the mood for shots set here; blank follows the base prompt")]
    public string Mood { get; set; } = "";

    /// <summary>
    /// A shot picks one of these through its LocationViewID.
    /// </summary>
    [PlanFileMeaning("the same place drawn differently")]
    public List<LocationView> Views { get; set; } = [];

    /// <summary>
    /// Uses Name as typed when it has any non-space text. Otherwise it is LOCATION- and the id as
    /// 32 hex digits without hyphens.
    /// </summary>
    protected override Func<string> FriendlyIDFunc =>
        () => string.IsNullOrWhiteSpace(Name) ? $"LOCATION-{_id:N}" : Name;
}

/// <summary>
/// One of a location's views: a name and the prompt that changes the main image, showing the
/// same place differently.
/// </summary>
public class LocationView : PersistableEntity
{
    [PlanFileMeaning("the view's name")]
    public string Name { get; set; } = "";

    [PlanFileMeaning("the view's image: a media item's id")]
    public Guid? MediaItemID { get; set; }

    [PlanFileMeaning("what changes from the main image")]
    public string Prompt { get; set; } = "";

    [SetByApp]
    public PictureBaseline? PictureBaseline { get; set; }

    /// <summary>
    /// For a shot, the order is the shot, then this view, then the location, then the base prompt.
    /// </summary>
    [PlanFileMeaning("blank follows the location")]
    public string Lighting { get; set; } = "";

    [PlanFileMeaning("blank follows the location")]
    public string Mood { get; set; } = "";

    /// <summary>
    /// Same fallback as the location's id, with VIEW- in front.
    /// </summary>
    protected override Func<string> FriendlyIDFunc =>
        () => string.IsNullOrWhiteSpace(Name) ? $"VIEW-{_id:N}" : Name;
}

/// <summary>
/// Line and background colours for one place.
/// </summary>
public class LocationTint
{
    public string LineColour { get; set; } = "";

    public string BackgroundColour { get; set; } = "";
}
