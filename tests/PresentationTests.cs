/*
 * Checks the presentation side of planning: the ordered next-step plan built from a presentation's
 * guide checklist and a storyboard, the words shown for each step, the checklist helpers, the
 * Markdown context and generation rules given to an assistant, the worksheet and import rules,
 * folder-path handling, presentation bin names and quick prompts. Each test changes the shared
 * storyboard fixture and presentation, and ticks guide steps with Done, before it asks for output.
 * xUnit builds a new instance of the class for each test, so those changes never carry over from
 * one test to another.
 */
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Presentations.Logic;
using TELTATRO.VideoProducerContext.Core.Domain.Presentations.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Tests;

public class PresentationTests
{
    /// <summary>
    /// Fresh storyboard fixture per test. The assertions show that its shots First and Second are
    /// numbered 1a and 1b, that Mira is a character in shot 1a, that Harbour is a location with a
    /// view Pier, and that Lamp is a prop.
    /// </summary>
    private readonly StoryboardBuilder board = new();
    private Storyboard Storyboard => board.Storyboard;
    /// <summary>
    /// Starts with the default checklist and no step done. Tests tick steps by index into Steps.
    /// </summary>
    private readonly Presentation presentation = new()
    {
        _id = Guid.NewGuid(), Number = 3, Prospect = "Harbour Trust", Purpose = "raise funds", Audience = "donors",
        DueDate = new DateOnly(2027, 1, 15), TargetSeconds = 90, Status = PresentationStatus.InProgress, Steps = VideoProjectSteps.Defaults(),
    };

    /// <summary>
    /// Marks the given checklist indexes done on the shared presentation. An index outside Steps
    /// throws.
    /// </summary>
    private void Done(params int[] indexes)
    {
        foreach (var index in indexes) presentation.Steps[index].IsDone = true;
    }

    [Fact]
    public void The_plan_puts_preparation_then_linking_then_storyboard_work_then_production_then_set_aside_work()
    {
        // Every guide step except index 6, the scratch timing read, is done, so only that guide
        // step remains to be placed among the storyboard work.
        Done(0, 1, 2, 3, 4, 5, 7, 8, 9, 10);
        NextStepMarks.SetAside(Storyboard, new TakeTarget(TakeTargetKind.Location, board.Harbour._id), true);
        // This character ID matches no character, so shot 1a holds a dead link and needs linking
        // as well as shot 1b.
        board.First.Characters.Add(new(Guid.NewGuid(), null));
        var plan = NextStepPlan.Of(presentation, Storyboard);

        Assert.Equal(NextStepKind.LinkDrawnShots, plan[0].Kind);
        Assert.Equal([board.First._id, board.Second._id], plan[0].KeyframeIDs);
        Assert.Equal(KeyframeRequirementKind.CharacterReferenceImage, plan[1].Action!.Requirement.Kind);
        Assert.Equal(new TakeTarget(TakeTargetKind.CharacterSheet, board.Mira._id), plan[1].Target);
        var scratch = plan.Single(step => step.Kind == NextStepKind.GuideStep);
        Assert.Equal("6. Scratch timing read", scratch.Step!.Title);
        // The open guide step sits after the storyboard work but is not last, because set-aside
        // work always follows it.
        Assert.True(plan.ToList().IndexOf(scratch) < plan.Count - 1);
        Assert.True(plan[^1].IsSetAside);
        Assert.Equal(KeyframeRequirementKind.LocationReferenceImage, plan[^1].Action!.Requirement.Kind);
        Assert.DoesNotContain(plan, step => step.Action?.Requirement.Kind is KeyframeRequirementKind.CharacterLinked or KeyframeRequirementKind.LocationLinked);
        // With no steps done, the first guide step leads the plan.
        Assert.Equal(NextStepKind.GuideStep, NextStepPlan.Of(new Presentation(), Storyboard)[0].Kind);
    }

