using System;
using System.Globalization;
using System.Linq;
using System.Text;
using TELTATRO.FilesContext.Core.Files;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// Where a generated file lives and what it is called.
///
/// A shot's still image and its clip both go in the shots folder; every other
/// take goes in the references folder.
/// </summary>
public static class TakeFileNames
{
    public const string ReferencesFolder = "generated/references";
    public const string ShotsFolder      = "generated/shots";

    public static string Folder(TakeTargetKind kind) =>
        kind is TakeTargetKind.StartImage or TakeTargetKind.Clip
            ? ShotsFolder
            : ReferencesFolder;

    public static FileKind KindOf(TakeTargetKind kind) =>
        kind == TakeTargetKind.Clip ? FileKind.Video : FileKind.Image;

    public static string DefaultExtension(TakeTargetKind kind) =>
        kind == TakeTargetKind.Clip ? ".mp4" : ".png";

    /// Just the file name, without the extension. Takes after the first carry
    /// a take suffix. Null when the item it is for cannot be found.
    public static string Stem(Storyboard storyboard, TakeTarget target, int takeNumber)
    {
        var baseStem = BaseStem(storyboard, target);

        // Take 0 and 1 both get the bare stem, and from take 2 on a suffix is added: "prop-lamp"
        // with take 3 gives "prop-lamp-take3".
        return baseStem is null ? null : takeNumber < 2 ? baseStem : $"{baseStem}-take{takeNumber}";
    }

    /// The File.Path a take will have once the generation lands, relative to the
    /// media folder.
    public static string Expected(Storyboard storyboard, TakeTarget target, int takeNumber)
    {
        var stem = Stem(storyboard, target, takeNumber);

        // The extension is always the default for the kind. For example,
        // "generated/references/prop-lamp.png" or "generated/shots/shot-03-clip.mp4".
        return stem is null ? null : Folder(target.Kind) + "/" + stem + DefaultExtension(target.Kind);
    }

    /// The File.Path a take will have in the store, given its path relative to
    /// the media folder: the storyboard's bin folder is prefixed when it has one.
    public static string StorePath(Storyboard storyboard, string relativeToMediaFolder) =>
        StorePath(storyboard.BinFolder, relativeToMediaFolder);

    public static string StorePath(string binFolder, string relativeToMediaFolder)
    {
        // binFolder must not be null. Whitespace and slashes are stripped from both ends, so "
        // /bin/a/ " gives "bin/a/…", and an all-blank value leaves the path unchanged.
        var bin = binFolder.Trim().Trim('/', '\\');

        return bin.Length == 0 ? relativeToMediaFolder : $"{bin}/{relativeToMediaFolder}";
    }

    /// A name safe in a path and in a URL. Letters and digits survive, runs of
    /// anything else become one hyphen, and accents are folded so "Amélie" reads
    /// as "amelie" rather than vanishing.
    public static string Slug(string text)
    {
        var builder = new StringBuilder();
        var pendingHyphen = false;

        // FormD splits "é" into "e" plus a combining mark, and that mark is skipped below.
        var normalized = text.Normalize(NormalizationForm.FormD);

        for (var i = 0; i < normalized.Length; i++)
        {
            var c = normalized[i];

            // Apostrophes are dropped without marking a break, so "Don't" becomes "dont" rather
            // than "don-t".
            if (CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.NonSpacingMark
                || c is '\'' or '\u2019')
                continue;

            var lower = char.ToLowerInvariant(c);

            // Only ASCII letters and digits are kept. A name made only of other scripts slugs to
            // "", and callers then fall back to the id.
            if ((lower is >= 'a' and <= 'z') || (lower is >= '0' and <= '9'))
            {
                // A hyphen is written only between kept characters, so there is never a leading or
                // trailing one: "  Blue Hour!! " gives "blue-hour".
                if (pendingHyphen && builder.Length > 0)
                    builder.Append('-');

                builder.Append(lower);
                pendingHyphen = false;
            }
            else
            {
                pendingHyphen = true;
            }
        }

        return builder.ToString();
    }

