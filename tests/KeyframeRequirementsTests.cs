/*
 * Checks the readiness list of the builder's first card. No CharacterLinked or LocationLinked
 * entry appears, because the card already links a character and a location.
 */
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

namespace TELTATRO.VideoProducerContext.Core.Tests;

public class KeyframeRequirementsTests
{
    [Fact]
    public void A_generated_card_lists_its_needs_in_work_order()
    {
        var board = new StoryboardBuilder();
        var readiness = KeyframeRequirements.Of(board.Storyboard, board.First);

        Assert.Equal(
            [KeyframeRequirementKind.CharacterReferenceImage, KeyframeRequirementKind.LocationReferenceImage,
             KeyframeRequirementKind.StartImagePrompt, KeyframeRequirementKind.StartImage,
             KeyframeRequirementKind.VideoPrompt, KeyframeRequirementKind.Clip],
            readiness.Requirements.Select(requirement => requirement.Kind));
        // Index 0 is Mira's reference image, still unmet.
        Assert.Equal(board.Mira._id, readiness.Requirements[0].SubjectID);
        Assert.False(readiness.Requirements[0].IsMet);
        // Index 2 is the start image prompt, which is already met.
        Assert.True(readiness.Requirements[2].IsMet);
        // FirstMissing is the first unmet entry in the list's order.
        Assert.Equal(KeyframeRequirementKind.CharacterReferenceImage, readiness.FirstMissing!.Kind);
    }
}
