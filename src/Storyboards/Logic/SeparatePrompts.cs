namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

using System.Linq;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

/// <summary>
/// One prompt that puts a single thing of a shot on its own picture.
/// </summary>
/// <param name="CharacterSheetID">The character it shows, or nothing for the room or the props.</param>
/// <param name="Title">What the prompt is called.</param>
/// <param name="Text">The whole prompt.</param>
/// <param name="Attachments">The images that go with it.</param>
public record SeparatePrompt(Guid? CharacterSheetID, string Title, string Text,
  IReadOnlyList<PromptAttachment> Attachments)
{
  /// <summary>
  /// Whether this is the picture of the props alone: no character and no room attached.
  /// </summary>
  public bool IsPropsAlone
    => !CharacterSheetID.HasValue
       && !Attachments.Any(attachment => attachment.Kind is PromptAttachmentKind.Location or PromptAttachmentKind.LocationView);
}

/// <summary>
/// The prompts that put each thing a shot needs on a picture of its own: the empty room, or
/// the props where there is no room, and each character alone, so that one picture can be made
/// again without the others. They only read the keyframe; nothing is stored.
/// </summary>
public static class SeparatePrompts
{
  /// <summary>
  /// How many people a single picture holds before the shot counts as crowded.
  /// </summary>
  public const int MostPeopleInOnePicture = 2;

  /// <summary>
  /// Whether the shot has someone on screen and more people than fit in one picture.
  /// </summary>
  /// <param name="keyframe">The shot.</param>
  /// <returns><see langword="true"/> where the shot is crowded.</returns>
  public static bool IsCrowded(Keyframe keyframe)
    => !keyframe.NoOneOnScreen && keyframe.Characters.Count > MostPeopleInOnePicture;

  /// <summary>
  /// Every picture this shot also needs on its own: the empty room first, or the props alone
  /// where the shot has no room, then one for each person on it in the order the shot lists
  /// them. A shot with nobody on it makes none for a person. <paramref name="extraLines"/>
  /// goes on the front of every one of them.
  /// </summary>
  /// <param name="storyboard">The storyboard the shot is in.</param>
  /// <param name="keyframe">The shot.</param>
  /// <param name="rows">Every row, so that a reference that has gone is not written as a picture that will be asked for.</param>
  /// <param name="extraLines">What goes on the front of every one of them.</param>
  /// <returns>The prompts, one after another.</returns>
  public static IReadOnlyList<SeparatePrompt> Of(Storyboard storyboard, Keyframe keyframe,
    IEnumerable<MediaItem> rows, IReadOnlyList<string>? extraLines = null)
  {
    // The rows are read into a list once, as every attachment of every prompt looks through them.
    var list = rows.ToList();
    var extra = PromptLines.Extra(extraLines);

    var prompts = new List<SeparatePrompt>();

    // The room comes first and already carries the props, so the props-alone prompt is made only
    // where the shot has no room.
    var room = EmptyRoom(storyboard, keyframe, list, extra);
    if (room != null)
      prompts.Add(room);
    else
    {
      // No room for the shot: the props on their own instead.
      var alone = PropsAlone(storyboard, keyframe, list, extra);
      if (alone != null)
        prompts.Add(alone);
    }

    // Nobody on screen ends here even where the shot still lists characters, so those links make
    // no prompt.
    if ( keyframe.NoOneOnScreen )
      return prompts;

    foreach (var link in keyframe.Characters)
    {
      // A link whose character sheet is gone is skipped.
      var sheet = storyboard.CharacterSheets.FirstOrDefault(candidate => candidate._id == link.CharacterSheetID);
      if (sheet != null)
        prompts.Add(Person(storyboard, keyframe, link, sheet, list, extra));
    }

    return prompts;
  }

