/*
 * Turns a storyboard's pending keyframe requirement into a TakeTarget, which is a kind plus the ID
 * of the record that should hold a media item, and then reads, writes and collects the media-item
 * IDs those records point at. Of builds a target from a NextAction and keeps it only when Exists
 * finds the record. LinkedMediaID and SetLinked then read or assign the media field chosen by the
 * same kind. Variants, views and states sit inside sheets, locations and props, so the Find
 * helpers search across every parent. LinkedAnywhere also gathers style, starter and end-image
 * IDs, which SetLinked never writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic
{
    public static class TakeTargets
    {
        public static TakeTarget? Of(Storyboard storyboard, NextAction action)
        {
            // For every non-character kind, the requirement's subject ID becomes the target's ID
            // unchanged.
            var id = action.Requirement.SubjectID;
            // Character requirements go to CharacterTarget, which may pick a variant instead of
            // the sheet. Any kind not listed here yields null.
            TakeTarget? target = action.Requirement.Kind switch
            {
                KeyframeRequirementKind.CharacterReferenceImage => CharacterTarget(storyboard, action),
                KeyframeRequirementKind.LocationReferenceImage => new TakeTarget(TakeTargetKind.Location, id),
                KeyframeRequirementKind.LocationViewReferenceImage => new TakeTarget(TakeTargetKind.LocationView, id),
                KeyframeRequirementKind.StartImage => new TakeTarget(TakeTargetKind.StartImage, id),
                KeyframeRequirementKind.Clip => new TakeTarget(TakeTargetKind.Clip, id),
                _ => null
            };

            // A target built for a record that no longer exists is dropped, so callers get null
            // rather than a dangling target.
            return target is not null && Exists(storyboard, target) ? target : null;
        }

        /// <summary>
        /// Top-level kinds are searched in their own collection, and nested kinds are resolved
        /// through the Find helpers. StartImage, Clip and any other kind fall through to the
        /// keyframes, matching the default branches of LinkedMediaID and SetLinked.
        /// </summary>
        public static bool Exists(Storyboard storyboard, TakeTarget target) => target.Kind switch
        {
            TakeTargetKind.CharacterSheet => storyboard.CharacterSheets.Any(sheet => sheet._id == target.SubjectID),
            TakeTargetKind.CharacterVariant => FindVariant(storyboard, target.SubjectID) is not null,
            TakeTargetKind.Location => storyboard.Locations.Any(location => location._id == target.SubjectID),
            TakeTargetKind.LocationView => FindView(storyboard, target.SubjectID) is not null,
            TakeTargetKind.Prop => storyboard.Props.Any(prop => prop._id == target.SubjectID),
            TakeTargetKind.PropState => FindState(storyboard, target.SubjectID) is not null,
            _ => storyboard.Keyframes.Any(card => card._id == target.SubjectID)
        };

        /// <summary>
        /// Returns null both when the record is missing and when it holds no media, so a null
        /// result does not prove the target exists. StartImage reads a keyframe's image field,
        /// while Clip and any other kind read its asset field.
        /// </summary>
        public static Guid? LinkedMediaID(Storyboard storyboard, TakeTarget target) => target.Kind switch
        {
            TakeTargetKind.CharacterSheet => storyboard.CharacterSheets.FirstOrDefault(sheet => sheet._id == target.SubjectID)?.ReferenceMediaItemID,
            TakeTargetKind.CharacterVariant => FindVariant(storyboard, target.SubjectID)?.MediaItemID,
            TakeTargetKind.Location => storyboard.Locations.FirstOrDefault(location => location._id == target.SubjectID)?.ReferenceMediaItemID,
            TakeTargetKind.LocationView => FindView(storyboard, target.SubjectID)?.MediaItemID,
            TakeTargetKind.Prop => storyboard.Props.FirstOrDefault(prop => prop._id == target.SubjectID)?.ReferenceMediaItemID,
            TakeTargetKind.PropState => FindState(storyboard, target.SubjectID)?.MediaItemID,
            TakeTargetKind.StartImage => storyboard.Keyframes.FirstOrDefault(card => card._id == target.SubjectID)?.ImageMediaItemID,
            _ => storyboard.Keyframes.FirstOrDefault(card => card._id == target.SubjectID)?.AssetMediaItemID
        };

        /// <summary>Points the targeted record at a take - or clears it, for null. `false` when the
        ///     record no longer exists.</summary>
        public static bool SetLinked(Storyboard storyboard, TakeTarget target, Guid? mediaItemID)
        {
            // This check ensures that each First call and each null-forgiving dereference below
            // finds its record. Without it, First would throw for a deleted subject.
            if (!Exists(storyboard, target)) return false;

            switch (target.Kind)
            {
                case TakeTargetKind.CharacterSheet:
                    storyboard.CharacterSheets.First(sheet => sheet._id == target.SubjectID).ReferenceMediaItemID = mediaItemID;
                    break;
                case TakeTargetKind.CharacterVariant:
                    FindVariant(storyboard, target.SubjectID)!.MediaItemID = mediaItemID;
                    break;
                case TakeTargetKind.Location:
                    storyboard.Locations.First(location => location._id == target.SubjectID).ReferenceMediaItemID = mediaItemID;
                    break;
                case TakeTargetKind.LocationView:
                    FindView(storyboard, target.SubjectID)!.MediaItemID = mediaItemID;
                    break;
                case TakeTargetKind.Prop:
                    storyboard.Props.First(prop => prop._id == target.SubjectID).ReferenceMediaItemID = mediaItemID;
                    break;
                case TakeTargetKind.PropState:
                    FindState(storyboard, target.SubjectID)!.MediaItemID = mediaItemID;
                    break;
                case TakeTargetKind.StartImage:
                    storyboard.Keyframes.First(card => card._id == target.SubjectID).ImageMediaItemID = mediaItemID;
                    break;
                default:
                    // Clip and every other unlisted kind store into the asset field, so the kind
                    // must match the one used when the take was read.
                    storyboard.Keyframes.First(card => card._id == target.SubjectID).AssetMediaItemID = mediaItemID;
                    break;
            }

            // Returns true even when mediaItemID is null, because clearing the link also counts as
            // success.
            return true;
        }

        /// <summary>Every take the storyboard already points at.</summary>
        public static HashSet<Guid> LinkedAnywhere(Storyboard storyboard)
        {
            // A set is used so a media item linked from several records is listed once.
            var ids = new HashSet<Guid>();

            if (storyboard.BasePrompt.StyleReferenceMediaItemID is { } style) ids.Add(style);

            foreach (var sheet in storyboard.CharacterSheets)
            {
                if (sheet.ReferenceMediaItemID is { } reference) ids.Add(reference);
                if (sheet.StarterMediaItemID is { } starter) ids.Add(starter);
                // Variants without media are filtered out first, which keeps the .Value read from
                // throwing.
                foreach (var variant in sheet.Variants.Where(variant => variant.MediaItemID is not null)) ids.Add(variant.MediaItemID!.Value);
            }

            foreach (var prop in storyboard.Props)
            {
                if (prop.ReferenceMediaItemID is { } reference) ids.Add(reference);
                // Prop states follow the same rule as variants: only states holding media
                // contribute.
                foreach (var state in prop.States.Where(state => state.MediaItemID is not null)) ids.Add(state.MediaItemID!.Value);
            }

            foreach (var location in storyboard.Locations)
            {
                if (location.ReferenceMediaItemID is { } reference) ids.Add(reference);
                // Location views are collected the same way, skipping views without media.
                foreach (var view in location.Views.Where(view => view.MediaItemID is not null)) ids.Add(view.MediaItemID!.Value);
            }

            foreach (var card in storyboard.Keyframes)
            {
                if (card.ImageMediaItemID is { } image) ids.Add(image);
                // The end image is counted as linked even though no TakeTargetKind reads or writes
                // it.
                if (card.EndImageMediaItemID is { } endImage) ids.Add(endImage);
                // A keyframe can contribute up to three IDs: image, end image and asset.
                if (card.AssetMediaItemID is { } asset) ids.Add(asset);
            }

            return ids;
        }

        /// <summary>Resolves a variant id to the variant itself - with its media, when held.</summary>
        public static CharacterVariant? FindVariant(Storyboard storyboard, Guid variantID) =>
            storyboard.CharacterSheets.SelectMany(sheet => sheet.Variants).FirstOrDefault(variant => variant._id == variantID);

        /// <summary>Resolves a view id to the view itself - with its media, when held.</summary>
        public static LocationView? FindView(Storyboard storyboard, Guid viewID) =>
            storyboard.Locations.SelectMany(location => location.Views).FirstOrDefault(view => view._id == viewID);

        /// <summary>Resolves a state id to the state itself - with its media, when held.</summary>
        public static PropState? FindState(Storyboard storyboard, Guid stateID) =>
            storyboard.Props.SelectMany(prop => prop.States).FirstOrDefault(state => state._id == stateID);

        /// <summary>The prop a state belongs to.</summary>
        public static Prop? OwnerOfState(Storyboard storyboard, Guid stateID) =>
            storyboard.Props.FirstOrDefault(prop => prop.States.Any(state => state._id == stateID));

        /// <summary>The location a view belongs to.</summary>
        public static Location? OwnerOfView(Storyboard storyboard, Guid viewID) =>
            storyboard.Locations.FirstOrDefault(location => location.Views.Any(view => view._id == viewID));

        /// <summary>The sheet a variant belongs to.</summary>
        public static CharacterSheet? OwnerOfVariant(Storyboard storyboard, Guid variantID) =>
            storyboard.CharacterSheets.FirstOrDefault(sheet => sheet.Variants.Any(variant => variant._id == variantID));

        /// <summary>The reference a character action wants a take for - a named variant if the card holds one,
        ///     else the sheet's reference.</summary>
        private static TakeTarget? CharacterTarget(Storyboard storyboard, NextAction action)
        {
            // For a character requirement the subject ID is a sheet ID. If the sheet is gone, the
            // result is null and Of returns null too.
            var sheet = storyboard.CharacterSheets.FirstOrDefault(candidate => candidate._id == action.Requirement.SubjectID);
            if (sheet is null) return null;

            // Only the first keyframe ID that still resolves to a card is used. For example, with
            // KeyframeIDs [A deleted, B, C], card B is consulted and C is ignored. The result is
            // null when none resolve.
            var card = action.KeyframeIDs.Select(keyframeID => storyboard.Keyframes.FirstOrDefault(found => found._id == keyframeID)).FirstOrDefault(found => found is not null);
            // Gets the variant the card assigns to this sheet's character, if any. It is null when
            // there is no card, the card does not link this sheet, or the link names no variant.
            var id = card?.Characters.FirstOrDefault(link => link.CharacterSheetID == sheet._id)?.CharacterVariantID;

            // The variant wins only if it is still one of this sheet's variants. For example, a
            // card naming variant V that was removed from the sheet falls back to a CharacterSheet
            // target for the sheet itself.
            return id is { } variantID && sheet.Variants.Any(variant => variant._id == variantID)
                ? new TakeTarget(TakeTargetKind.CharacterVariant, variantID)
                : new TakeTarget(TakeTargetKind.CharacterSheet, sheet._id);
        }
    }
}
