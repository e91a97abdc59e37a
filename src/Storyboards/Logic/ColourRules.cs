using System.Linq;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// The one sentence that travels with every character accent, settled once rather than
/// retyped wherever the rule is wanted
/// </summary>
public static class ColourRules
{
    /// <summary>
    /// For any mode other than On or Off, Applies follows whether any character sheet has usable
    /// accents. LineFor returns this exact text with no trailing newline, so callers add their own
    /// separators.
    /// </summary>
    public const string Line =
        "Nothing else in the frame is strongly coloured unless the shot asks for it.";

    /// <summary>
    /// Decided freshly for every frame that names a character, rather than carried over
    /// from where the frame before came from, because the rule is pinned to what the
    /// project has to say about colour at the moment of asking - not at the moment an
    /// image was made
    /// </summary>
    public static bool Applies(Storyboard storyboard) => storyboard.BasePrompt.ColourRule switch
    {
        ColourRuleMode.On => true,
        ColourRuleMode.Off => false,
        _ => storyboard.CharacterSheets.Any(CharacterAccents.IsUsable)
    };

    /// <summary>
    /// Empty rather than the sentence and a newline, because every caller joins this
    /// with whatever else it has, and an unconditional join would leave a leading
    /// newline behind
    /// </summary>
    public static string LineFor(Storyboard storyboard) =>
        Applies(storyboard) ? Line : "";
}
