/*
 * Checks the storyboard readiness rules: what each shot still needs, and which needs are blocked
 * or only broken links. It also covers how shared actions are ordered, animatic approval, credit
 * budgets and base-prompt clamping, take file naming and reservation, targets and lineage,
 * next-step marks and made-from links. Each test edits a fresh StoryboardBuilder fixture and calls
 * the static rules with an optional list of media rows. Where a rule needs to know whether a file
 * exists, the test passes the rows it should see, or a predicate that marks names as taken.
 */
using TELTATRO.FilesContext.Core.Files;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Tests;

public class ReadinessAndTakeTests
{
    private readonly StoryboardBuilder board = new();
    private Storyboard Storyboard => board.Storyboard;

    /// <summary>
    /// Requirement kinds in the order the readiness lists them, so tests can check both the order
    /// and which requirements are present.
    /// </summary>
    private static List<KeyframeRequirementKind> Kinds(KeyframeReadiness readiness) =>
        readiness.Requirements.Select(requirement => requirement.Kind).ToList();

    [Fact]
    public void An_outfit_and_a_view_are_each_checked_against_their_own_image()
    {
        // An outfit variant has its own image, separate from the character's main reference.
        var outfit = new CharacterVariant { _id = Guid.NewGuid(), Outfit = "raincoat" };
        board.Mira.Variants.Add(outfit);
        var outfitImage = StoryboardBuilder.Row("refs/raincoat.png");
        outfit.MediaItemID = outfitImage._id;
        board.First.Characters = [new(board.Mira._id, outfit._id)];
        // The shot points at the Pier view, so it needs that view's reference image rather than
        // only the Harbour location's image.
        board.First.LocationViewID = board.Pier._id;
        // The clip row is registered as an image, so it does not meet the clip requirement even
        // though it is linked as the shot's asset.
        var clip = StoryboardBuilder.Row("clip.mp4", FileKind.Image);
        board.First.AssetMediaItemID = clip._id;

        var requirements = KeyframeRequirements.Of(Storyboard, board.First, [outfitImage, clip]).Requirements;
        // Met because the outfit's own image is among the given rows.
        Assert.True(requirements[0].IsMet);
        // The view requirement is named as location then view. It is unmet because Pier has no
        // image.
        Assert.Equal((KeyframeRequirementKind.LocationViewReferenceImage, board.Pier._id, "Harbour, Pier", false),
            (requirements[2].Kind, requirements[2].SubjectID, requirements[2].SubjectName, requirements[2].IsMet));
        Assert.False(requirements.Single(requirement => requirement.Kind == KeyframeRequirementKind.Clip).IsMet);
    }

    [Fact]
    public void Unlinked_and_dead_links_ask_to_link_and_never_count_as_met()
    {
        Assert.Equal(KeyframeRequirementKind.CharacterLinked, Kinds(KeyframeRequirements.Of(Storyboard, board.Second))[0]);
        Assert.Equal(KeyframeRequirementKind.LocationLinked, Kinds(KeyframeRequirements.Of(Storyboard, board.Second))[1]);
        board.Second.NoOneOnScreen = true;
        // NoOneOnScreen drops the character link requirement, so location linking moves to the
        // front.
        Assert.Equal(KeyframeRequirementKind.LocationLinked, Kinds(KeyframeRequirements.Of(Storyboard, board.Second))[0]);

        // Random IDs match nothing, so both links are dead.
        board.First.Characters = [new(Guid.NewGuid(), null)];
        board.First.LocationID = Guid.NewGuid();
        var broken = KeyframeRequirements.Of(Storyboard, board.First).Requirements.Where(requirement => requirement.IsBrokenLink).ToList();
        // Dead links use the placeholder names, keep the link kinds, and are never met.
        Assert.Equal([KeyframeRequirements.MissingCharacterName, KeyframeRequirements.MissingLocationName], broken.Select(requirement => requirement.SubjectName));
        Assert.Equal([KeyframeRequirementKind.CharacterLinked, KeyframeRequirementKind.LocationLinked], broken.Select(requirement => requirement.Kind));
        Assert.All(broken, requirement => Assert.False(requirement.IsMet));
    }