  /// <summary>
  /// One character on their own, on a plain gray background, with the picture of their variant
  /// or else of their sheet attached.
  /// </summary>
  private static SeparatePrompt Person(Storyboard storyboard, Keyframe keyframe, KeyframeCharacter link,
    CharacterSheet sheet, List<MediaItem> rows, string extra)
  {
    // A variant ID that matches no variant of the sheet leaves variant null, and the sheet's own
    // picture is attached instead.
    var variant = link.CharacterVariantID is { } variantID
      ? sheet.Variants.FirstOrDefault(candidate => candidate._id == variantID)
      : null;

    var name = sheet.Name.Trim();
    // Empty parts are left out of the heading: a sheet named Guard with outfit Uniform gives
    // "Guard, Uniform", and with no outfit just "Guard".
    var heading = string.Join(", ", new[] { name, variant?.Outfit.Trim() ?? "" }.Where(part => part.Length > 0));
    var attachments = new List<PromptAttachment>
    {
      PromptAttachment.For(PromptAttachmentKind.Character, sheet._id, heading,
        variant?.MediaItemID ?? sheet.ReferenceMediaItemID, rows)
    };

    // Added after the character picture so that attachments[0] stays the character's; the on-disk
    // test further down reads that index.
    var styleReference = StyleReferenceAttachment(storyboard, rows);
    if (styleReference != null)
      attachments.Add(styleReference);

    var look = KeyframeLook.Of(storyboard, keyframe);

    // The style paragraph is told whether the style reference is really on disk, not just whether
    // the show has one set.
    var paragraphs = new List<string>
    {
      BasePromptStyle.Paragraph(storyboard.BasePrompt,
        attachments.Any(attachment => attachment.Kind == PromptAttachmentKind.StyleReference && attachment.IsOnDisk)),

      (name.Length == 0 ? "This character" : name)
        + " alone, on a plain gray background. Nobody else in the picture, no room.",

      KeyframeImagePromptComposer.CharacterParagraph(storyboard, link),

      // Said only where the character's picture is attached.
      attachments[0].IsOnDisk
        ? "Faces, hair and clothes come only from the attached character sheets, never from storyboard sketches or earlier images."
        : "",

      ColourRules.LineFor(storyboard)
    };

    PromptLines.Add(paragraphs, "Lighting", look.Lighting.Text);
    PromptLines.Add(paragraphs, "Mood", look.Mood.Text);

    // The shot's own prompt is kept here, though the empty room and the props alone leave it out.
    paragraphs.Add(keyframe.Prompt);
    paragraphs.Add(KeyframeImagePromptComposer.ShotLines(keyframe));

    // The title names the outfit only where a variant was found, as in "Guard alone · Uniform".
    return new SeparatePrompt(sheet._id,
      variant == null ? $"{name} alone" : $"{name} alone · {variant.Outfit.Trim()}",
      Finished(extra, paragraphs, storyboard, attachments), attachments);
  }

  /// <summary>
  /// The shot's room with nobody in it, with the picture of the room or of its view attached,
  /// and the props that are in it. Nothing where the shot has no location.
  /// </summary>
  private static SeparatePrompt? EmptyRoom(Storyboard storyboard, Keyframe keyframe, List<MediaItem> rows, string extra)
  {
    var location = KeyframeLocation.LocationOf(storyboard, keyframe);
    if (location == null)
      return null;

    var view = KeyframeLocation.ViewOf(storyboard, keyframe);
    // The same rule applies to the room: location Kitchen with view Door gives "Kitchen, Door",
    // and with no view just "Kitchen".
    var heading = string.Join(", ", new[] { location.Name.Trim(), view?.Name.Trim() ?? "" }.Where(part => part.Length > 0));

    // The picture of the view where there is one, so that the room keeps the shot's angle.
    var attachments = new List<PromptAttachment>
    {
      view == null
        ? PromptAttachment.For(PromptAttachmentKind.Location, location._id, heading, location.ReferenceMediaItemID, rows)
        : PromptAttachment.For(PromptAttachmentKind.LocationView, view._id, heading, view.MediaItemID, rows)
    };

    attachments.AddRange(KeyframeReferenceImages.PropImagesByProp(storyboard, keyframe)
      .Select(entry => PromptAttachment.For(PromptAttachmentKind.Prop, entry.PropID, entry.Image.Label,
        entry.Image.MediaItemID, rows)));

    var styleReference = StyleReferenceAttachment(storyboard, rows);
    if (styleReference != null)
      attachments.Add(styleReference);

    var look = KeyframeLook.Of(storyboard, keyframe);
    var paragraphs = new List<string>
    {
      BasePromptStyle.Paragraph(storyboard.BasePrompt,
        attachments.Any(attachment => attachment.Kind == PromptAttachmentKind.StyleReference && attachment.IsOnDisk)),

      "The room alone, empty, nobody in it.",
      KeyframeImagePromptComposer.LocationParagraph(storyboard, keyframe)
    };

    // The props also go into the room's prompt, after its location paragraph.
    paragraphs.AddRange(PropParagraphs.Of(storyboard, keyframe));

    PromptLines.Add(paragraphs, "Lighting", look.Lighting.Text);
    PromptLines.Add(paragraphs, "Mood", look.Mood.Text);

    // The shot's own prompt is left out, as the room has nobody in it.
    paragraphs.Add(KeyframeImagePromptComposer.ShotLines(keyframe));

    // There is no character and there is a room attachment, so IsPropsAlone is false for this
    // prompt.
    return new SeparatePrompt(null, "The empty room", Finished(extra, paragraphs, storyboard, attachments), attachments);
  }

