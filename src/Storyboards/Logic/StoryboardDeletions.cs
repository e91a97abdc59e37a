/*
 * Applies one delete request to a stored storyboard, choosing the work by the request's kind
 * string. Perform loads the storyboard and hands it to a private remover, which changes the loaded
 * storyboard and returns how many targets it affected. The storyboard is saved only when that
 * count is above zero. Whole-storyboard and media file deletion take separate paths that never
 * call Save.
 */
using TELTATRO.FilesContext.Core.Keys;
using TELTATRO.FilesContext.Core.Stores;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Commands;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Queries;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Queries;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>Deletes the cards, scenes, characters, outfits, props, locations, views and media
/// files of a storyboard, or makes views the main view of their location. The storyboard is saved
/// when anything in it changed.</summary>
public sealed class StoryboardDeletions
{
    /// <summary>
    /// The file store is optional because only media file deletion uses it.
    /// </summary>
    public StoryboardDeletions(IStoryboardQueries queries, IStoryboardCommands commands,
        IMediaItemQueries media, IFileCommands? files = null)
    {
        _queries = queries;
        _commands = commands;
        _media = media;
        _files = files;
    }

    private readonly IStoryboardQueries _queries;
    private readonly IStoryboardCommands _commands;
    private readonly IMediaItemQueries _media;
    private readonly IFileCommands? _files;

    /// <summary>Performs one deletion request and reports what it did.</summary>
    public async Task<string> Perform(DeleteRequest request, CancellationToken token = default)
    {
        // Duplicate IDs collapse here, so reported totals are over distinct IDs.
        var ids = request.Items.Select(item => item.ID).ToHashSet();
        if (request.Kind == "storyboard")
        {
            // Deletes by ID without loading the storyboard first; the item IDs are not used.
            await _commands.Delete(request.StoryboardID, token);
            return "Deleted the storyboard.";
        }

        // A missing storyboard throws rather than reporting zero deletions.
        var storyboard = await _queries.ByID(request.StoryboardID, token)
            ?? throw new InvalidOperationException("The storyboard is already gone.");
        if (request.Kind == "mediaFiles")
        {
            // File deletion changes no storyboard data, so it returns before the save step.
            return await DeleteFiles(storyboard, ids, token);
        }
        // IDs that match nothing add nothing to the count. An unknown kind throws before anything
        // is saved.
        var count = request.Kind switch
        {
            "cards" => RemoveCards(storyboard, ids),
            "scenes" => RemoveScenes(storyboard, ids),
            "characterSheets" => RemoveSheets(storyboard, ids),
            "outfits" => RemoveOutfits(storyboard, ids),
            "props" => ids.Count(id => StoryboardProps.Remove(storyboard, id)),
            "propStates" => RemoveStates(storyboard, ids),
            "locations" => ids.Count(id => Locations.Remove(storyboard, id)),
            "locationViews" => RemoveViews(storyboard, ids),
            "locationMain" => ReplaceMains(storyboard, request.Items),
            _ => throw new InvalidOperationException($"A delete request of kind \"{request.Kind}\" is not known.")
        };
        // When nothing matched, the unchanged storyboard is not written back.
        if (count > 0)
        {
            await _commands.Save(storyboard, token);
        }
        // For example, three distinct view IDs of which two became main views yield "Made 2 of 3
        // views the main view of their location."
        return request.Kind == "locationMain"
            ? $"Made {count} of {ids.Count} views the main view of their location."
            : $"Deleted {count} of {ids.Count} {request.Kind}.";
    }

    /// <summary>Deletes the picked files, each inside the storyboard's own folder.</summary>
    private async Task<string> DeleteFiles(Storyboard storyboard, HashSet<Guid> ids, CancellationToken token)
    {
        // Checked before the loop, so no media lookups happen on a host without a file store.
        var files = _files ?? throw new InvalidOperationException("This host has no file store to delete media files from.");

        var deleted = 0;
        foreach (var id in ids)
        {
            var item = await _media.ByID(id, token);
            // Items that no longer exist, or whose path is not under the storyboard's bin folder,
            // are skipped and not counted.
            if (item is not null && RelativePath.IsUnder(item.RelativePath, storyboard.BinFolder))
            {
                await files.Delete(item.RelativePath, token);
                deleted++;
            }
        }
        // With three IDs where one is missing and one lies outside the folder, this reads "Deleted
        // 1 of 3 files."
        return $"Deleted {deleted} of {ids.Count} files.";
    }