    [Fact]
    public void A_task_waiting_on_its_source_shot_is_left_out_and_reuse_of_the_first_steps_attachments_is_marked()
    {
        // All 11 guide steps are done, so the plan holds only storyboard work.
        Done(Enumerable.Range(0, 11).ToArray());
        board.Second.Characters = [new(board.Mira._id, null)];
        board.Second.LocationID = board.Harbour._id;
        // The third card is made from shot 1a, which has no start image yet, so its own start
        // image waits on that source.
        var third = board.Card(3, "2a", "");
        third.NoOneOnScreen = true;
        third.LocationID = board.Harbour._id;
        third.MadeFromKeyframeID = board.First._id;
        third.ChangeFromSource = "night";
        Storyboard.Keyframes.Add(third);
        board.Mira.ReferenceMediaItemID = Guid.NewGuid();
        board.Harbour.ReferenceMediaItemID = Guid.NewGuid();
        var plan = NextStepPlan.Of(presentation, Storyboard);

        // The waiting start image is dropped from the plan instead of being shown as blocked.
        Assert.DoesNotContain(plan, step => step.Action?.Requirement.Kind == KeyframeRequirementKind.StartImage && step.KeyframeIDs.Contains(third._id));
        Assert.Equal(new TakeTarget(TakeTargetKind.StartImage, board.First._id), plan[0].Target);
        Assert.False(plan[0].ReusesCurrentAttachments);
        // Shot 1b needs the same character and location references as the step before it, so it is
        // marked as reusing the attachments already in place. The first step has nothing earlier
        // to reuse.
        Assert.True(plan[1].ReusesCurrentAttachments);
        Assert.Equal(new TakeTarget(TakeTargetKind.StartImage, board.Second._id), plan[1].Target);
        Assert.Equal("same Mira and Harbour", NextStepWords.ReuseNote(plan[1], Storyboard));
    }

    [Fact]
    public void Next_step_words_name_the_step_for_each_kind()
    {
        var plan = NextStepPlan.Of(presentation, Storyboard);
        var guide = NextStepWords.Of(plan[0], presentation, Storyboard);
        // The guide eyebrow counts from 1 even though the step titles start at 0. The last part
        // names the following unchecked step.
        Assert.Equal(new NextStepText("Guide step 1 · 11 steps", "0. Brief", presentation.Steps[0].Purpose, "Then: 1. Write the story in five lines."), guide);
        // The overload without a presentation cannot describe a guide step and throws
        // ArgumentException.
        Assert.Throws<ArgumentException>(() => NextStepWords.Of(plan[0], Storyboard, false));

        Done(Enumerable.Range(0, 11).ToArray());
        plan = NextStepPlan.Of(presentation, Storyboard);
        Assert.Equal(new NextStepText("Drawn shots", "Say who and where in the drawn shot",
            "Nothing links these shots to their characters and places yet, so the order of the steps after this one is a guess.",
            "Every character and place then shows how many shots it holds up."), NextStepWords.Of(plan[0], presentation, Storyboard));
        var reference = NextStepWords.Of(plan[1], Storyboard, false);
        Assert.Equal(("Reference image · Character", "Make Mira's reference image", "Mira is in shot 1a. Characters come before places."),
            (reference.Eyebrow, reference.Title, reference.Why));
        Assert.Equal("Write the reference image prompt for Mira", NextStepWords.QuickPrompt(plan[1], Storyboard));
        Assert.Equal("Waiting for Mira's image.", NextStepWords.WaitingLine(plan[1], Storyboard));

        var clip = plan.First(step => step.Action?.Requirement.Kind == KeyframeRequirementKind.Clip);
        // With true, a clip step's why is the shared timing-estimate text.
        Assert.Equal(NextStepWords.ClipTimingEstimate, NextStepWords.Of(clip, Storyboard, true).Why);
        Assert.Equal(("Clip · Shot 1a · 1 of 6 ready", "Make shot 1a's clip"), (NextStepWords.Of(clip, Storyboard, false).Eyebrow, NextStepWords.Of(clip, Storyboard, false).Title));
        Assert.Equal("Waiting for shot 1a's clip.", NextStepWords.WaitingLine(clip, Storyboard));
        Assert.Null(NextStepWords.ReuseNote(clip, Storyboard));
        // Joins with commas and puts "and" before the last item.
        Assert.Equal("1, 2 and 3", NextStepWords.JoinShots(["1", "2", "3"]));
    }

