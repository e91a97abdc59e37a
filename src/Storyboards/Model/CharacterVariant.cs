using TELTATRO.Data.Core;
using TELTATRO.VideoProducerContext.Core.Domain.Shared.Model;
using System;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

/// <summary>
/// One of a character's other outfits; <see cref="MediaItemID"/> is its picture.
/// </summary>
public class CharacterVariant : PersistableEntity
{
    /// <summary>
    /// A blank or whitespace outfit falls back to "VARIANT-" plus the id as 32 hex digits.
    /// Otherwise the outfit name is used as is, so two outfits with the same name share a friendly
    /// id.
    /// </summary>
    protected override Func<string> FriendlyIDFunc => () =>
        string.IsNullOrWhiteSpace(Outfit) ? $"VARIANT-{_id:N}" : Outfit;

    /// <summary>The outfit's name</summary>
    [PlanFileMeaning("the outfit's name")]
    public string Outfit { get; set; } = "";

    /// <summary>What the outfit looks like</summary>
    [PlanFileMeaning("what the outfit looks like")]
    public string Prompt { get; set; } = "";

    /// <summary>The outfit image: a media item's id</summary>
    [PlanFileMeaning("the outfit image: a media item's id")]
    public Guid? MediaItemID { get; set; }

    /// <summary>
    /// Carries no PlanFileMeaning, unlike the fields above it.
    /// </summary>
    [SetByApp]
    public PictureBaseline? PictureBaseline { get; set; }
}
