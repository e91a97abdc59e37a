using System.Linq;
using TELTATRO.Data.Core;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// One record for each picture that makes up a storyboard: character sheets and their outfits,
/// props and their states, locations and their views, and the cards themselves.
///
/// All pictures hold a reference to the image on TELTATRO Media (<see cref="PictureRecord.Picture"/>) and the
/// fields that drive that picture - prompt, look, lighting, mood and the like. If any of them changes,
/// the picture should be flagged to be remade.
///
/// A baseline stamps the driving fields as they were when the current picture was set, so that we can
/// detect when fields change and flag the picture as out of date.
///
/// A number of operations are then available around this: one that lists all the out of date pictures,
/// one that resets the baseline for a picture to the current values, accepting them on behalf of the
/// user, and one that refreshes the baselines of an incoming storyboard, checking the stored version
/// for a record with a matching ID.
/// </summary>
public static class PictureStamps 
{
    /// <summary>
    /// How long an assistant's change to the fields may lag behind the moment it set the new picture,
    /// within the same chat, and still count as part of setting it.
    /// </summary>
    public static readonly TimeSpan PairingWindow = TimeSpan.FromMinutes(10);

    /// <summary>
    /// Each record reads and writes its baseline through the model object it came from, so
    /// SetBaseline changes the storyboard itself. Sheets come before their outfits, props before
    /// their states, locations before their views, and cards last.
    /// </summary>
    public static IReadOnlyList<PictureRecord> Of(Storyboard storyboard)
    {
        var records = new List<PictureRecord>();

        foreach (var sheet in storyboard.CharacterSheets)
        {
            var owner = Named(sheet.Name, "Unnamed character");

            records.Add(new PictureRecord(
                sheet._id, PictureRecordKind.CharacterSheet, owner, sheet.ReferenceMediaItemID,
                [Field("Look", "Look", sheet.Look)],
                () => sheet.PictureBaseline,
                set => sheet.PictureBaseline = set));

            records.AddRange(sheet.Variants.Select(outfit => new PictureRecord(
                outfit._id, PictureRecordKind.Outfit, $"{owner}, {Named(outfit.Outfit, "unnamed outfit")}", outfit.MediaItemID,
                [Field("Outfit", "Outfit", outfit.Outfit), Field("Prompt", "Outfit prompt", outfit.Prompt)],
                () => outfit.PictureBaseline,
                set => outfit.PictureBaseline = set)));
        }

        foreach (var prop in storyboard.Props)
        {
            var owner = Named(prop.Name, "Unnamed prop");

            records.Add(new PictureRecord(
                prop._id, PictureRecordKind.Prop, owner, prop.ReferenceMediaItemID,
                [
                    Field("Look", "Look", prop.Look),
                    Field("Size", "Size", prop.Size),
                    Field("ColourRule", "Colour rule", prop.ColourRule.ToString()),
                    Field("PropPrompt", "Prop prompt", prop.PropPrompt)
                ],
                () => prop.PictureBaseline,
                set => prop.PictureBaseline = set));

            records.AddRange(prop.States.Select(state => new PictureRecord(
                state._id, PictureRecordKind.PropState, $"{owner}, {Named(state.Name, "unnamed state")}", state.MediaItemID,
                [Field("Prompt", "What changes", state.Prompt)],
                () => state.PictureBaseline,
                set => state.PictureBaseline = set)));
        }

        foreach (var location in storyboard.Locations)
        {
            var owner = Named(location.Name, "Unnamed location");

            records.Add(new PictureRecord(
                location._id, PictureRecordKind.Location, owner, location.ReferenceMediaItemID,
                [Field("BackdropPrompt", "Backdrop prompt", location.BackdropPrompt), Field("Lighting", "Lighting", location.Lighting), Field("Mood", "Mood", location.Mood)],
                () => location.PictureBaseline,
                set => location.PictureBaseline = set));

            records.AddRange(location.Views.Select(view => new PictureRecord(
                view._id, PictureRecordKind.LocationView, $"{owner}, {Named(view.Name, "unnamed view")}", view.MediaItemID,
                [Field("Prompt", "View prompt", view.Prompt), Field("Lighting", "Lighting", view.Lighting), Field("Mood", "Mood", view.Mood)],
                () => view.PictureBaseline,
                set => view.PictureBaseline = set)));
        }

        records.AddRange(storyboard.Keyframes.Select(card => Of(card)));

        return records;
    }

    public static PictureRecord Of(Keyframe card)
    {
        return new PictureRecord(
            card._id, PictureRecordKind.Card, $"Shot {card.ShotName()}", card.ImageMediaItemID,
            [
                Field("Prompt", "Image prompt", card.Prompt),
                Field("ShotType", "Shot type", card.ShotType),
                Field("Angle", "Angle", card.Angle),
                Field("Lighting", "Lighting", card.Lighting),
                Field("Mood", "Mood", card.Mood),
                Field("ChangeFromSource", "What to change", card.ChangeFromSource)
            ],
            () => card.PictureBaseline,
            set => card.PictureBaseline = set);
    }

