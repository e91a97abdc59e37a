namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

/// <summary>How far a shot has got.</summary>
public enum KeyframeStatus { Unset, Planned, AssetReady, Recorded, InEdit, Done }

/// <summary>Where a shot's picture comes from.</summary>
public enum KeyframeSource { Drawing, ScreenRecording, OnCamera, Graphic, AIGeneration, Other }

/// <summary>How a shot's picture is made.</summary>
public enum KeyframeMaking { Generated, SuppliedFile }

/// <summary>The story line a scene or shot is on; None when it is on none.</summary>
public enum StoryLine { None, Setup, Desire, Conflict, Change, Result }

/// <summary>How finely a clip is rendered.</summary>
public enum ClipQuality { Draft, Full }

/// <summary>Whether colour accents are drawn: Auto follows the character sheets.</summary>
public enum ColourRuleMode { Auto, On, Off }

/// <summary>Where a character's accent colour sits.</summary>
public enum AccentPlacement { Clothing, BehindFigure }

/// <summary>Whether a prop is drawn in colour.</summary>
public enum PropColourRule { FollowStoryboard, AlwaysColour, BlackAndWhite }

/// <summary>How a scene's music cue joins the next scene's.</summary>
public enum MusicCueJoin { ChangesOnCut, CarriesThrough, DropsOut }