    [Fact]
    public void A_card_made_from_a_shot_without_an_image_is_blocked_until_the_source_is_made()
    {
        // A made-from link with no change text asks for one. Its start image waits while shot 1a
        // has no image.
        board.Second.MadeFromKeyframeID = board.First._id;
        var start = KeyframeRequirements.Of(Storyboard, board.Second).Requirements;
        Assert.Equal("Say what to change.", start.Single(requirement => requirement.Kind == KeyframeRequirementKind.StartImagePrompt).ToMeet);
        var image = start.Single(requirement => requirement.Kind == KeyframeRequirementKind.StartImage);
        Assert.True(image.IsBlocked);
        Assert.Equal("Make shot 1a's start image first.", image.ToMeet);

        // Setting the source's image ID is enough to unblock it. No matching media row is needed.
        board.First.ImageMediaItemID = Guid.NewGuid();
        Assert.False(KeyframeRequirements.Of(Storyboard, board.Second).Requirements.Single(requirement => requirement.Kind == KeyframeRequirementKind.StartImage).IsBlocked);
        // A source media row marked missing on disk blocks the start image as well.
        var gone = StoryboardBuilder.Row("gone.png", missing: true);
        board.Second.MadeFromKeyframeID = null;
        board.Second.MadeFromMediaItemID = gone._id;
        Assert.True(KeyframeRequirements.Of(Storyboard, board.Second, [gone]).Requirements.Single(requirement => requirement.Kind == KeyframeRequirementKind.StartImage).IsBlocked);
    }

    [Fact]
    public void Supplied_and_on_camera_cards_need_their_file_and_narration()
    {
        // An on-camera shot is made from a supplied file. Its only requirements are that file and
        // narration.
        board.Second.Source = KeyframeSource.OnCamera;
        Assert.Equal(KeyframeMaking.SuppliedFile, KeyframeMakings.Of(board.Second));
        Assert.Equal([KeyframeRequirementKind.SuppliedFile, KeyframeRequirementKind.Narration], Kinds(KeyframeRequirements.Of(Storyboard, board.Second)));
        Assert.Equal(KeyframeMaking.Generated, KeyframeMakings.DefaultFor(KeyframeSource.AIGeneration));
        // A null source counts as generated.
        Assert.Equal(KeyframeMaking.Generated, KeyframeMakings.DefaultFor(null));

        var readiness = KeyframeRequirements.Of(Storyboard, board.Second);
        Assert.Equal([ShotSection.File, ShotSection.Story], ShotSections.Of(readiness).Select(state => state.Section));
        Assert.Equal(ShotSection.File, ShotSections.DefaultFor(readiness));
        // A section the shot does not show, here Clip, falls back to the default, File.
        Assert.Equal(ShotSection.File, ShotSections.Resolve(readiness, ShotSection.Clip));
        var generated = KeyframeRequirements.Of(Storyboard, board.First);
        Assert.Equal(ShotSection.WhoAndWhere, ShotSections.DefaultFor(generated));
        Assert.Equal(ShotSection.Clip, ShotSections.Resolve(generated, ShotSection.Clip));
        var voice = StoryboardBuilder.Row("voice.mp3", FileKindByExtension.Of("voice.mp3")!.Value);
        board.Second.AssetMediaItemID = voice._id;
        // An audio-extension file linked as the asset still leaves the supplied-file requirement
        // unmet.
        Assert.False(KeyframeRequirements.Of(Storyboard, board.Second, [voice]).Requirements[0].IsMet);
    }

