/*
 * Builds short text lines that describe what a keyframe is linked to: its characters, named by
 * sheet and by outfit when one is set, the no-one-on-screen flag, its location and its location
 * view. Any link whose target cannot be found in the storyboard is still listed, with a bracketed
 * placeholder in place of the name.
 */
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;
using System.Collections.Generic;
using System.Linq;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

public static class KeyframeLinkText
{
    public static IReadOnlyList<string> Fields(Storyboard storyboard, Keyframe keyframe)
    {
        List<string> fields = [];
        // Characters are listed only when the no-one-on-screen flag is off, so those two lines
        // never appear together.
        if (!keyframe.NoOneOnScreen && keyframe.Characters.Count > 0)
            fields.Add("characters: " + string.Join(", ", keyframe.Characters.Select(character => CharacterName(storyboard, character))));
        if (keyframe.NoOneOnScreen)
            fields.Add("no one on screen");
        if (keyframe.LocationID is Guid locationID)
            fields.Add("location: " + (storyboard.Locations
                .FirstOrDefault(location => location._id == locationID)?.Name.Trim() ?? "(a location that is not on the storyboard)"));
        // A view line needs its location to resolve, and ViewOf only looks inside that location,
        // so a view ID that belongs to another location gives the placeholder.
        if (keyframe.LocationViewID != null && KeyframeLocation.LocationOf(storyboard, keyframe) != null)
            fields.Add("location view: " + (KeyframeLocation.ViewOf(storyboard, keyframe)?.Name.Trim()
                ?? "(a view that is not one of the location's views)"));
        return fields;
    }

    private static string CharacterName(Storyboard storyboard, KeyframeCharacter character)
    {
        CharacterSheet? sheet = storyboard.CharacterSheets
            .FirstOrDefault(candidate => candidate._id == character.CharacterSheetID);
        if (sheet == null) return "(a character that is not on the storyboard)";

        // An outfit that is unset, not found or blank after trimming leaves just the sheet name,
        // e.g. "Hero" rather than "Hero ()".
        string? outfit = character.CharacterVariantID is Guid variantID
            ? sheet.Variants.FirstOrDefault(variant => variant._id == variantID)?.Outfit.Trim()
            : null;
        return string.IsNullOrEmpty(outfit)
            ? sheet.Name.Trim()
            : $"{sheet.Name.Trim()} ({outfit})";
    }
}
