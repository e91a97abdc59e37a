using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// Builds the full image prompt for one keyframe still from the parts an image is drawn from.
/// </summary>
/// <remarks>
/// <para>
/// One paragraph per part, not one long line: the storyboard's base prompt with the keyframe's look, the
/// style reference line when one is attached, each character in the keyframe with its look, each prop,
/// the character sheet line when a sheet is attached, the colour rules, the location, the scene's
/// picture, the prompt the keyframe was saved with, its camera lines, then where each attached image is.
/// Empty parts are left out.
/// </para>
/// </remarks>
public static class KeyframeImagePromptComposer
{
	/// <summary>
	/// Said on every keyframe that draws a person with an attached character sheet, so the cast's own
	/// look — skin, hair, clothes — is read from the sheet and not from the storyboard's rough pictures.
	/// </summary>
	/// <remarks>
	/// The storyboard's sketches are its best picture of one scene's beat, but the generator tends to
	/// take faces from them rather than from the sheet. This forbids the sketch's look by name.
	/// </remarks>
	public const string SheetsBeatSketches = "Faces, hair and clothes come only from the attached character sheets, never from storyboard sketches or earlier images.";

	public static string Compose(
		Storyboard storyboard,
		Keyframe keyframe,
		IReadOnlyList<ReferenceImageName>? referenceImages = null,
		IReadOnlyList<string>? extraLines = null)
	{
		// The base paragraph always comes first. The order of the adds below is the order the
		// generator reads the parts in.
		List<string> paragraphs = [
			BasePromptComposer.ComposeStill(storyboard.BasePrompt,
				KeyframeLook.Of(storyboard, keyframe), extraLines)
		];

		if (ReferenceImageLine.HasStyleReference(referenceImages))
			paragraphs.Add("Match the drawing style of the attached style reference image.");

		// When no one is on screen, linked characters add nothing, and the sheet line below is
		// skipped too.
		if (!keyframe.NoOneOnScreen)
			paragraphs.AddRange(keyframe.Characters.Select(link =>
				CharacterParagraph(storyboard, link)));

		paragraphs.AddRange(PropParagraphs.Of(storyboard, keyframe));

		// Said only when a sheet is actually attached; a keyframe with no sheet has nothing to take the
		// look from.
		if (AttachesACharacterSheet(storyboard, keyframe, referenceImages))
			paragraphs.Add(SheetsBeatSketches);

		paragraphs.Add(ColourRules.LineFor(storyboard));
		paragraphs.Add(LocationParagraph(storyboard, keyframe));
		paragraphs.Add(ScenePicture(storyboard, keyframe));
		paragraphs.Add(keyframe.Prompt);
		paragraphs.Add(ShotLines(keyframe));
		paragraphs.Add(ReferenceImageLine.Of(referenceImages));

		// Blank or null parts, such as an unset prompt or an unknown character, are dropped before
		// trimming. The rest are kept apart by one empty line.
		return string.Join("\n\n", paragraphs
			.Where(paragraph => !string.IsNullOrWhiteSpace(paragraph))
			.Select(paragraph => paragraph.Trim()));
	}

	/// <summary>
	/// "Kid: plain white t-shirt, blue jeans, no logos", then the chosen variant's Outfit line, then the
	/// character's accent sentence, each on its own line.
	/// </summary>
	internal static string CharacterParagraph(Storyboard storyboard,
		KeyframeCharacter link)
	{
		// Unknown characters (a link to a sheet that no longer exists) contribute an empty paragraph,
		// which the caller filters out.
		CharacterSheet? sheet = storyboard.CharacterSheets.FirstOrDefault(candidate => candidate._id == link.CharacterSheetID);
		// The caller's blank filter drops this empty paragraph.
		if (sheet is null) return "";

		string name = sheet.Name.Trim();
		string look = sheet.Look.Trim();
		List<string> lines = [];
		// When only one of name and look is set, it stands alone with no colon. For example, a
		// name "Kid" with no look gives "Kid".
		if (name.Length > 0 && look.Length > 0) lines.Add(name + ": " + look);
		else if (name.Length + look.Length > 0) lines.Add(name + look);

		// A link to a variant that no longer exists adds no Outfit line.
		CharacterVariant? variant = link.CharacterVariantID is { } variantID
			? sheet.Variants.FirstOrDefault(candidate => candidate._id == variantID)
			: null;

		PromptLines.Add(lines, "Outfit", variant?.Outfit);

		// The accent sentence may be empty. The filter below removes it instead of leaving a blank
		// line.
		lines.Add(CharacterAccents.Sentence(sheet));

		return string.Join("\n", lines.Where(line => line.Length > 0));
	}

	/// <summary>
	/// True only when someone is on screen and one of the keyframe's character images is among the
	/// attached reference images, found by its label.
	/// </summary>
	private static bool AttachesACharacterSheet(
		Storyboard storyboard,
		Keyframe keyframe,
		IReadOnlyList<ReferenceImageName>? referenceImages) =>
		!keyframe.NoOneOnScreen
		&& KeyframeReferenceImages.CharacterImages(storyboard, keyframe)
			.Any(image => ReferenceImageLine.HasLabel(referenceImages, image.Label));

	/// <summary>
	/// "Location: the servery, seen from the serving hatch." — the location's name and the view's name,
	/// then the location's backdrop, lighting and mood, then its colour tints. Empty for a keyframe with
	/// no location.
	/// </summary>
	internal static string LocationParagraph(Storyboard storyboard,
		Keyframe keyframe)
	{
		Location? locationRecord = KeyframeLocation.LocationOf(storyboard, keyframe);
		if (locationRecord is null) return "";

		LocationView? view = KeyframeLocation.ViewOf(storyboard, keyframe);
		string name = locationRecord.Name.Trim();
		string viewName = view?.Name.Trim() ?? "";
		// Without a location name there is no identity sentence, even when the view has a name. A
		// view alone is never said.
		string identity =
			name.Length == 0 ? "" :
			viewName.Length == 0 ? "Location: " + name + "." :
			$"Location: {name}, {viewName}.";

		string description = LocationPrompt.WithoutClosingLine(
			locationRecord.BackdropPrompt, locationRecord.Lighting, locationRecord.Mood).Trim();

		// The identity, description and tints form one paragraph joined by spaces. For example:
		// "Location: the servery, seen from the serving hatch." followed by the backdrop text.
		return string.Join(" ", new[] {
			identity,
			description,
			LocationTints.Sentence(locationRecord)
		}.Where(part => part.Length > 0));
	}

	/// <summary>
	/// The scene's prose for the picture itself — its Picture and Gesture lines, each on its own labelled
	/// line. Empty when the keyframe's scene is not found.
	/// </summary>
	internal static string ScenePicture(
		Storyboard storyboard,
		Keyframe keyframe)
	{
		Scene? scene = SceneRecords.Find(storyboard, keyframe.SceneNumber);
		if (scene is null) return "";

		List<string> lines = [];
		PromptLines.Add(lines, "Picture", scene.Picture);
		PromptLines.Add(lines, "Gesture", scene.Gesture);
		return string.Join("\n", lines);
	}

	/// <summary>
	/// The keyframe's camera lines — Shot type, then Angle. Empty when neither is set.
	/// </summary>
	internal static string ShotLines(Keyframe keyframe)
	{
		List<string> lines = [];
		PromptLines.Add(lines, "Shot type", keyframe.ShotType);
		PromptLines.Add(lines, "Angle", keyframe.Angle);
		return string.Join("\n", lines);
	}
}
