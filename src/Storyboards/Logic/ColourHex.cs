using System.Linq;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// One writing rule for colours, used by every field that carries one, so the sheet
/// editor, the importer and a hand-written spreadsheet cannot disagree about a value
/// the compose then copies verbatim into a prompt
/// </summary>
public static class ColourHex
{
    /// <summary>
    /// Six digits always, lower case, with the leading hash. Three-digit shorthand is
    /// expanded rather than rejected because it names exactly one colour; anything else
    /// is not a colour at all
    /// </summary>
    public static string? Normalise(string? value)
    {
        // Null and blank input both fall through to the length check and come back null.
        var text = (value ?? "").Trim();
        if (text.StartsWith('#')) text = text[1..];

        if (text.Length != 3 && text.Length != 6 || !text.All(char.IsAsciiHexDigit))
            return null;

        text = text.ToLowerInvariant();
        // Each digit doubles, so "#AbC" becomes "#aabbcc".
        if (text.Length == 3)
            text = string.Concat(text.Select(digit => new string(digit, 2)));

        return '#' + text;
    }

    public static bool IsValid(string? value) =>
        Normalise(value) is not null;
}
