using System.Collections.Generic;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>A scene number with its keyframes, in sequence order.</summary>
public sealed record SceneGroup(int SceneNumber, IReadOnlyList<Keyframe> Keyframes);
