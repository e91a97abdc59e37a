/*
 * Holds one shot of a storyboard as a stored entity. Most of its fields carry a PlanFileMeaning
 * text that says what the value means, and two are marked SetByApp. Copy gives an independent shot
 * whose own lists and baseline can be changed without touching the original. ShotName and the
 * friendly id both fall back on Sequence, so a shot stays nameable even when it has no label.
 */
using TELTATRO.Data.Core;
using TELTATRO.VideoProducerContext.Core.Domain.Shared.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

public class Keyframe : PersistableEntity
{
    public Guid StoryboardID { get; set; }

    [PlanFileMeaning("the scene number the shot belongs to")]
    public int SceneNumber { get; set; } = 1;

    /// <summary>
    /// The shot's order number, which ShotName and the friendly id show.
    /// </summary>
    public int Sequence { get; set; }

    [PlanFileMeaning("the video prompt for this shot")]
    public string Prompt { get; set; } = "";

    [PlanFileMeaning("the start image: a media item's id from the Media list")]
    public Guid? ImageMediaItemID { get; set; }

    [PlanFileMeaning("true asks for sound effects and room tone, never music; false is silent")]
    public bool WithAudio { get; set; }

    [PlanFileMeaning("what moves in the shot")]
    public string Motion { get; set; } = "";

    [PlanFileMeaning("how the camera moves")]
    public string CameraMovement { get; set; } = "";

    [PlanFileMeaning("how the shot ends or cuts to the next")]
    public string Transition { get; set; } = "";

    [PlanFileMeaning("how the shot comes in from the one before")]
    public string TransitionIn { get; set; } = "";

    /// <summary>
    /// A new shot is five seconds long; MusicHitSeconds is meant to stay within this length.
    /// </summary>
    [PlanFileMeaning("the shot's length in seconds")]
    public double DurationSeconds { get; set; } = 5;

    /// <summary>
    /// Marked SetByApp: the linked picture and its form fields, copied deeply by Copy.
    /// </summary>
    [SetByApp]
    public PictureBaseline? PictureBaseline { get; set; }

    [PlanFileMeaning("the shot's own end image: a media item's id; null uses the next shot's start image")]
    public Guid? EndImageMediaItemID { get; set; }

    [PlanFileMeaning("free notes")]
    public string Notes { get; set; } = "";

    [PlanFileMeaning("the video generator for this shot, as typed; blank follows the base prompt")]
    public string VideoMadeWith { get; set; } = "";

    /// <summary>
    /// A new shot starts as Draft.
    /// </summary>
    [PlanFileMeaning("Draft asks for a quick low-resolution clip and is the default for a new shot; Full renders at 1080p")]
    public ClipQuality ClipQuality { get; set; } = ClipQuality.Draft;

    /// <summary>
    /// Null lets the app derive a name, so null is a meaningful value here and not the same as an
    /// empty string.
    /// </summary>
    [PlanFileMeaning("the shot's short name; null lets the app derive one")]
    public string? Title { get; set; }

    [PlanFileMeaning("shot-list label such as 17a")]
    public string Label { get; set; } = "";

    [PlanFileMeaning("shot size, such as Medium")]
    public string ShotType { get; set; } = "";

    [PlanFileMeaning("camera angle, such as Eye level")]
    public string Angle { get; set; } = "";

    [PlanFileMeaning("a route or file name for the source")]
    public string SourceReference { get; set; } = "";

    [PlanFileMeaning("the cue that starts the shot")]
    public string CueIn { get; set; } = "";

    [PlanFileMeaning("the cue that ends the shot")]
    public string CueOut { get; set; } = "";

    [PlanFileMeaning("the spoken words for the shot")]
    public string Narration { get; set; } = "";

    [PlanFileMeaning("why the shot is there")]
    public string Why { get; set; } = "";

    [PlanFileMeaning("text or graphic shown over the shot")]
    public string Overlay { get; set; } = "";

    [PlanFileMeaning("the shot's on-screen captions, one per line; a line may say where and when it shows; blank for none")]
    public string Captions { get; set; } = "";

