using TELTATRO.Data.Core;
using TELTATRO.VideoProducerContext.Core.Domain.Shared.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

/// <summary>
/// One approved animatic: which shot is which, and the length each one played at.
/// </summary>
public class AnimaticApproval
{
    /// <summary>The approval's version.</summary>
    public int Version { get; set; }

    /// <summary>Every shot in storyboard order, at the length it played at.</summary>
    public List<AnimaticApprovedShot> Shots { get; set; } = new();

    /// <summary>The shots of a storyboard in play order; a caller picks the version.</summary>
    internal static AnimaticApproval Of(Storyboard storyboard, int version) => new()
    {
        Version = version,
        Shots = storyboard.Keyframes.OrderBy(card => card.Sequence)
            .Select(card => new AnimaticApprovedShot { KeyframeID = card._id, Label = card.ShotName(), Seconds = card.DurationSeconds, Captions = card.Captions })
            .ToList()
    };
}

/// <summary>One shot in an <see cref="AnimaticApproval"/>: its card, what it is called, and how long it played at.</summary>
public class AnimaticApprovedShot
{
    /// <summary>
    /// Shots are copied in Sequence order when approved. Each value here is taken from its card at
    /// that moment, so later edits to the card leave the approval as it was.
    /// </summary>
    public Guid KeyframeID { get; set; }

    /// <summary>
    /// The card's ShotName() at approval time.
    /// </summary>
    public string Label { get; set; } = "";

    /// <summary>
    /// The card's DurationSeconds at approval time.
    /// </summary>
    public double Seconds { get; set; }

    public string Captions { get; set; } = "";
}
