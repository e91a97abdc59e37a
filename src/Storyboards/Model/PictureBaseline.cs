using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;
using TELTATRO.VideoProducerContext.Core.Domain.Shared.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

// A linked picture and the form's fields as they were when it was linked, with who linked it
// and who changed the form afterwards.
public sealed class PictureBaseline
{
    public Guid Picture { get; set; }
    public DateTimeOffset LinkedAt { get; set; }
    public string LinkedChat { get; set; }
    public string LinkedTurn { get; set; }
    public string LinkedBy { get; set; } = "";

    public string ChangedBy { get; set; }
    public DateTimeOffset? ChangedAt { get; set; }

    // Copies every field onto a fresh record, with its own field dictionary.
    public PictureBaseline Copy()
    {
        PictureBaseline copy = (PictureBaseline)MemberwiseClone();
        // MemberwiseClone alone would share Fields, so editing the copy's fields would also change
        // the original.
        copy.Fields = new Dictionary<string, string>(Fields);
        return copy;
    }

    /// <summary>
    /// Copy rebuilds this with the default case-sensitive comparer, whatever comparer the assigned
    /// dictionary used.
    /// </summary>
    public Dictionary<string, string> Fields { get; set; } = new();
}