    [Fact]
    public void Next_actions_put_shared_work_first_then_character_references()
    {
        // Both shots now share the character and the location.
        board.Second.Characters = [new(board.Mira._id, null)];
        board.Second.LocationID = board.Harbour._id;
        var actions = StoryboardNextActions.Of(Storyboard);
        // The character reference covers both shots and comes first, then the location reference,
        // then the start images.
        Assert.Equal((KeyframeRequirementKind.CharacterReferenceImage, 2), (actions[0].Requirement.Kind, actions[0].KeyframeIDs.Count));
        Assert.Equal(KeyframeRequirementKind.LocationReferenceImage, actions[1].Requirement.Kind);
        Assert.Equal(KeyframeRequirementKind.StartImage, actions[2].Requirement.Kind);

        // No style reference is set, so there is no requirement. Once an ID is set with no
        // matching media, it is unmet.
        Assert.Null(StyleReferenceRequirement.Of(Storyboard, []));
        Storyboard.BasePrompt.StyleReferenceMediaItemID = Guid.NewGuid();
        Assert.False(StyleReferenceRequirement.Of(Storyboard, [])!.IsMet);
    }

    [Fact]
    public void Animatic_is_built_approved_and_goes_out_of_date_when_a_card_is_retimed()
    {
        Assert.False(AnimaticState.For(Storyboard).HasAny);
        // Approving with nothing built is refused, and version 0 cannot be recorded as built.
        Assert.Throws<AnimaticRefusedException>(() => AnimaticApprovalRules.Approve(Storyboard, 1));
        Assert.Throws<AnimaticRefusedException>(() => AnimaticApprovalRules.RecordBuilt(Storyboard, 0));
        AnimaticApprovalRules.RecordBuilt(Storyboard, 2);
        // Only the built version, here 2, can be approved. Versions 3 and 0 are refused.
        Assert.Throws<AnimaticRefusedException>(() => AnimaticApprovalRules.Approve(Storyboard, 3));
        Assert.Throws<AnimaticRefusedException>(() => AnimaticApprovalRules.Approve(Storyboard, 0));

        AnimaticApprovalRules.Approve(Storyboard, 2);
        Assert.Equal("Animatic approved (v2)", AnimaticState.For(Storyboard).Line());
        // Changing a card's duration after approval leaves the approval out of date.
        board.First.DurationSeconds = 6;
        var state = AnimaticState.For(Storyboard);
        Assert.Equal(AnimaticState.Standing.OutOfDate, state.Status);
        Assert.Equal("Newest animatic built: v2", state.BuiltLine());
        // Clear removes the approval but keeps the built record, so HasAny stays true.
        AnimaticApprovalRules.Clear(Storyboard);
        Assert.True(AnimaticState.For(Storyboard).HasAny);
        Assert.Equal("Animatic not approved", AnimaticState.For(Storyboard).Line());
    }

    [Fact]
    public void Credits_are_budgeted_and_the_base_prompt_setters_clamp()
    {
        // Assisted needs no budget. Shot autopilot without a budget is refused, and film autopilot
        // with a budget of 10 passes.
        Assert.Null(CreditBudgets.Refusal(AutomationLevel.Assisted, null));
        Assert.StartsWith("Shot autopilot needs a credit budget", CreditBudgets.Refusal(AutomationLevel.ShotAutopilot, null));
        Assert.Null(CreditBudgets.Refusal(AutomationLevel.FilmAutopilot, 10));
        Assert.False(AutomationLevels.IsAvailable(AutomationLevel.ShotAutopilot));
        Assert.Equal("Film autopilot", AutomationLevels.Label(AutomationLevel.FilmAutopilot));

        var ledger = new CreditLedger();
        ledger.Record(90, "clip", DateTimeOffset.UnixEpoch);
        // A budget of 100 with 90 recorded leaves 10. Spending exactly 10 does not pass the
        // budget, and 11 does.
        Assert.Equal(10, ledger.Left(100));
        Assert.False(ledger.WouldPass(100, 10));
        Assert.True(ledger.WouldPass(100, 11));
        // With no budget there is nothing left to report.
        Assert.Null(ledger.Left(null));

        // The setters clamp: a budget of 0 becomes null, 25 drafts become 10, 0 takes become 1, -5
        // headroom becomes 0, and an undefined level becomes Manual.
        var prompt = new BasePrompt { CreditBudget = 0, MaxDrafts = 25, TakesPerDraft = 0, HeadroomPercent = -5, Level = (AutomationLevel)7 };
        Assert.Equal((null, 10, 1, 0, AutomationLevel.Manual), (prompt.CreditBudget, prompt.MaxDrafts, prompt.TakesPerDraft, prompt.HeadroomPercent, prompt.Level));
    }

