using System;
using System.Collections.Generic;
using System.Linq;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// The reader-facing notes on the lineage line of a take, and the single rule that
/// writes each. Each source is resolved back against the subject the storyboard holds
/// for it: a character sheet, a character variant, a prop, a prop state, a location,
/// or a shot's start image for the start slot; a shot's end image for the end slot.
/// </summary>
public static class TakeProvenance
{
    /// <summary>
    /// The lineage notes for the take that holds the given file: one line per source
    /// whose subject still holds the recorded file, in recorded order. A source that is
    /// gone off the storyboard, or whose subject now holds another file, is left out.
    /// </summary>
    public static IReadOnlyList<string> Notes(
        Storyboard storyboard,
        Keyframe keyframe,
        MediaTake take)
    {
        // Recorded order is kept, and sources that no longer resolve drop out, so the list can be
        // shorter than MadeFrom or empty.
        return take.MadeFrom
            .Select(source => NoteFor(storyboard, keyframe, source))
            .Where(note => note != null)
            .Select(note => note!)
            .ToList();
    }

    /// <summary>
    /// The note one source writes against whatever the storyboard holds now, or null
    /// once the source is off the storyboard or its subject holds another file.
    /// </summary>
    private static string? NoteFor(
        Storyboard storyboard,
        Keyframe keyframe,
        TakeSource source)
    {
        var subject = Subject(storyboard, keyframe, source);
        // A subject that now holds no file also counts as a mismatch, because a null Guid? never
        // equals the recorded Guid, so its note is dropped.
        if (subject == null || subject.Value.mediaItemID != source.MediaItemID)
        {
            return null;
        }
        // For example: "Made from an earlier start image of shot 4."
        return "Made from an earlier " + subject.Value.label + ".";
    }

    /// <summary>
    /// The name to give a subject and the file it now holds, or null when the source is
    /// gone. The end slot resolves a shot's end image only. Otherwise the character sheet
    /// is checked first, then the character variant, the prop, the prop state, the
    /// location, and finally a shot's start image.
    /// </summary>
    private static (string label, Guid? mediaItemID)? Subject(
        Storyboard storyboard,
        Keyframe keyframe,
        TakeSource source)
    {
        var subjectID = source.SubjectID;
        // An end-slot source carries the card's own ID, just as a start-slot source does, so only
        // the slot tells the two images apart. It must be checked before the chain below.
        if (source.Slot == TakeSlot.End)
        {
            var first = Card(storyboard, keyframe, subjectID);
            if (first != null)
            {
                return ("end image of shot " + ShotName(first), first.EndImageMediaItemID);
            }

            return null;
        }

        // The first kind whose ID matches wins and sets the label.
        var sheet = storyboard.CharacterSheets.FirstOrDefault(candidate => candidate._id == subjectID);
        if (sheet != null)
        {
            return (sheet.Name.Trim(), sheet.ReferenceMediaItemID);
        }

        var variant = TakeTargets.FindVariant(storyboard, subjectID);
        if (variant != null)
        {
            // First throws if no sheet holds the variant. The label reads sheet name, comma,
            // outfit.
            return (
                storyboard.CharacterSheets
                    .First(candidate => candidate.Variants.Contains(variant))
                    .Name.Trim() + ", " + variant.Outfit.Trim(),
                variant.MediaItemID);
        }

        var prop = storyboard.Props.FirstOrDefault(candidate => candidate._id == subjectID);
        if (prop != null)
        {
            return (prop.Name.Trim(), prop.ReferenceMediaItemID);
        }

        var state = TakeTargets.FindState(storyboard, subjectID);
        if (state != null)
        {
            return (
                storyboard.Props
                    .First(candidate => candidate.States.Contains(state))
                    .Name.Trim() + ", " + state.Name.Trim(),
                state.MediaItemID);
        }

        var location = storyboard.Locations.FirstOrDefault(candidate => candidate._id == subjectID);
        if (location != null)
        {
            return (location.Name.Trim(), location.ReferenceMediaItemID);
        }

        // Shot start images come last, after every reference kind has missed.
        var card = Card(storyboard, keyframe, subjectID);
        if (card != null)
        {
            return ("start image of shot " + ShotName(card), card.ImageMediaItemID);
        }

        return null;
    }

    /// <summary>
    /// The card in question: the shot being shown when the subject is its own, or
    /// the storyboard's shot with the subject's ID otherwise.
    /// </summary>
    private static Keyframe? Card(Storyboard storyboard, Keyframe keyframe, Guid subjectID)
    {
        // The shown card is returned without a lookup, so its current values are used even when
        // the storyboard's list holds another copy or none.
        if (subjectID != keyframe._id)
        {
            return storyboard.Keyframes.FirstOrDefault(candidate => candidate._id == subjectID);
        }
        return keyframe;
    }

    /// <summary>
    /// The shot's name for its lineage note: its label when it has one, or its
    /// sequence number when the label is empty.
    /// </summary>
    private static string ShotName(Keyframe card)
    {
        // A whitespace-only label counts as empty, so label "  " with sequence 4 gives "4".
        return card.Label.Trim().Length > 0 ? card.Label.Trim() : card.Sequence.ToString();
    }
}
