namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>What a take is made for.</summary>
public enum TakeTargetKind { CharacterSheet, CharacterVariant, Prop, PropState, Location, LocationView, StartImage, Clip }

/// <summary>Which end of a shot a picture belongs to.</summary>
public enum TakeSlot { Start, End }

/// <summary>What a card needs, in the order the work is done.</summary>
public enum KeyframeRequirementKind
{
    CharacterLinked, CharacterReferenceImage, LocationLinked, LocationReferenceImage, LocationViewReferenceImage,
    StyleReferenceImage, StartImagePrompt, StartImage, VideoPrompt, Clip, SuppliedFile, Narration,
}

/// <summary>Where a shot's lighting and mood come from.</summary>
public enum LookSource { None, Shot, LocationView, Location, BasePrompt }

public enum MadeFromStateKind { None, SourceMissing, SourceNotMade, NotMade, SourceReplaced, Current }

public enum PictureRecordKind { CharacterSheet, Outfit, Prop, PropState, Location, LocationView, Card }

public enum PromptAttachmentKind { EditedImage, Character, StyleReference, Prop, Location, LocationView }

public enum PromptRecordKind { Shot, Character, Prop, Location }

public enum ShotPictureProblemKind { WrongPlace, Missing }

public enum ShotSection { WhoAndWhere, StartImage, Story, Clip, File }

public enum StartImagePromptKind { Text, StartFromFrame, MakeSourceFirst, SourceGone, NeedsChange }

public enum StoryboardWorkTab { Storyboard, Story, Script, Characters, Props, Locations, BasePrompt }
