using System;
using System.Collections.Generic;
using System.Linq;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// The drawer's choice of another saved sheet as a sheet's source. Every write goes through here so
/// the override and the starter image share one rule.
/// </summary>
public static class SheetSourceChoice
{
    /// <summary>Whether the drawer offers the override at all: only while the sheet has no starter image on disk.</summary>
    public static bool IsOffered(CharacterSheet sheet, IEnumerable<MediaItem> rows) =>
        ReferenceImageFiles.OnDisk(rows, sheet.StarterMediaItemID) is null;

    /// <summary>
    /// Picks another saved sheet as the source. Ignored while a starter image is already picked,
    /// matching the drawer where the override only exists without one.
    /// </summary>
    public static bool Set(CharacterSheet sheet, IEnumerable<MediaItem> rows, Guid sourceCharacterSheetID)
    {
        // While a starter image is on disk, the saved override is left as it was and false is
        // returned.
        if (!IsOffered(sheet, rows)) return false;
        sheet.SheetSourceCharacterSheetID = sourceCharacterSheetID;
        return true;
    }

    /// <summary>Back to the fill-in line: no override.</summary>
    public static void Clear(CharacterSheet sheet) => sheet.SheetSourceCharacterSheetID = null;

    /// <summary>
    /// Picks (or clears) the starter image. Setting the starter image always clears the override.
    /// </summary>
    public static void SetStarter(CharacterSheet sheet, Guid? starterMediaItemID)
    {
        // The override is cleared even when the starter is set to null, so clearing the starter
        // goes back to the fill-in line rather than an old override.
        sheet.StarterMediaItemID = starterMediaItemID;
        Clear(sheet);
    }

    /// <summary>
    /// Which candidate the saved override points at: offered, set and still among the candidates,
    /// else null.
    /// </summary>
    public static SheetSourceCandidate? Saved(
        Storyboard storyboard, CharacterSheet sheet, IEnumerable<MediaItem> rows)
    {
        // Materialized once, because IsOffered and Candidates both read it.
        var files = rows.ToList();
        // A saved override hidden by a starter on disk is ignored here, not erased. A source that
        // lost its file or left the storyboard also gives null.
        if (!IsOffered(sheet, files) || sheet.SheetSourceCharacterSheetID is not { } ownerID) return null;
        return SheetRedrawComposer.Candidates(storyboard, sheet, files)
            .FirstOrDefault(candidate => candidate.CharacterSheetID == ownerID);
    }
}