    /// <summary>
    /// Marked SetByApp and copied as it is by Copy.
    /// </summary>
    [SetByApp]
    public int Version { get; set; }

    /// <summary>
    /// Seconds from the shot's start. For example, 2.5 on a 5-second shot lands halfway through.
    /// </summary>
    [PlanFileMeaning("a music hit: seconds from the shot's start where an accent of the music track lands, at most the shot's length; null for none")]
    public double? MusicHitSeconds { get; set; }

    [PlanFileMeaning("what the music hit marks, in a few words; blank for none")]
    public string MusicHitNote { get; set; } = "";

    /// <summary>
    /// A list of records, so Copy can share the entries while giving the copy a list of its own.
    /// </summary>
    [PlanFileMeaning("who is on screen: a sheet id and an outfit id, or null for the sheet's main look")]
    public List<KeyframeCharacter> Characters { get; set; } = [];

    [PlanFileMeaning("the props in the shot: a prop id and a state id, or null for the prop's main look")]
    public List<KeyframeProp> Props { get; set; } = [];

    [PlanFileMeaning("where the shot is set: a location's id")]
    public Guid? LocationID { get; set; }

    [PlanFileMeaning("one of that location's view ids; null is its main image")]
    public Guid? LocationViewID { get; set; }

    [PlanFileMeaning("blank follows the view, then the location, then the base prompt")]
    public string Lighting { get; set; } = "";

    [PlanFileMeaning("blank follows the view, then the location, then the base prompt")]
    public string Mood { get; set; } = "";

    [PlanFileMeaning("how far the shot has got")]
    public KeyframeStatus Status { get; set; }

    [PlanFileMeaning("the recording, drawing or graphic: a media item's id from the Media list")]
    public Guid? AssetMediaItemID { get; set; }

    [PlanFileMeaning("where the picture comes from; null if not set")]
    public KeyframeSource? Source { get; set; }

    [PlanFileMeaning("start from a frame: the change to make to the source image, in plain words")]
    public string ChangeFromSource { get; set; } = "";

    /// <summary>
    /// The app fills this from the first frame of the output clip, so plan data should leave it
    /// alone.
    /// </summary>
    [PlanFileMeaning("the picture on the storyboard card, taken from the first frame of the Output Shot clip: a media item's id; the app sets it, never write it")]
    public Guid? CardImageMediaItemID { get; set; }

    // Null follows the scene's story line.
    [PlanFileMeaning("the story line the shot is on; null follows its scene")]
    public StoryLine? StoryLine { get; set; }

    [PlanFileMeaning("how the picture is made; null follows the source")]
    public KeyframeMaking? Making { get; set; }

    [PlanFileMeaning("true for a shot with no people")]
    public bool NoOneOnScreen { get; set; }

    [PlanFileMeaning("start from a frame: the id of another shot whose start image this shot's start image is edited from; null for none")]
    public Guid? MadeFromKeyframeID { get; set; }

    [PlanFileMeaning("start from a frame: the id of one project image this shot's start image is edited from; null for none")]
    public Guid? MadeFromMediaItemID { get; set; }

    public Keyframe Copy()
    {
        // MemberwiseClone shares every reference field, so the mutable lists and the baseline are
        // replaced next. Strings and the record entries can stay shared.
        Keyframe copy = (Keyframe)MemberwiseClone();
        copy.Characters = new List<KeyframeCharacter>(Characters);
        copy.Props = new List<KeyframeProp>(Props);
        // The baseline's own Copy also gives it a new Fields dictionary, so editing the copy's
        // form fields leaves the original as it was.
        copy.PictureBaseline = PictureBaseline?.Copy();
        return copy;
    }

    /// <summary>
    /// For example, Label "  17a " gives "17a", while a blank or whitespace Label with Sequence 4
    /// gives "4".
    /// </summary>
    public string ShotName() => Label.Trim().Length > 0 ? Label.Trim() : Sequence.ToString();

    /// <summary>
    /// D2 pads to at least two digits: Sequence 7 gives "KF-07" and 123 gives "KF-123".
    /// </summary>
    protected override Func<string> FriendlyIDFunc => () => $"KF-{Sequence:D2}";
}