  /// <summary>
  /// The props of the shot on their own, on a plain gray background, with their pictures
  /// attached.
  /// </summary>
  /// <param name="storyboard">The show.</param>
  /// <param name="keyframe">The shot.</param>
  /// <param name="rows">Every row, so that a picture that has gone is not written as one that will be asked for.</param>
  /// <param name="extra">What goes on the front of every prompt.</param>
  /// <returns>The prompt, or nothing where there is no prop on the shot at all.</returns>
  private static SeparatePrompt? PropsAlone(Storyboard storyboard, Keyframe keyframe, List<MediaItem> rows, string extra)
  {
    var paragraphs = PropParagraphs.Of(storyboard, keyframe);
    // No prop paragraph means no prompt at all.
    if (paragraphs.Count == 0)
      return null;

    var attachments = new List<PromptAttachment>(KeyframeReferenceImages.PropImagesByProp(storyboard, keyframe)
      .Select(entry => PromptAttachment.For(PromptAttachmentKind.Prop, entry.PropID, entry.Image.Label,
        entry.Image.MediaItemID, rows)));

    var styleReference = StyleReferenceAttachment(storyboard, rows);
    if (styleReference != null)
      attachments.Add(styleReference);

    var look = KeyframeLook.Of(storyboard, keyframe);
    var text = new List<string>
    {
      BasePromptStyle.Paragraph(storyboard.BasePrompt,
        attachments.Any(attachment => attachment.Kind == PromptAttachmentKind.StyleReference && attachment.IsOnDisk)),

      "The props alone, on a plain gray background. Nobody in the picture, no room."
    };

    text.AddRange(paragraphs);

    PromptLines.Add(text, "Lighting", look.Lighting.Text);
    PromptLines.Add(text, "Mood", look.Mood.Text);

    text.Add(KeyframeImagePromptComposer.ShotLines(keyframe));

    // There is no character and no room attachment, so IsPropsAlone is true for this prompt.
    return new SeparatePrompt(null, "The props alone", Finished(extra, text, storyboard, attachments), attachments);
  }

  /// <summary>
  /// What every prompt shares: the extra lines in front, the negative and a line naming every
  /// attached image that is on disk behind, the paragraphs that are not empty joined by a
  /// blank line.
  /// </summary>
  private static string Finished(string extra, List<string> paragraphs, Storyboard storyboard,
    List<PromptAttachment> attachments)
  {
    // Insert changes the caller's list, which each prompt builds fresh. The extra lines always
    // come first, and the filter below drops them where they are blank.
    paragraphs.Insert(0, extra);
    // The negative goes after everything the shot adds, ahead of only the reference line.
    PromptLines.Add(paragraphs, "Negative", storyboard.BasePrompt.Negative);

    // Only attachments on disk are named, so a picture whose row has gone is not written as one
    // that will be asked for.
    paragraphs.Add(ReferenceImageLine.Of(attachments
      .Where(attachment => attachment.IsOnDisk)
      .Select(attachment => new ReferenceImageName(attachment.FileName, attachment.Label))
      .ToList()));

    // Whitespace-only paragraphs are dropped, so the empty strings left by the conditional lines
    // never make a double gap between paragraphs.
    return string.Join("\n\n", paragraphs.Where(paragraph => !string.IsNullOrWhiteSpace(paragraph)).Select(paragraph => paragraph.Trim()));
  }

  /// <summary>
  /// The show's own style reference as an attachment. Nothing when the show has none.
  /// </summary>
  private static PromptAttachment? StyleReferenceAttachment(Storyboard storyboard, List<MediaItem> rows)
    => storyboard.BasePrompt.StyleReferenceMediaItemID is { } id
      ? PromptAttachment.For(PromptAttachmentKind.StyleReference, storyboard._id, "style reference", id, rows)
      : null;
}
