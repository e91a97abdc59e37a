using System;
using System.Collections.Generic;
using System.Linq;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>Resolves a stored media item link to a reference image on disk.</summary>
public static class ReferenceImageFiles
{
	/// <summary>The media item behind an ID, when an ID is given and the item is not flagged missing.</summary>
	public static MediaItem? OnDisk(IEnumerable<MediaItem> rows, Guid? mediaItemID) =>
		mediaItemID is not { } id ? null : rows.FirstOrDefault(row => row._id == id && !row.IsMissing);

	/// <summary>The file name with no folder.</summary>
	public static string NameOf(MediaItem row)
	{
		// LastIndexOf gives -1 with no slash, so the start is 0 and the whole path is kept. For
		// example, "props/cup.png" gives "cup.png".
		var slash = row.RelativePath.LastIndexOf('/') + 1;
		return row.RelativePath[slash..];
	}

	/// <summary>The relative path with backslashes, for showing it to a person.</summary>
	public static string FileForPeople(MediaItem row) => row.RelativePath.Replace('/', '\\');

	/// <summary>The reference image for an item, when it is present and on disk: its file name and the given label.</summary>
	public static ReferenceImageName? Named(IEnumerable<MediaItem> rows, Guid? mediaItemID, string label)
	{
		// Null when no ID is given, no row has it, or the row is flagged missing.
		var row = OnDisk(rows, mediaItemID);
		return row is null ? null : new ReferenceImageName(NameOf(row), label);
	}
}