    // The single definition of what it means for a picture to be out of date, behind IsOutOfDate and
    // Flagged. Null when there is no picture, no baseline for it, or the fields still read as they did
    // when the baseline was stamped.
    public static PictureChange ChangeOf(PictureRecord record)
    {
        if (record.Picture is not { } picture)
        {
            return null;
        }

        var baseline = record.Baseline();
        // A baseline stamped for another picture says nothing about this one.
        if (baseline is null || baseline.Picture != picture)
        {
            return null;
        }

        // The indexer cannot miss, because Differences only yields names the baseline holds.
        var fields = Differences(record, baseline)
            .Select(field => new PictureFieldChange(field.Name, field.Label, baseline.Fields[field.Name], field.Value))
            .ToList();

        // The author is empty when the drift has not been charged to anyone.
        return fields.Count > 0 ? new PictureChange(fields, baseline.ChangedBy ?? "", baseline.ChangedAt) : null;
    }

    public static bool IsOutOfDate(PictureRecord record) => ChangeOf(record) is not null;

    public static IReadOnlyList<PictureRecord> Flagged(Storyboard storyboard)
        => Of(storyboard).Where(IsOutOfDate).ToList();

    public static HashSet<Guid> OutOfDate(Storyboard storyboard)
        => Flagged(storyboard).Select(record => record.ID).ToHashSet();

    public static bool Confirm(Storyboard storyboard, Guid recordID, IPictureChangeSource source, DateTimeOffset now)
    {
        // An unknown ID confirms nothing and returns false.
        var record = Of(storyboard).FirstOrDefault(candidate => candidate.ID == recordID);
        return record is not null && Confirm(record, source, now);
    }

    // Null Picture holds already, so there is nothing to be wrong about.
    public static bool Confirm(PictureRecord record, IPictureChangeSource source, DateTimeOffset now)
    {
        if (record.Picture is not { } picture)
        {
            return false;
        }

        // The new baseline takes the current fields, so the confirmed fields stop flagging and the
        // earlier change details are dropped.
        record.SetBaseline(Linked(record, picture, source, now));
        return true;
    }

    // The fresh storyboard may arrive carrying null stamps, and the stored version of it is what
    // holds what each picture was last made from - so reconcile before stamping.
    public static void Refresh(Storyboard storyboard, IPictureChangeSource source, DateTimeOffset now, Storyboard stored = null)
        => RefreshAll(Of(storyboard), stored is null ? [] : Of(stored), source, now);

    public static void Refresh(Keyframe card, IPictureChangeSource source, DateTimeOffset now, Keyframe stored = null)
        => RefreshAll([Of(card)], stored is null ? [] : [Of(stored)], source, now);

    public static bool NeedsStored(PictureRecord record)
    {
        if (record.Picture is not { } picture)
        {
            return false;
        }

        var baseline = record.Baseline();
        // The stored version is needed only when there is no baseline to keep, or when drift has
        // to be told apart from edits made in this save.
        return baseline is null || (baseline.Picture == picture && Differences(record, baseline).Any());
    }

    // A Picture with no baseline: no memory of what it was made from. An incoming storyboard can
    // carry null picture stamps, so TakeStoredBaselines keeps the stored baseline instead of
    // wiping it, as long as the stored record holds the same picture.
    // The pairing is per object, not per storyboard - the incoming shape can differ from the
    // stored one.
    public static bool IsUnstamped(PictureRecord record) => record.Picture is not null && record.Baseline() is null;

    public static void TakeStoredBaselines(IEnumerable<PictureRecord> incoming, IEnumerable<PictureRecord> stored)
    {
        var byID = ByID(stored);

        foreach (var record in incoming.Where(IsUnstamped))
        {
            // An empty ID could match an unrelated record, so it never takes a stored baseline.
            if (record.ID != Guid.Empty && byID.TryGetValue(record.ID, out var old) &&
                old.Picture is { } picture && picture == record.Picture)
            {
                // Copy the stored baseline when it belongs to this picture, so later edits made
                // through the incoming record leave the stored one alone. Otherwise rebuild one
                // from the stored fields, with no link or change details.
                record.SetBaseline(old.Baseline() is { } kept && kept.Picture == picture
                    ? kept.Copy()
                    : new PictureBaseline
                    {
                        Picture = picture,
                        Fields = TextOf(old)
                    });
            }
        }
    }

    // Shared by the storyboard overload above and the card one, which has no board to hang off.
    private static void RefreshAll(
        IReadOnlyList<PictureRecord> incoming, IReadOnlyList<PictureRecord> stored,
        IPictureChangeSource source, DateTimeOffset now)
    {
        // This must run before the loop. Otherwise an unstamped incoming record reaches Refresh
        // with no baseline, is linked as a new picture, and its drift is lost.
        TakeStoredBaselines(incoming, stored);
        var byID = ByID(stored);

        foreach (var record in incoming)
        {
            Refresh(record, record.ID == Guid.Empty ? null : byID.GetValueOrDefault(record.ID), source, now);
        }
    }

