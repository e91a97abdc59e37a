using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// Names the file a separate prompt's piece of a keyframe takes.
/// A keyframe is its start-image takes plus, for each separate prompt, one piece
/// for each character or location the shot assigns to it. Those pieces are
/// composited before the page goes to the picture model, so they are never uploaded
/// and generating them costs nothing.
/// </summary>
/// <remarks>
/// The name pairs the shot with the character or location, so chasing a problem
/// goes straight from a finding to the file behind it. The <c>-piece</c> ending
/// keeps the name out of the reach of the shot's Start image names: a concurrent
/// Start-image generation proposes those names itself and would otherwise reserve
/// the very file the piece needs. Everything else — the prompt words, the
/// reference photographs, the colour rule, the size of the finished page — is kept
/// by <c>KeyframeGeneration.Piece</c>; only the name is decided here, one step
/// earlier, which the piece prompt puts on the page as its saved file.
/// </remarks>
public static class PieceFileNames
{
	private const int MostNamesTried = 1000;

	/// <summary>
	/// A name for the piece's file that nothing already takes.
	/// A second version of the same shot and character — another take of their page
	/// when the first comes out wrong, as plain word-for-word repetition usually does —
	/// lands on a fresh name rather than on the old file, whose Produce off switch most
	/// likely already holds.
	/// </summary>
	public static string Expected(Storyboard storyboard, Keyframe keyframe, SeparatePrompt piece, Func<string, bool> isTaken)
	{
		// The slug follows the shot stem, so every piece of one shot shares a prefix and differs
		// only by character, "props" or "empty-room".
		var stem = TakeFileNames.ShotStem(keyframe) + "-" + PieceSlug(storyboard, piece) + "-piece";
		for (var n = 1; n <= MostNamesTried; n++)
		{
			// The first try has no number, and later tries add -2, -3 and so on up to -1000, so a
			// lone piece keeps the plain name.
			var save = "generated/shots/" + (n == 1 ? stem : $"{stem}-{n}")
				+ TakeFileNames.DefaultExtension(TakeTargetKind.StartImage);
			if (!isTaken(TakeFileNames.StorePath(storyboard, save)))
				return save;
		}

		// Once every numbered name is taken, a GUID in N format (32 hex digits, no hyphens) ends
		// the stem instead, so a name is always returned.
		return $"generated/shots/{stem}-{Guid.NewGuid():N}{TakeFileNames.DefaultExtension(TakeTargetKind.StartImage)}";
	}

	private static string PieceSlug(Storyboard storyboard, SeparatePrompt piece)
	{
		// A piece with no character sheet is either props alone or an empty room.
		if (piece.CharacterSheetID is not { } sheetID)
			return piece.IsPropsAlone ? "props" : "empty-room";

		var sheet = storyboard.CharacterSheets.FirstOrDefault(s => s._id == sheetID);
		var slug = sheet is not null ? TakeFileNames.Slug(sheet.Name) : "";
		// A sheet that is gone, or whose name slugs to nothing, falls back to the first 8 hex
		// digits of its ID, so the slug is never empty.
		return slug.Length > 0 ? slug : "character-" + sheetID.ToString("N")[..8];
	}
}
