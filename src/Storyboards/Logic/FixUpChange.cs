using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// RedrawPerson and ChangeExpression need a Person whose sheet exists in the storyboard. Other
/// kinds send no sheet.
/// </summary>
public enum FixUpKind
{
    /// <summary>
    /// The person's own sheet goes back with the request, so a drawing that
    /// drifted from it is drawn back into line rather than repeated.
    /// </summary>
    RedrawPerson,

    /// <summary>
    /// The same person, with what their face should be doing instead. The
    /// sheet goes too: only the face changes, not the person.
    /// </summary>
    ChangeExpression,

    /// <summary>
    /// How the light falls on the whole image: time of day, window side, fill
    /// light. No reference applies to all of those at once.
    /// </summary>
    ChangeLighting,

    /// <summary>
    /// Composed like OtherFix: the request is the text alone, and no sheet is attached.
    /// </summary>
    Relight,

    /// <summary>
    /// Anything else the image needs: colour grade, mood, finish. Nothing
    /// else is attached, the image alone is enough to work from.
    /// </summary>
    OtherFix,
}

/// <summary>
/// One fix up change asked of an image: what kind it is, which person it
/// concerns and the text of the request. The person is the sheet and the
/// variant the image was made from; the sheet says whose face or drawing the
/// image should keep, so that is what a character fix up sends with the
/// request.
/// </summary>
public record FixUpChange(
        FixUpKind Kind,
        KeyframeCharacter? Person = null,
        string Text = "");
