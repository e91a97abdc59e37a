namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

/// <summary>
/// A null Accent on the sheet means no mark. Placement starts at the enum's zero value.
/// </summary>
public class CharacterAccent
{
    /// <summary>Which part of the image carries the mark</summary>
    public AccentPlacement Placement { get; set; }

    /// <summary>The mark, as a colour name; empty when unnamed.</summary>
    public string Colour { get; set; } = "";

    /// <summary>What the mark is, such as a scarf or a crest; empty when unnamed</summary>
    public string Clothing { get; set; } = "";
}
