using System;
using System.Collections.Generic;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>What one picture's field save changed, who made it, and when.</summary>
public sealed record PictureChange(IReadOnlyList<PictureFieldChange> Fields, string ChangedBy, DateTimeOffset? ChangedAt);