    // Keyed by object rather than position, since the incoming storyboard's shape can differ from
    // the stored one.
    //
    // A new picture gets a fresh baseline. Otherwise the baseline only absorbs fields that the
    // assistant which set the picture changed in this same save; any other new drift is charged
    // to the source of this save.
    private static void Refresh(PictureRecord record, PictureRecord old, IPictureChangeSource source, DateTimeOffset now)
    {
        if (record.Picture is not { } picture)
        {
            // Null holds already, so nothing to be wrong about.
            record.SetBaseline(null);
            return;
        }

        var baseline = record.Baseline();

        if (baseline is null || baseline.Picture != picture)
        {
            // A new picture, or one with no baseline, is stamped with the current fields and
            // linked to this source.
            record.SetBaseline(Linked(record, picture, source, now));
            return;
        }

        // With no drift the baseline is kept whole, including who last changed it.
        if (!Differences(record, baseline).Any())
        {
            return;
        }

        // The stored fields tell a change made in this save from one that was already there.
        var storedText = old is null ? null : TextOf(old);
        // Work on a copy so the record keeps its old baseline until SetBaseline.
        var next = baseline.Copy();

        // Pairing needs the stored fields, since without them every drift would look as if it were
        // made in this save. The window runs from LinkedAt: a change 9 minutes after linking in
        // the same chat pairs, one at 11 minutes does not, unless it comes from the same turn.
        if (storedText is not null && Pairs(next, source, now))
        {
            // A field the paired assistant changed in this save belongs to the picture it set, so the
            // baseline takes its new value rather than flagging it.
            foreach (var changed in Differences(record, next).ToList())
            {
                // Absorb a field only when the stored copy still matched the baseline, so the
                // change was made in this save. Example: baseline Mood "calm", stored "calm",
                // incoming "tense" makes the baseline take "tense"; with stored "dark" the drift
                // was already there and stays flagged.
                if (storedText.GetValueOrDefault(changed.Name) == next.Fields[changed.Name])
                {
                    next.Fields[changed.Name] = changed.Value;
                }
            }
        }

        // Charge this save only when some drift that is left is new, meaning it differs from the
        // stored copy. Without a stored record nothing can be told apart, so the source is charged
        // only if nobody has been yet; otherwise the earlier author and time stand.
        if (Differences(record, next).Any(field => storedText is null ? next.ChangedBy is null : storedText.GetValueOrDefault(field.Name) != field.Value))
        {
            next.ChangedBy = source.Author;
            next.ChangedAt = now.ToUniversalTime();
        }

        record.SetBaseline(next);
    }

    // Only the author that set the picture pairs, and then either the same turn, or the same chat
    // within the pairing window, suffices.
    private static bool Pairs(PictureBaseline baseline, IPictureChangeSource source, DateTimeOffset now)
        => baseline.LinkedBy.Length > 0 && source.Author == baseline.LinkedBy &&
            (IsSame(source.Turn, baseline.LinkedTurn) ||
             IsSame(source.Chat, baseline.LinkedChat) && now - baseline.LinkedAt <= PairingWindow);

    /// <summary>
    /// Null or empty values never match, so two sources that both lack a chat or turn do not count
    /// as the same one.
    /// </summary>
    private static bool IsSame(string first, string second) => first?.Length > 0 && first == second;

    private static PictureBaseline Linked(PictureRecord record, Guid picture, IPictureChangeSource source, DateTimeOffset now)
        => new()
        {
            Picture = picture,
            LinkedBy = source.Author,
            LinkedAt = now.ToUniversalTime(),
            LinkedChat = source.Chat,
            LinkedTurn = source.Turn,
            Fields = TextOf(record)
        };

    // Only fields the baseline knows and that now read differently count; a field missing from the
    // baseline is not reported.
    private static IEnumerable<PictureDrivingField> Differences(PictureRecord record, PictureBaseline baseline)
        => record.Fields.Where(field => baseline.Fields.TryGetValue(field.Name, out var stamped) && stamped != field.Value);

    private static Dictionary<string, string> TextOf(PictureRecord record)
        => record.Fields.ToDictionary(field => field.Name, field => field.Value);

    private static Dictionary<Guid, PictureRecord> ByID(IEnumerable<PictureRecord> records)
    {
        var byID = new Dictionary<Guid, PictureRecord>();

        foreach (var record in records)
        {
            // On a duplicate ID the first record wins instead of throwing.
            byID.TryAdd(record.ID, record);
        }

        return byID;
    }

    private static string Named(string name, string fallback) => string.IsNullOrWhiteSpace(name) ? fallback : name.Trim();

    /// <summary>
    /// Null reads as "", and line endings and outer whitespace are ignored, so "a\r\nb " equals
    /// "a\nb" and does not flag the picture.
    /// </summary>
    private static PictureDrivingField Field(string name, string label, string value) => new(name, label, (value ?? "").Replace("\r\n", "\n").Trim());
}

public sealed record PictureRecord(
    Guid                                                            ID,
    PictureRecordKind                                               Kind,
    string                                                          Label,
    Guid?                                                           Picture,
    IReadOnlyList<PictureDrivingField>                              Fields,
    Func<PictureBaseline>                                           Baseline,
    Action<PictureBaseline>                                         SetBaseline);
