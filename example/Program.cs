/*
 * Builds a small storyboard in memory with one character sheet, one location, one scene and two
 * cards, then prints three things: the composed image prompt for the first card, that card's
 * readiness checklist, and the context text of the whole storyboard. The cards are added after the
 * storyboard is built, and each carries the storyboard's _id as its StoryboardID.
 */
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

// A small storyboard: one character, one location, two cards.
var mira = new CharacterSheet { _id = Guid.NewGuid(), Name = "Mira", Look = "short red coat, dark bob" };
var harbour = new Location { _id = Guid.NewGuid(), Name = "Harbour", BackdropPrompt = "a quiet harbour at dawn" };
var storyboard = new Storyboard
{
    _id = Guid.NewGuid(),
    Number = 1,
    Title = "The lighthouse",
    BasePrompt = { Style = "soft watercolour", Mood = "hopeful" },
    CharacterSheets = [mira],
    Locations = [harbour],
    Scenes = [new Scene { _id = Guid.NewGuid(), Number = 1, Title = "Arrival", StoryLine = StoryLine.Setup }],
};
// The character link passes null as the second argument, so it names no outfit, and Mira's sheet
// sets no reference image of its own.
storyboard.Keyframes.Add(new Keyframe
{
    _id = Guid.NewGuid(), StoryboardID = storyboard._id, Sequence = 1, Label = "1a",
    Prompt = "Mira steps off the ferry", Characters = [new KeyframeCharacter(mira._id, null)], LocationID = harbour._id,
});
// NoOneOnScreen marks a shot with no characters, so this card links none.
storyboard.Keyframes.Add(new Keyframe
{
    _id = Guid.NewGuid(), StoryboardID = storyboard._id, Sequence = 2, Label = "1b",
    Prompt = "The lighthouse on the hill", NoOneOnScreen = true, LocationID = harbour._id,
});

var card = storyboard.Keyframes[0];
Console.WriteLine("== Image prompt for shot " + card.ShotName());
Console.WriteLine(KeyframeImagePromptComposer.Compose(storyboard, card));
Console.WriteLine();
Console.WriteLine("== Readiness of shot " + card.ShotName());
foreach (var requirement in KeyframeRequirements.Of(storyboard, card).Requirements)
    Console.WriteLine($"{(requirement.IsMet ? "[x]" : "[ ]")} {requirement.Kind} {requirement.SubjectName} {requirement.ToMeet}");
Console.WriteLine();
Console.WriteLine("== Storyboard context");
Console.WriteLine(StoryboardContextText.Compose(storyboard));