    [Fact]
    public void Take_files_are_named_by_target_and_a_start_image_goes_to_the_shots_folder()
    {
        var start = new TakeTarget(TakeTargetKind.StartImage, board.First._id);
        // Take 1 has no suffix. From take 2 on, -takeN is added, and clips use .mp4.
        Assert.Equal("generated/shots/shot-1a-start.png", TakeFileNames.Expected(Storyboard, start, 1));
        Assert.Equal("generated/shots/shot-1a-clip-take2.mp4", TakeFileNames.Expected(Storyboard, start with { Kind = TakeTargetKind.Clip }, 2));
        Assert.Equal("generated/references/prop-lamp.png", TakeFileNames.Expected(Storyboard, new TakeTarget(TakeTargetKind.Prop, board.Lamp._id), 1));
        // Take 0 is also unsuffixed. Props and location views go under references.
        Assert.Equal("generated/references/harbour-pier.png", TakeFileNames.Expected(Storyboard, new TakeTarget(TakeTargetKind.LocationView, board.Pier._id), 0));
        // A prop ID the storyboard does not hold gives no stem.
        Assert.Null(TakeFileNames.Stem(Storyboard, new TakeTarget(TakeTargetKind.Prop, Guid.NewGuid()), 1));
        // Surrounding spaces and slashes are trimmed from the bin folder.
        Assert.Equal("bin/a/x.png", TakeFileNames.StorePath(" /bin/a/ ", "x.png"));
        // Lowercased, accents folded, apostrophes dropped, and runs of other characters turned
        // into one hyphen.
        Assert.Equal("amelie-dont-blue-hour", TakeFileNames.Slug("Amélie Don't  Blue Hour!!"));
        // The keyframe number is padded to two digits.
        Assert.Equal("keyframe-03-image.md", PromptFileNames.ForKeyframeImage(3));
    }

    [Fact]
    public void Expected_take_file_numbers_reserves_and_matches_free_names()
    {
        Storyboard.BinFolder = "Storyboards/SB-0007";
        var target = new TakeTarget(TakeTargetKind.Prop, board.Lamp._id);
        var first = StoryboardBuilder.Row("a.png"); first.Take = new MediaTake(target, 1);
        var fifth = StoryboardBuilder.Row("b.png"); fifth.Take = new MediaTake(target, 5);
        // The next number is one past the highest existing take, 5 giving 6, not the count of
        // takes. With no takes it is 1.
        Assert.Equal(6, ExpectedTakeFile.NextNumber(target, [first, fifth]));
        Assert.Equal(1, ExpectedTakeFile.NextNumber(target, []));

        // Taken names are checked as full paths under the bin folder. The base name is in use, so
        // the name moves to take 2.
        var taken = new HashSet<string> { "Storyboards/SB-0007/generated/references/prop-lamp.png" };
        Assert.Equal("generated/references/prop-lamp-take2.png", ExpectedTakeFile.Name(Storyboard, target, [], taken.Contains));
        Assert.Equal(new ReservedTake(2, "generated/references/prop-lamp-take2.png"), ExpectedTakeFile.Reserve(Storyboard, target, [], taken.Contains));

        // Matching ignores case and extension against the expected stem under the bin folder.
        var imported = StoryboardBuilder.Row("Storyboards/SB-0007/generated/references/PROP-LAMP.jpg");
        Assert.Same(imported, ExpectedTakeFile.Match(Storyboard, target, [imported]));
        board.Lamp.ReferenceMediaItemID = imported._id;
        // Once the prop already links that row, the file no longer counts as a new take.
        Assert.Null(ExpectedTakeFile.Match(Storyboard, target, [imported]));
    }

