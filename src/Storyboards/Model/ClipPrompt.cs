using TELTATRO.Data.Core;
using System;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model
{
    // Editor-authored prompt and production notes for one clip.
    public class ClipPrompt : PersistableEntity
    {
        // 1-based.
        public int SceneNumber { get; set; } = 1;

        /// <summary>
        /// Blank or whitespace-only fields add no line to the composed prompt.
        /// </summary>
        public string Motion { get; set; } = "";

        public string CameraMovement { get; set; } = "";

        public string Transition { get; set; } = "";

        public string Notes { get; set; } = "";

        // Left null when not entered; the clip's own duration is used then.
        public double? DurationSeconds { get; set; }

        /// <summary>
        /// D2 pads to at least two digits: scene 3 gives "CLIP-03", scene 123 gives "CLIP-123".
        /// </summary>
        protected override Func<string> FriendlyIDFunc => () => $"CLIP-{SceneNumber:D2}";
    }
}