    static string BaseStem(Storyboard storyboard, TakeTarget target)
    {
        switch (target.Kind)
        {
            case TakeTargetKind.CharacterSheet:
            {
                var sheet = storyboard.CharacterSheets.FirstOrDefault(candidate => candidate._id == target.SubjectID);

                return sheet is null ? null : SlugOr(sheet.Name, "character", sheet._id);
            }

            // The character's name and the outfit's own name — never its
            // position in the list, which moves when an outfit is added before it.
            case TakeTargetKind.CharacterVariant:
            {
                var variant = TakeTargets.FindVariant(storyboard, target.SubjectID);
                // The owner is the sheet whose variants hold this id.
                var owner = storyboard.CharacterSheets.FirstOrDefault(
                    candidate => candidate.Variants.Any(other => other._id == target.SubjectID));

                if (variant is null || owner is null)
                    return null;

                var outfit = Slug(variant.Outfit);
                var character = SlugOr(owner.Name, "character", owner._id);

                // An outfit with no usable name takes the id prefix instead, e.g.
                // "mara-outfit-1a2b3c4d".
                return outfit.Length > 0 ? $"{character}-{outfit}" : $"{character}-outfit-{ShortID(variant._id)}";
            }

            case TakeTargetKind.Location:
            {
                var location = storyboard.Locations.FirstOrDefault(candidate => candidate._id == target.SubjectID);

                return location is null ? null : SlugOr(location.Name, "location", location._id);
            }

            case TakeTargetKind.LocationView:
            {
                var view = TakeTargets.FindView(storyboard, target.SubjectID);
                var owner = TakeTargets.OwnerOfView(storyboard, target.SubjectID);

                if (view is null || owner is null)
                    return null;

                var name = Slug(view.Name);
                var location = SlugOr(owner.Name, "location", owner._id);

                return name.Length > 0 ? $"{location}-{name}" : $"{location}-view-{ShortID(view._id)}";
            }

            case TakeTargetKind.Prop:
            {
                var prop = storyboard.Props.FirstOrDefault(candidate => candidate._id == target.SubjectID);

                return prop is null ? null : PropStem(prop);
            }

            case TakeTargetKind.PropState:
            {
                var state = TakeTargets.FindState(storyboard, target.SubjectID);
                var owner = TakeTargets.OwnerOfState(storyboard, target.SubjectID);

                if (state is null || owner is null)
                    return null;

                var name = Slug(state.Name);

                return name.Length > 0 ? $"{PropStem(owner)}-{name}" : $"{PropStem(owner)}-state-{ShortID(state._id)}";
            }

            // StartImage, Clip and any other kind are looked up among keyframes. The "-start" and
            // "-clip" suffixes keep a shot's still and its clip apart, because both land in
            // ShotsFolder.
            default:
            {
                var card = storyboard.Keyframes.FirstOrDefault(candidate => candidate._id == target.SubjectID);

                return card is null
                    ? null
                    : ShotStem(card) + (target.Kind == TakeTargetKind.Clip ? "-clip" : "-start");
            }
        }
    }

    static string PropStem(Prop prop)
    {
        var slug = Slug(prop.Name);

        // Prop stems always start with "prop-", and prop state stems build on this one.
        return slug.Length > 0 ? $"prop-{slug}" : $"prop-{ShortID(prop._id)}";
    }

    /// "shot-blue-hour" for a named card, "shot-03" for an unnamed one.
    public static string ShotStem(Keyframe card)
    {
        var slug = Slug(card.Label);

        // Sequence is padded to two digits: 3 gives "shot-03" and 123 gives "shot-123". A label
        // that already slugs to "shot-…" is not prefixed twice.
        return slug.Length == 0 ? $"shot-{card.Sequence:D2}" : slug.StartsWith("shot-", StringComparison.Ordinal) ? slug : $"shot-{slug}";
    }

    static string SlugOr(string name, string fallback, Guid id)
    {
        var slug = Slug(name);

        return slug.Length > 0 ? slug : $"{fallback}-{ShortID(id)}";
    }

    /// <summary>
    /// The "N" format is 32 hex digits with no hyphens, and the first 8 are kept.
    /// </summary>
    static string ShortID(Guid id) => id.ToString("N")[..8];
}