    [Fact]
    public void The_checklist_fills_in_guide_purposes_and_finds_the_next_and_scratch_steps()
    {
        Assert.Equal(11, VideoProjectSteps.Defaults().Count);
        // A blank purpose, with a title padded by spaces, still has to be matched to its default
        // step.
        presentation.Steps[6].Purpose = " ";
        presentation.Steps[6].Title = " 6. Scratch timing read ";
        Assert.StartsWith("A rough read", VideoProjectSteps.For(presentation)[6].Purpose);
        Assert.Equal(" ", presentation.Steps[6].Purpose);
        Done(0);
        // Next is the first step not yet done, so after step 0 it is step 1.
        Assert.Equal("1. Write the story in five lines", VideoProjectSteps.Next(presentation)!.Title);
        Assert.True(VideoProjectSteps.IsScratchReadOpen(presentation));
        Done(6);
        Assert.False(VideoProjectSteps.IsScratchReadOpen(presentation));
        // A checklist with no scratch read step counts as not open.
        Assert.False(VideoProjectSteps.IsScratchReadOpen(new Presentation { Steps = [new PresentationStep()] }));
    }

    [Fact]
    public void Presentation_context_gives_the_brief_storyboard_plan_files_media_and_fixes()
    {
        Done(0);
        var files = new ProjectFilesContext("D:\\Projects\\Trust",
            [new ProjectFileProblem("cards/a.json", ProjectFileProblemKind.Unreadable, null, "Bad JSON.", [], "line 3")],
            [new MediaItem { _id = Guid.NewGuid(), RelativePath = "media/b.png", Caption = " ferry " }], "media")
        {
            // The version key is set by the app, so it is listed under the set-by-app prefix
            // instead of with its type and description.
            RecordKeys = [new PlanFileRecordKeys("card", [new PlanFileKey("prompt", "text", "the prompt", false), new PlanFileKey("version", "number", "", true)], "{}\n")],
        };
        var text = PresentationContextText.Compose(presentation, Storyboard, files);

        // The heading is the prospect. The presentation section starts with the ID line.
        Assert.StartsWith("# Harbour Trust\n\n## Presentation\n\n" + PresentationContextText.IDLinePrefix + presentation._id, text);
        // TargetSeconds 90 is shown as minutes and seconds, 1:30. Only step 0 is done, so it is
        // the one step listed as done, and step 1 is next.
        Assert.Contains("Due date: 2027-01-15\nTarget length: 1:30\nStatus: In progress\nNext step: 1. Write the story in five lines\nSteps done: 0. Brief", text);
        Assert.Contains("## Plan files\n\nThe plan is in the project folder: D:\\Projects\\Trust", text);
        Assert.Contains("**card**\n- `prompt` (text): the prompt\n" + ProjectFilesContextText.SetByAppPrefix + "`version`\n\nAs the app writes it (the ids are placeholders):\n\n```json\n{}\n```", text);
        // Media lines give the ID in D format, the file name without its folder, and the trimmed
        // caption in brackets.
        Assert.Contains($"## Media\n\n{files.Media[0]._id:D} b.png (ferry)", text);
        // The problem path is shown with backslashes and is followed by the parser's message and
        // the expected fix for that kind of problem.
        Assert.Contains("- `cards\\a.json`: Bad JSON. The parser said: line 3 " + ProjectFilesContextText.ExpectedFix(ProjectFileProblemKind.Unreadable), text);
        Assert.EndsWith(StoryboardContextText.FolderConventionsOfPlanFiles, text);
        // Without a prospect the heading falls back to the friendly ID, with the number padded to
        // four digits.
        Assert.StartsWith("# PR-0003", PresentationContextText.Compose(new Presentation { Number = 3 }, Storyboard));
        // No problems means no fix section at all.
        Assert.Equal("", ProjectFilesContextText.NeedFixing(files with { Problems = [] }));
        Assert.Equal("In progress", PresentationStatusNames.For(PresentationStatus.InProgress));
    }

