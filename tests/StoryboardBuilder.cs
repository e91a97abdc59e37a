/*
 * Builds a fresh in-memory storyboard for each test. The constructor first links the view into its
 * location. It then wires the sheet, location and prop into a numbered storyboard with one scene,
 * appends two cards and links the first card to the character and location. Tests change these
 * shared instances in place. Because xUnit creates a new test class instance for every test, each
 * test starts from an unmodified board.
 */
using TELTATRO.FilesContext.Core.Files;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Tests;

/// <summary>Small storyboards for the tests: one character, one location with one view, one prop, one scene, two cards.</summary>
internal sealed class StoryboardBuilder
{
    public readonly CharacterSheet Mira = new() { _id = Guid.NewGuid(), Name = "Mira", Look = "short red coat" };
    public readonly Location Harbour = new() { _id = Guid.NewGuid(), Name = "Harbour", BackdropPrompt = "a quiet harbour" };
    public readonly LocationView Pier = new() { _id = Guid.NewGuid(), Name = "Pier", Prompt = "from the pier" };
    public readonly Prop Lamp = new() { _id = Guid.NewGuid(), Name = "Lamp", Look = "brass" };
    public readonly Storyboard Storyboard;
    /// <summary>
    /// First and Second read the keyframe list by position, so after a test deletes cards they
    /// point at whatever the list then holds.
    /// </summary>
    public Keyframe First => Storyboard.Keyframes[0];
    public Keyframe Second => Storyboard.Keyframes[1];

    public StoryboardBuilder()
    {
        Harbour.Views.Add(Pier);
        Storyboard = new Storyboard
        {
            _id = Guid.NewGuid(), Number = 7, Title = "The lighthouse",
            BasePrompt = { Style = "soft watercolour", Negative = "text" },
            CharacterSheets = [Mira], Locations = [Harbour], Props = [Lamp],
            Scenes = [new Scene { _id = Guid.NewGuid(), Number = 1, Title = "Arrival", StoryLine = StoryLine.Setup }],
        };
        // Cards are added only after Storyboard is assigned, so that Card stamps each one with
        // this storyboard's id.
        Storyboard.Keyframes.Add(Card(1, "1a", "Mira steps off the ferry"));
        Storyboard.Keyframes.Add(Card(2, "1b", "The lighthouse on the hill"));
        // Only the first card gets character and location links; the second stays unlinked so
        // tests can compare a linked card with a bare one.
        First.Characters = [new KeyframeCharacter(Mira._id, null)];
        First.LocationID = Harbour._id;
    }

    public Keyframe Card(int sequence, string label, string prompt) => new()
    {
        _id = Guid.NewGuid(), StoryboardID = Storyboard?._id ?? Guid.Empty, Sequence = sequence, Label = label, Prompt = prompt,
    };

    /// <summary>
    /// Row makes a media record with a fresh id; the kind defaults to Image, and the file counts as
    /// present unless missing is set.
    /// </summary>
    public static MediaItem Row(string path, FileKind kind = FileKind.Image, bool missing = false) =>
        new() { _id = Guid.NewGuid(), RelativePath = path, Kind = kind, IsMissing = missing };
}
