using TELTATRO.Data.Core;
using TELTATRO.VideoProducerContext.Core.Domain.Shared.Model;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

/// A slice of the storyboard: a story label over a group of cards, with the
/// story line, the picture, the people, the place, the gesture and the music cue
/// that belong to the scene as a whole.
public class Scene : PersistableEntity
{
    /// The scene's number. The number cards give as sceneNumber.
    [PlanFileMeaning("the number cards give as sceneNumber")]
    public int Number { get; set; } = 1;

    /// The scene's title.
    [PlanFileMeaning("the scene's title")]
    public string Title { get; set; } = "";

    /// The story line this scene is on.
    [PlanFileMeaning("the story line the scene is on")]
    [JsonConverter(typeof(StoryLineJsonConverter))]
    public StoryLine StoryLine { get; set; }

    /// The scene told in one line.
    [PlanFileMeaning("the scene told in one line")]
    public string LineText { get; set; } = "";

    /// The one picture the scene stands for.
    [PlanFileMeaning("the one picture the scene stands for")]
    public string Picture { get; set; } = "";

    /// Who is in it.
    [PlanFileMeaning("who is in it")]
    public string People { get; set; } = "";

    /// Where it happens.
    [PlanFileMeaning("where it happens")]
    public string Place { get; set; } = "";

    /// The gesture that carries it.
    [PlanFileMeaning("the gesture that carries it")]
    public string Gesture { get; set; } = "";

    /// The scene's music cue for the film's one music track: the song's name, its
    /// mood, its tempo, how it joins the next scene's cue, and whether it carries
    /// the previous scene's straight through. Never a clip prompt. Empty when the
    /// scene has none.
    [PlanFileMeaning("the scene's music cue for the film's one music track (never a clip prompt): name, mood, tempo in beats per minute or null, how it joins the next scene's cue, and whether it continues the previous scene's cue; empty for none")]
    public MusicCue MusicCue
    {
        get => _musicCue;
        // A null cue, from JSON or a caller, is stored as an empty cue, so readers never see null.
        set => _musicCue = value ?? new ();
    }
    private MusicCue _musicCue = new ();

    /// <summary>
    /// Pads to two digits: scene 3 reads SCENE-03, scene 12 reads SCENE-12, scene 123 reads
    /// SCENE-123.
    /// </summary>
    protected override Func<string> FriendlyIDFunc => () => $"SCENE-{Number:D2}";
}

/// Turns a StoryLine into its wire form, the value's own name, and back from that
/// name, ignoring case. Anything that is not a string, a string that is a number,
/// and a name that is not a defined line all read as StoryLine.None.
public sealed class StoryLineJsonConverter : JsonConverter<StoryLine>
{
    public override StoryLine Read (ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // A number, or any other token that is not a string, reads as None.
        if (reader.TokenType != JsonTokenType.String) return StoryLine.None;
        var text = reader.GetString()!;
        // Enum.TryParse also accepts digits such as "2" and maps them to the value with that
        // number, so digits are refused and only names count.
        if (int.TryParse(text, out _)) return StoryLine.None;
        // IsDefined drops any result that is not a declared member, such as a comma list of names
        // that TryParse combines into one value.
        return Enum.TryParse<StoryLine>(text, ignoreCase: true, out var line) && Enum.IsDefined(line)
            ? line : StoryLine.None;
    }

    public override void Write (Utf8JsonWriter writer, StoryLine value, JsonSerializerOptions options)
    {
        // Writes the member's name; an undefined value writes as digits, which Read turns back
        // into None.
        writer.WriteStringValue(value.ToString());
    }
}