    [Fact]
    public void Generation_rules_name_a_skill_only_when_its_file_exists_and_follow_the_linking_and_tools()
    {
        // A real temporary folder, because the image skill line depends on a SKILL.md file that
        // exists on disk.
        var skills = Directory.CreateTempSubdirectory();
        try
        {
            // Plan-file linking with no optional tools: no review tool, prop rules or
            // finishing-run line.
            var plain = GenerationRulesText.For(skills.FullName, GenerationLinking.PlanFiles);
            Assert.Null(GenerationRulesText.ImageSkillLine(skills.FullName));
            Assert.DoesNotContain(GenerationRulesText.ReviewTakeToolName, plain);
            Assert.Contains(GenerationRulesText.LinkingLine(GenerationLinking.PlanFiles), plain);
            Assert.DoesNotContain(GenerationRulesText.PropRules, plain);
            Assert.DoesNotContain(GenerationRulesText.FinishingRunLine, plain);

            var image = Directory.CreateDirectory(Path.Combine(skills.FullName, GenerationRulesText.ImageSkillName));
            File.WriteAllText(Path.Combine(image.FullName, "SKILL.md"), "skill");
            // Once SKILL.md exists, its line leads the rules. The tool flags add the reviewer,
            // prop and finishing-run text.
            var full = GenerationRulesText.For(skills.FullName, GenerationLinking.Tools, hasPictureLockTools: true, hasReviewer: true);
            Assert.StartsWith(GenerationRulesText.ImageSkillLine(skills.FullName), full);
            Assert.Contains(GenerationRulesText.ReviewerLine(true), full);
            Assert.Contains(GenerationRulesText.LinkingLine(GenerationLinking.Tools), full);
            Assert.Contains(GenerationRulesText.PropRules, full);
            Assert.Contains(GenerationRulesText.FinishingRunLine, full);
            // Optional blocks must not leave empty gaps between sections.
            Assert.DoesNotContain("\n\n\n", full);
        }
        finally
        {
            // Recursive delete, so the skill folder and its file go too.
            skills.Delete(true);
        }
    }

    [Fact]
    public void The_blank_worksheet_carries_every_heading_and_the_import_rules_map_every_label()
    {
        var page = VideoPlannerWorksheet.Template;
        Assert.StartsWith(VideoPlannerWorksheet.Title + "\n", page);
        // The template uses only \n line endings.
        Assert.DoesNotContain("\r", page);
        foreach (var entry in VideoPlannerWorksheet.Entries)
        {
            Assert.Contains(entry.Heading + "\n", page);
            // Fields shown inside their heading have no label line of their own.
            Assert.All(entry.Fields.Where(field => !field.IsInHeading), field => Assert.Contains($"**{field.Label}:**", page));
        }
        Assert.Contains(VideoPlannerWorksheet.ImagesHeading, page);
        Assert.Contains(VideoPlannerWorksheet.NotesHeading, page);

        Assert.StartsWith(WorksheetImportText.Heading + "\n\n", WorksheetImportText.Rules);
        Assert.Equal("## Importing a worksheet", WorksheetImportText.Heading);
        Assert.Contains("- `## Brief`: `presentation.json`", WorksheetImportText.Rules);
        Assert.Contains("`get_storyboard`", WorksheetImportText.ToolRules);
        // The tool rules end with the notes mapping.
        Assert.EndsWith("**Notes:** → `notes`", WorksheetImportText.ToolRules);
    }

