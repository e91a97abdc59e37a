namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

/// <summary>
/// A scene's caption styling, taken from its prompt. A value, not an entity: it
/// gives the scene's framing a font size, font style and style where the prompt
/// set them, so the caption is the kind the prompt asks for rather than an
/// invented default.
/// </summary>
/// <param name="FontSize">The caption's font size, for example "smaller; legible at 480p".</param>
/// <param name="FontStyle">The caption's font style, for example "a bold, dependable sans-serif".</param>
/// <param name="Style">The caption's overall style, for example "clean; hard for an actor or composite to miss".</param>
public record CaptionLook(string FontSize, string FontStyle, string Style)
{
    /// <summary>
    /// The gap marker a caption field stands on when the prompt did not set it.
    /// Stated plainly rather than left empty, so the claim it sends the model is
    /// unambiguous: the field is not set, and no face is invented for it.
    /// </summary>
    public const string NotSet = "not set, so use a plain, legible default and say so";

    /// <summary>
    /// The caption styling a scene's prompt asks for. Trimmed here so the caption
    /// reads as the prompt typed it rather than with its indentation.
    /// </summary>
    /// <param name="prompt">The scene it belongs to.</param>
    /// <returns>
    /// The caption, with each field the prompt required typed; a field left off is
    /// empty, and <see cref="Text"/> says so plainly rather than omitting it.
    /// </returns>
    public static CaptionLook Of(BasePrompt prompt) =>
        new(prompt.CaptionFontSize.Trim(), prompt.CaptionFontStyle.Trim(), prompt.CaptionStyle.Trim());

    /// <summary>
    /// Whether the prompt set any caption styling at all. False for a prompt that
    /// left every caption field off.
    /// </summary>
    public bool IsSet =>
        FontSize.Length > 0 || FontStyle.Length > 0 || Style.Length > 0;

    /// <summary>
    /// The caption's styling as one sentence, for the design prompt to carry. A field
    /// the prompt left off is stated as such, so the model is never left to quietly
    /// invent a face for it.
    /// </summary>
    public string Text() =>
        $"font size: {Or(FontSize)}; font style: {Or(FontStyle)}; style: {Or(Style)}";

    /// <summary>
    /// Only length is checked here; nothing is trimmed. A field made by Of is already trimmed, so a
    /// prompt value of "   " arrives as "" and reads as NotSet. A field passed straight to the
    /// constructor keeps its spaces, so "   " counts as set and is sent as it stands. It also
    /// counts toward IsSet. Each field must be non-null, since Length is read on it.
    /// </summary>
    private static string Or(string value) => value.Length > 0 ? value : NotSet;
}
