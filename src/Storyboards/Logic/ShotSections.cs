using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>The section names for the shot the person is
/// working on. Reading is pure; only choosing touches the
/// shot.</summary>
public static class ShotSections
{
    /// <summary>
    /// A shot is done with who and where only when every requirement of these five kinds on it is
    /// met.
    /// </summary>
    private static readonly KeyframeRequirementKind[] WhoAndWhereKinds =
    [
        KeyframeRequirementKind.CharacterLinked,
        KeyframeRequirementKind.CharacterReferenceImage,
        KeyframeRequirementKind.LocationLinked,
        KeyframeRequirementKind.LocationReferenceImage,
        KeyframeRequirementKind.LocationViewReferenceImage
    ];

    /// <summary>The sections for this readiness. While the
    /// file is being made only the file and the story are
    /// shown; otherwise the pictures, story and video.</summary>
    public static IReadOnlyList<ShotSectionState> Of(KeyframeReadiness readiness) =>
        readiness.Making != KeyframeMaking.Generated
            ? [State(readiness, ShotSection.File),
               State(readiness, ShotSection.Story)]
            : [State(readiness, ShotSection.WhoAndWhere),
               State(readiness, ShotSection.StartImage),
               State(readiness, ShotSection.Story),
               State(readiness, ShotSection.Clip)];

    /// <summary>The first section with work left in it, or
    /// the story when there is none. The jump target when
    /// nothing was asked for.</summary>
    public static ShotSection DefaultFor(KeyframeReadiness readiness) =>
        Of(readiness).FirstOrDefault(state => !state.IsMet)?.Section
        ?? ShotSection.Story;

    /// <summary>Which section to show: the asked one when it
    /// is in this shot's list, else the first unfinished.</summary>
    public static ShotSection Resolve(KeyframeReadiness readiness, ShotSection? wanted) =>
        wanted is { } section
        && Of(readiness).Any(state => state.Section == section)
            ? section
            : DefaultFor(readiness);

    /// <summary>The first requirement still unmet in that
    /// section, or null when it is clear.</summary>
    public static KeyframeRequirement? FirstMissingIn(
        KeyframeReadiness readiness, ShotSection section) =>
        readiness.Requirements.FirstOrDefault(requirement =>
            !requirement.IsMet
            && KindsOf(section).Contains(requirement.Kind));

    /// <summary>The section a readiness item belongs to, for
    /// the "still need" list. Null for a thing that belongs
    /// to no section (a whole-project one).</summary>
    public static ShotSection? SectionOf(KeyframeRequirementKind kind) =>
        Enum.GetValues<ShotSection>()
            .Cast<ShotSection?>()
            .FirstOrDefault(section => KindsOf(section!.Value).Contains(kind));

    /// <summary>
    /// Each kind should be listed in exactly one section. SectionOf takes the first match in enum
    /// order, and a kind listed nowhere maps to null. An unlisted section value throws.
    /// </summary>
    private static KeyframeRequirementKind[] KindsOf(ShotSection section) =>
        section switch
        {
            ShotSection.WhoAndWhere => WhoAndWhereKinds,
            ShotSection.StartImage =>
            [
                KeyframeRequirementKind.StartImagePrompt,
                KeyframeRequirementKind.StartImage
            ],
            ShotSection.Clip =>
            [
                KeyframeRequirementKind.VideoPrompt,
                KeyframeRequirementKind.Clip
            ],
            ShotSection.File => [KeyframeRequirementKind.SuppliedFile],
            ShotSection.Story => [KeyframeRequirementKind.Narration],
            _ => throw new ArgumentOutOfRangeException(nameof(section), section, null)
        };

    private static ShotSectionState State(
        KeyframeReadiness readiness, ShotSection section)
    {
        // A section with no requirements of its kinds counts as met, because All is true on an
        // empty list. DefaultFor therefore passes over it.
        IEnumerable<KeyframeRequirement> inSection =
            readiness.Requirements.Where(
                requirement => KindsOf(section)
                    .Contains(requirement.Kind));

        // This is the same test FirstMissingIn uses: a section is unmet exactly when
        // FirstMissingIn finds something in it.
        return new ShotSectionState(
            section, inSection.All(requirement => requirement.IsMet));
    }
}

/// <summary>One shot section's name and whether it is
/// finished.</summary>
/// <param name="Section">Which section.</param>
/// <param name="IsMet">Whether nothing in it is left.</param>
public record ShotSectionState(
    ShotSection Section,
    bool IsMet);