    [Fact]
    public void Folder_paths_follow_windows_rules_for_windows_shaped_paths()
    {
        // A .. that would climb above the drive root stays at the root, and a trailing . is
        // dropped.
        Assert.Equal(@"C:\b", FolderPaths.Normalize(@"C:\a\..\..\b\."));
        // A UNC path keeps its leading double backslash, while doubled separators after it
        // collapse and / becomes \.
        Assert.Equal(@"\\NAS\Music\x", FolderPaths.Normalize(@"\\NAS\\Music/a/../x/"));
        Assert.Equal(@"\\NAS\Music", FolderPaths.TrimEnd(@"\\NAS\Music\"));
        Assert.Equal(@"C:\", FolderPaths.ParentOf(@"C:\a"));
        // A share root such as \\NAS\Music has no parent.
        Assert.Null(FolderPaths.ParentOf(@"\\NAS\Music"));
        Assert.Equal("", FolderPaths.NameOf(@"C:\"));
        Assert.Equal("b", FolderPaths.NameOf(@"C:\a\b\"));
        Assert.Equal(@"C:\x", FolderPaths.Combine(@"C:\", "x"));
        Assert.Equal("/srv/media/x", FolderPaths.Combine("/srv/media/", "x"));
        // POSIX-shaped paths are trimmed of surrounding spaces, resolve .., lose the trailing
        // slash and keep /.
        Assert.Equal("/srv/x", FolderPaths.Normalize(" /srv/media/../x/ "));
        // A drive-relative path with no separator after the colon is not a full path.
        Assert.False(FolderPaths.IsFullPath("C:foo"));
        Assert.True(FolderPaths.IsFullPath("/srv"));
    }

    [Fact]
    public void A_presentations_bin_is_minted_from_its_friendly_id_and_prospect()
    {
        // The folder name is the padded friendly ID followed by the prospect.
        var folder = PresentationBins.MintFolderName(presentation);
        Assert.Equal("PR-0003 Harbour Trust", folder);
        Assert.Equal("Presentations/PR-0003 Harbour Trust", PresentationBins.Folder(folder));
        // The bin path differs from the Presentations folder path.
        Assert.NotEqual(PresentationBins.Folder(folder), PresentationBins.Bin(folder));
    }

    [Fact]
    public void Quick_prompts_check_a_shot_only_against_files_on_disk()
    {
        var start = StoryboardBuilder.Row("shots/1a.png");
        var sheet = StoryboardBuilder.Row("refs/mira.png");
        board.First.ImageMediaItemID = start._id;
        board.Mira.ReferenceMediaItemID = sheet._id;

        // The check needs the character sheet's file among the given media. With only the start
        // image it yields no prompt.
        Assert.Empty(PresentationQuickPrompts.ForShot(Storyboard, board.First, [start]));
        Assert.Equal("Open shot 1a's start image shots\\1a.png, then compare it with the character sheet for Mira refs\\mira.png. "
            + "List anything off-model: hair, face shape, clothes, accent colour, line style, colour level. This check is advice only; change no files.",
            Assert.Single(PresentationQuickPrompts.ForShot(Storyboard, board.First, [start, sheet])));
        Assert.Equal([PresentationQuickPrompts.NextStep], PresentationQuickPrompts.ForSteps);
        // The card file path uses the shot ID in D format under cards\.
        Assert.Equal($"Plan shot 1a (id {board.First._id:D}): fill in its characters, outfit, location and the start image prompt in its card file cards\\{board.First._id:D}.json.",
            PresentationQuickPrompts.PlanShot(board.First));
        Assert.Equal("The file cards\\a.json could not be read by the app: Bad. Fix it and change nothing else in it.",
            PresentationQuickPrompts.FixFile(new ProjectFileProblem("cards/a.json", ProjectFileProblemKind.Unreadable, null, "Bad.", [])));
    }
}