    [Fact]
    public void Piece_names_and_promised_takes_never_hand_out_a_name_twice()
    {
        var piece = new SeparatePrompt(board.Mira._id, "Mira alone", "", []);
        var taken = new HashSet<string> { "generated/shots/shot-1a-mira-piece.png" };
        // The piece name is taken on disk, so -2 is added.
        Assert.Equal("generated/shots/shot-1a-mira-piece-2.png", PieceFileNames.Expected(Storyboard, board.First, piece, taken.Contains));

        var promised = new PromisedTakes();
        // A chooser that gives a name only when the name is free.
        string? Choose(Func<string, bool> isTaken) => isTaken("Shot.png") ? null : "Shot.png";
        Assert.Equal("Shot.png", promised.Promise(Choose, name => name));
        // After a promise, the chooser sees the name as taken and gets nothing.
        Assert.Null(promised.Promise(Choose, name => name));
        // Contains and Release compare names without regard to case.
        Assert.True(promised.Contains("shot.png"));
        promised.Release("SHOT.png");
        Assert.False(promised.Contains("Shot.png"));
        Assert.Equal(5, PromisedTakes.FurtherNamesFor(3, 2));
        var send = new ImagePromptSend("", new PromptRecord(PromptRecordKind.Prop, board.Lamp._id, "Lamp"), new TakeTarget(TakeTargetKind.Prop, board.Lamp._id),
            "a.png", 1, [], [new ReservedTake(2, "b.png")]);
        // The main file and each reserved take are prefixed with the bin folder.
        Assert.Equal(["bin/a.png", "bin/b.png"], PromisedTakes.StorePathsOf("bin", send));
    }

    [Fact]
    public void Take_targets_link_media_and_records_lineage()
    {
        board.Second.Characters = [new(board.Mira._id, null)];
        board.Mira.ReferenceMediaItemID = Guid.NewGuid();
        // The start-image action for shot 1a yields a target for that shot.
        var action = StoryboardNextActions.Of(Storyboard).First(action => action.Requirement.Kind == KeyframeRequirementKind.StartImage);
        var start = TakeTargets.Of(Storyboard, action)!;
        Assert.Equal(new TakeTarget(TakeTargetKind.StartImage, board.First._id), start);

        var image = Guid.NewGuid();
        Assert.True(TakeTargets.SetLinked(Storyboard, start, image));
        Assert.Equal(image, TakeTargets.LinkedMediaID(Storyboard, start));
        // The clip slot is empty, so nothing is linked there. A target whose prop is unknown
        // cannot be linked.
        Assert.Null(TakeTargets.LinkedMediaID(Storyboard, start with { Kind = TakeTargetKind.Clip }));
        Assert.False(TakeTargets.SetLinked(Storyboard, new TakeTarget(TakeTargetKind.Prop, Guid.NewGuid()), image));
        Assert.Equal(new PromptRecord(PromptRecordKind.Shot, board.First._id, "Shot 1a"), PromptRecords.Of(Storyboard, start));
        Assert.Equal("imageMediaItemID", ImageSlots.Of(start).Key);
        Assert.Equal($"cards\\{board.First._id:D}.json", CardFileNames.For(board.First._id));

        var clip = new TakeTarget(TakeTargetKind.Clip, board.First._id);
        // A clip is made from the shot's own start image, tagged with the Start slot.
        Assert.Equal([new TakeSource(board.First._id, image, TakeSlot.Start)], TakeSources.Of(Storyboard, clip));
        var sources = TakeSources.Of(Storyboard, new TakeTarget(TakeTargetKind.StartImage, board.Second._id));
        // A start image is made from the linked character's current reference.
        Assert.Equal([new TakeSource(board.Mira._id, board.Mira.ReferenceMediaItemID!.Value)], sources);

        // With no existing takes this is take 1, and it records the sources it was made from.
        var take = TakeRecords.Linked(Storyboard, new TakeTarget(TakeTargetKind.StartImage, board.Second._id), []);
        Assert.Equal(1, take.Number);
        Assert.Equal(sources, take.MadeFrom);
        Assert.Equal(["Made from an earlier Mira."], TakeProvenance.Notes(Storyboard, board.Second, take));
        board.Mira.ReferenceMediaItemID = Guid.NewGuid();
        Assert.Empty(TakeProvenance.Notes(Storyboard, board.Second, take));
    }

