/*
 * Builds one clip's prompt text from the storyboard's base prompt, each keyframe prompt in clip
 * order, and labelled lines from the scene's ClipPrompt row, joined by blank lines with empty
 * paragraphs dropped.
 */
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic
{
    // Composes the video prompt for a clip and matches scene-scoped editor rows.
    public static class ClipPromptComposer
    {
        // The clip's prompt: base prompt, keyframe prompts, scene-scoped fields.
        public static string Compose(Storyboard storyboard, ClipGroup clip)
        {
            var paragraphs = new List<string> { BasePromptComposer.Compose(storyboard.BasePrompt) };
            paragraphs.AddRange(clip.Keyframes.Select(keyframe => keyframe.Prompt));
            paragraphs.Add(FieldLines(For(storyboard, clip.SceneNumber), clip.TotalSeconds));

            // Trimming and dropping blank paragraphs means a missing ClipPrompt on a zero-length
            // clip, which yields an empty field block, leaves no stray blank lines.
            return string.Join("\n\n", paragraphs
                .Where(paragraph => !string.IsNullOrWhiteSpace(paragraph))
                .Select(paragraph => paragraph.Trim()));
        }

        /// <summary>
        /// Returns the first row with a matching scene number, or null; any later duplicates are
        /// ignored.
        /// </summary>
        public static ClipPrompt? For(Storyboard storyboard, int sceneNumber)
        {
            return storyboard.ClipPrompts.FirstOrDefault(clipPrompt => clipPrompt.SceneNumber == sceneNumber);
        }

        // An unset duration falls back to the clip's own.
        public static string FieldLines(ClipPrompt? clipPrompt, double clipSeconds)
        {
            var lines = new List<string>();
            AddLine(lines, "Motion", clipPrompt?.Motion);
            AddLine(lines, "Camera movement", clipPrompt?.CameraMovement);
            AddLine(lines, "Transition", clipPrompt?.Transition);

            // A null, zero or negative editor duration falls back to the clip seconds, so
            // keyframes of 4 and 5 seconds give 9 unless the editor entered a positive value.
            var seconds = clipPrompt?.DurationSeconds > 0 ? clipPrompt.DurationSeconds.Value : clipSeconds;
            if (seconds > 0)
            {
                lines.Add("Duration: " + KeyframePromptComposer.Seconds(seconds) + " s");
            }

            return string.Join("\n", lines);
        }

        static void AddLine(List<string> lines, string label, string? value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                lines.Add(label + ": " + value.Trim());
            }
        }
    }
}
