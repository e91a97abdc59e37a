using TELTATRO.Data.Core;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;
using System;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// Thrown when an animatic approval or build record breaks one of the rules; the
/// message names the broken rule.
public sealed class AnimaticRefusedException : InvalidOperationException
{
    public AnimaticRefusedException (string message) : base(message) { }
}

/// Records that the animatic has been built, and which version the human
/// approved. Touches no file and calls out to no service.
public static class AnimaticApprovalRules
{
    /// Approves the animatic at version, and refuses if that version has not
    /// been built yet: approving a version that was never built is approving a
    /// file that cannot exist.
    public static void Approve (Storyboard storyboard, int version)
    {
        // Checked first, so v0 or a negative version is refused even before any build exists.
        if (version < 1)
            throw new AnimaticRefusedException(
                $"An animatic version starts at 1, so v{version} cannot be approved.");

        if (storyboard.AnimaticBuiltVersion is not int built)
            throw new AnimaticRefusedException(
                "No animatic has been built yet, so there is none to approve.");

        // Any version up to the newest built passes: with v4 built, v3 can be approved and v5
        // cannot.
        if (version > built)
            throw new AnimaticRefusedException(
                $"Animatic v{version} has not been built; the newest built is v{built}.");

        // Replaces any earlier approval with a snapshot taken now; AnimaticState later compares
        // the cards against it.
        storyboard.AnimaticApproval = AnimaticApproval.Of(storyboard, version);
    }

    /// Drops the approval. No file is deleted.
    public static void Clear (Storyboard storyboard)
    {
        if (storyboard.AnimaticApproval is null) return;

        storyboard.AnimaticApproval = null;
    }

    /// Records that the animatic has been built at this version.
    public static void RecordBuilt (Storyboard storyboard, int version)
    {
        if (version < 1)
            throw new AnimaticRefusedException(
                $"An animatic version starts at 1, so v{version} cannot be recorded as built.");

        // Overwrites the recorded build, even with a lower version, and leaves an existing
        // approval as it is.
        storyboard.AnimaticBuiltVersion = version;
    }
}