    [Fact]
    public void Next_step_marks_expect_a_name_and_are_spent_once_another_take_lands()
    {
        var target = new TakeTarget(TakeTargetKind.Prop, board.Lamp._id);
        // A predicate that sees nothing as taken, so the mark expects the base name.
        var mark = NextStepMarks.Expect(Storyboard, target, [], _ => false);
        Assert.Equal("generated/references/prop-lamp.png", mark.ExpectedFileName);
        NextStepMarks.Copied(Storyboard, target, DateTimeOffset.UnixEpoch, []);
        // SetAside returns the existing mark and flags it.
        Assert.Same(mark, NextStepMarks.SetAside(Storyboard, target, true));
        Assert.True(mark.IsSetAside);
        // Clearing set-aside for a target that has no mark creates nothing.
        Assert.Null(NextStepMarks.SetAside(Storyboard, new TakeTarget(TakeTargetKind.Location, board.Harbour._id), false));

        // Prune reports false while every mark is still wanted.
        Assert.False(NextStepMarks.Prune(Storyboard));
        // The prop now has a reference, so its mark is spent. Find hides it and Prune removes it.
        board.Lamp.ReferenceMediaItemID = Guid.NewGuid();
        Assert.Null(NextStepMarks.Find(Storyboard, target));
        Assert.True(NextStepMarks.Prune(Storyboard));
        Assert.Empty(Storyboard.NextStepMarks);
    }

    [Fact]
    public void Made_from_links_refuse_loops_and_report_their_state()
    {
        var second = board.Second;
        // Blank change text is refused before anything else.
        Assert.Equal("Say what to change.", KeyframeMadeFrom.Set(Storyboard, second, new MadeFromSource(board.First._id, null), " "));
        // Giving both a source shot and a source image is refused.
        Assert.StartsWith("Pick one source image", KeyframeMadeFrom.Set(Storyboard, second, new MadeFromSource(board.First._id, Guid.NewGuid()), "x"));
        Assert.StartsWith("Shot 1b cannot start from itself", KeyframeMadeFrom.Set(Storyboard, second, new MadeFromSource(second._id, null), "x"));
        Assert.Equal("That shot is not in this storyboard.", KeyframeMadeFrom.Set(Storyboard, second, new MadeFromSource(Guid.NewGuid(), null), "x"));
        // Accepted, and null means no error.
        Assert.Null(KeyframeMadeFrom.Set(Storyboard, second, new MadeFromSource(board.First._id, null), " night "));
        // Refused because shot 1b already comes from shot 1a, which would make a loop.
        Assert.Equal("Shot 1b is already made from shot 1a, so shot 1a cannot be made from it.",
            KeyframeMadeFrom.Set(Storyboard, board.First, new MadeFromSource(second._id, null), "x"));

        // The source shot has no image yet.
        Assert.Equal(MadeFromStateKind.SourceNotMade, MadeFromState.Of(Storyboard, second, []));
        var sourceImage = StoryboardBuilder.Row("a.png");
        board.First.ImageMediaItemID = sourceImage._id;
        Assert.Equal(new TakeSource(board.First._id, sourceImage._id), KeyframeMadeFrom.SourceOf(Storyboard, second));
        var own = StoryboardBuilder.Row("b.png");
        own.Take = new MediaTake(new TakeTarget(TakeTargetKind.StartImage, second._id), 1, "", [new TakeSource(board.First._id, sourceImage._id)]);
        second.ImageMediaItemID = own._id;
        // The card's own take was made from the source's current image, so the link is current.
        Assert.Equal(MadeFromStateKind.Current, MadeFromState.Of(Storyboard, second, [sourceImage, own]));
        board.First.ImageMediaItemID = Guid.NewGuid();
        // Replacing the source image makes the card's take out of date.
        Assert.Equal(MadeFromStateKind.SourceReplaced, MadeFromState.Of(Storyboard, second, [sourceImage, own]));

        // Clearing the link leaves no made-from state.
        KeyframeMadeFrom.Clear(second);
        Assert.Equal(MadeFromStateKind.None, MadeFromState.Of(Storyboard, second, []));
    }
}
