using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TELTATRO.VideoProducerContext.Core.Domain.Presentations.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Presentations.Logic;

/// <summary>The presentation in words, as the agent reads it: the brief, the storyboard and, when the folder could be read, the plan files.</summary>
public static class PresentationContextText
{
    /// <summary>
    /// The id line is written with exactly this prefix, and it is public, so keep any matching on
    /// it in step with this text.
    /// </summary>
    public const string IDLinePrefix = "Presentation id: ";

    /// <summary>The project in words: the brief of this presentation and its storyboard, followed by the plan's files and its media
    /// when the folder could be read.</summary>
    public static string Compose(Presentation presentation, Storyboard storyboard, ProjectFilesContext? files = null,
        IReadOnlyList<string>? extraLines = null)
    {
        // When Prospect is null or blank the heading falls back to FriendlyID.
        var name = String.IsNullOrWhiteSpace(presentation.Prospect) ? presentation.FriendlyID : presentation.Prospect.Trim();
        var text = new StringBuilder("# ").Append(name);
        AppendBlock(text, "## Presentation\n\n" + BriefLines(presentation));
        // The storyboard text is told whether plan files follow. A null storyboard adds no block
        // at all.
        AppendBlock(text, storyboard == null ? "" : StoryboardContextText.Compose(storyboard, files != null, extraLines));
        if (files != null)
        {
            AppendBlock(text, ProjectFilesContextText.PlanFiles(files));
            AppendBlock(text, ProjectFilesContextText.Media(files));
            AppendBlock(text, ProjectFilesContextText.NeedFixing(files));
        }
        // The folder conventions always come last. Which wording is used depends only on whether
        // the folder could be read.
        AppendBlock(text, "## Files in this folder\n\n" + (files == null
            ? StoryboardContextText.FolderConventions
            : StoryboardContextText.FolderConventionsOfPlanFiles));
        return text.ToString();
    }

    /// <summary>The brief of the presentation: only what was written, one line each, then its status and steps.</summary>
    private static string BriefLines(Presentation presentation)
    {
        var lines = new List<string>();
        // An id equal to Guid.Empty writes no id line.
        if (presentation._id != Guid.Empty)
            lines.Add($"{IDLinePrefix}{presentation._id:D}");
        if (!String.IsNullOrWhiteSpace(presentation.Prospect))
            lines.Add("Prospect: " + presentation.Prospect.Trim());
        if (!String.IsNullOrWhiteSpace(presentation.Purpose))
            lines.Add("Purpose: " + presentation.Purpose.Trim());
        if (!String.IsNullOrWhiteSpace(presentation.Audience))
            lines.Add("Audience: " + presentation.Audience.Trim());
        if (presentation.DueDate is { } dueDate)
            lines.Add("Due date: " + dueDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
        // A zero or negative target length writes no line.
        if (presentation.TargetSeconds is double seconds && seconds > 0)
            lines.Add("Target length: " + RunningTime.Format(seconds));
        if (!String.IsNullOrWhiteSpace(presentation.Hook))
            lines.Add("Hook: " + presentation.Hook.Trim());
        // Status is always written, and an unnamed status throws.
        lines.Add("Status: " + PresentationStatusNames.For(presentation.Status));
        lines.AddRange(StepLines(presentation));
        return String.Join("\n", lines);
    }

    /// <summary>The next step and the done steps, or nothing when the plan has no steps.</summary>
    private static IEnumerable<string> StepLines(Presentation presentation)
    {
        // With no steps nothing is written, not even "all steps done".
        if (presentation.Steps.Count == 0)
            yield break;
        var next = VideoProjectSteps.Next(presentation);
        yield return next == null ? "Next step: all steps done" : "Next step: " + next.Title.Trim();
        var done = presentation.Steps.Where(step => step.IsDone).Select(step => step.Title.Trim()).ToList();
        if (done.Count > 0)
            yield return "Steps done: " + String.Join("; ", done);
    }
    private static void AppendBlock(StringBuilder text, string block)
    {
        // Empty blocks are skipped so the text has no stray blank lines. Every block that is
        // written starts after one blank line.
        if (block.Length > 0) text.Append("\n\n").Append(block);
    }
}
