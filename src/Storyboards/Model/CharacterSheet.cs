using TELTATRO.Data.Core;
using TELTATRO.VideoProducerContext.Core.Domain.Shared.Model;
using System;
using System.Collections.Generic;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

/// <summary>
/// Who a storyboard's characters may be: names, what each one is, how each one
/// looks, and optionally a picture of them.
/// </summary>
public class CharacterSheet : PersistableEntity
{
    /// <summary>
    /// A blank or whitespace name falls back to "CHARACTER-" plus the id as 32 hex digits, so the
    /// friendly id is never empty. Otherwise the name is used as is, so two sheets with the same
    /// name share a friendly id.
    /// </summary>
    protected override Func<string> FriendlyIDFunc => () =>
        string.IsNullOrWhiteSpace(Name) ? $"CHARACTER-{_id:N}" : Name;

    /// <summary>The character's name</summary>
    [PlanFileMeaning("the character's name")]
    public string Name { get; set; } = "";

    /// <summary>Who the character is</summary>
    [PlanFileMeaning("who the character is")]
    public string Description { get; set; } = "";

    /// <summary>What the character looks like</summary>
    [PlanFileMeaning("what the character looks like")]
    public string Look { get; set; } = "";

    /// <summary>The character sheet image: a media item's id</summary>
    [PlanFileMeaning("the character sheet image: a media item's id")]
    public Guid? ReferenceMediaItemID { get; set; }

    /// <summary>The starter image: a media item's id</summary>
    [PlanFileMeaning("the starter image: a media item's id")]
    public Guid? StarterMediaItemID { get; set; }

    /// <summary>The prompt that draws the character sheet image</summary>
    [PlanFileMeaning("the prompt that draws the character sheet image")]
    public string PanelPrompt { get; set; } = "";

    /// <summary>The character's other outfits</summary>
    [PlanFileMeaning("the other outfits")]
    public List<CharacterVariant> Variants { get; set; } = new();

    /// <summary>
    /// Carries no PlanFileMeaning, unlike the fields above it.
    /// </summary>
    [SetByApp]
    public PictureBaseline? PictureBaseline { get; set; }

    /// <summary>The sheet this one is redrawn from: a sheet's id</summary>
    [PlanFileMeaning("the sheet this one is redrawn from: a sheet's id")]
    public Guid? SheetSourceCharacterSheetID { get; set; }

    /// <summary>A colour that marks the character; null for none</summary>
    [PlanFileMeaning("a colour that marks the character; null for none")]
    public CharacterAccent? Accent { get; set; }
}
