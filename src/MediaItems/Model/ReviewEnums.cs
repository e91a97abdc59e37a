namespace TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;

/// <summary>What a review looks at: a start frame (a still picture) or a draft clip.</summary>
public enum ReviewSubjectKind { StartFrame, Draft }

/// <summary>A review's verdict, written "pass" or "fix-first".</summary>
public enum ReviewVerdict { Pass, FixFirst }

public enum FindingSeverity { Major, Minor }

public enum ReviewReferenceKind { Character, Prop, Location }