    /// <summary>Removes cards from the flow.</summary>
    private static int RemoveCards(Storyboard storyboard, HashSet<Guid> ids)
    {
        var before = storyboard.Keyframes.Count;
        storyboard.Keyframes = storyboard.Keyframes.Where(card => !ids.Contains(card._id)).ToList();
        // The count is the drop in length, so five cards with two matching IDs returns 2.
        return before - storyboard.Keyframes.Count;
    }

    /// <summary>Removes scenes.</summary>
    private static int RemoveScenes(Storyboard storyboard, HashSet<Guid> ids)
    {
        var before = storyboard.Scenes.Count;
        storyboard.Scenes = storyboard.Scenes.Where(scene => !ids.Contains(scene._id)).ToList();
        return before - storyboard.Scenes.Count;
    }

    /// <summary>Removes characters, dropping their links from every card and clearing the source
    /// of any character that was derived from one of them.</summary>
    private static int RemoveSheets(Storyboard storyboard, HashSet<Guid> ids)
    {
        var before = storyboard.CharacterSheets.Count;
        // Sheets are filtered first, so the loop below visits only surviving sheets.
        storyboard.CharacterSheets = storyboard.CharacterSheets.Where(sheet => !ids.Contains(sheet._id)).ToList();
        // A surviving sheet derived from a removed one keeps existing; only its source link is
        // cleared.
        foreach (var sheet in storyboard.CharacterSheets.Where(sheet => sheet.SheetSourceCharacterSheetID is { } source && ids.Contains(source)))
        {
            sheet.SheetSourceCharacterSheetID = null;
        }
        foreach (var keyframe in storyboard.Keyframes)
        {
            // Card links to removed sheets are dropped so no card points at a missing character.
            keyframe.Characters = keyframe.Characters.Where(link => !ids.Contains(link.CharacterSheetID)).ToList();
        }
        return before - storyboard.CharacterSheets.Count;
    }

    /// <summary>Deletes outfits and clears them off any card character that wore one.</summary>
    private static int RemoveOutfits(Storyboard storyboard, HashSet<Guid> ids)
    {
        var removed = 0;
        foreach (var sheet in storyboard.CharacterSheets)
        {
            // Counted before filtering, since afterwards the matching variants are gone.
            removed += sheet.Variants.Count(variant => ids.Contains(variant._id));
            sheet.Variants = sheet.Variants.Where(variant => !ids.Contains(variant._id)).ToList();
        }
        foreach (var keyframe in storyboard.Keyframes)
        {
            // The character stays on the card; only the worn outfit is cleared, through a copy of
            // the link with a null variant ID.
            keyframe.Characters = keyframe.Characters
                .Select(link => link.CharacterVariantID is { } wornID && ids.Contains(wornID)
                    ? link with { CharacterVariantID = null }
                    : link)
                .ToList();
        }
        return removed;
    }

    /// <summary>Deletes prop states from the props that own them.</summary>
    private static int RemoveStates(Storyboard storyboard, HashSet<Guid> ids)
    {
        // A state with no owning prop is skipped without calling RemoveState, and only calls that
        // return true are counted.
        return ids.Count(stateID =>
            TakeTargets.OwnerOfState(storyboard, stateID) is { } owner
            && StoryboardProps.RemoveState(storyboard, owner._id, stateID));
    }

    /// <summary>Makes each chosen view its location's main view.</summary>
    private static int ReplaceMains(Storyboard storyboard, IEnumerable<DeleteRequestItem> items)
    {
        // Uses the items rather than the distinct ID set because each needs its owner ID; items
        // without one are skipped.
        return items.Count(item => item.OwnerID is { } ownerID && LocationViews.ReplaceMain(storyboard, ownerID, item.ID));
    }

    /// <summary>Removes views from the locations that own them.</summary>
    private static int RemoveViews(Storyboard storyboard, HashSet<Guid> ids)
    {
        // Finds the owning location, then removes the view from it, counting only removals that
        // return true.
        return ids.Count(viewID =>
            TakeTargets.OwnerOfView(storyboard, viewID) is { } owner
            && LocationViews.Remove(storyboard, owner._id, viewID));
    }
}
