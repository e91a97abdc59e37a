/*
 * Checks the text builders that turn a storyboard into prompts and summaries. These include base,
 * still, card, video and clip prompts, sheet, location and prop prompts, take lessons, edit
 * prompts, assistant request texts, context documents, music plans and running time. Each test
 * edits the builder's board, calls a composer and asserts on exact or partial wording, so a
 * wording change in a composer shows up here. Fields left blank are generally expected to produce
 * no line at all.
 */
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Tests;

public class StoryboardPromptTests
{
    private readonly StoryboardBuilder board = new();
    private Storyboard Storyboard => board.Storyboard;

    [Fact]
    public void Base_prompt_puts_extra_lines_first_and_leaves_movement_out_of_the_still()
    {
        var prompt = new BasePrompt { Style = "ink", Negative = "text", CameraControl = { Movement = "pan", Lens = "35mm" } };

        // Extra lines come first, sections are separated by blank lines and the negative comes
        // last. The still version drops Movement but keeps Lens.
        Assert.Equal("extra\n\nStyle: ink\n\nCamera control:\nMovement: pan\nLens: 35mm\n\nNegative: text",
            BasePromptComposer.Compose(prompt, ["extra"]));
        // Camera movement has no meaning in a still image, so only the moving prompt carries it.
        Assert.Equal("Style: ink\n\nCamera control:\nLens: 35mm\n\nNegative: text", BasePromptComposer.ComposeStill(prompt));
    }

    [Fact]
    public void A_subject_that_reads_as_style_moves_to_the_style_field_only_when_style_is_blank()
    {
        var prompt = new BasePrompt { Subject = " flat pastel cartoon " };
        // A subject made of style words counts as style and moves, trimmed, into an empty style
        // field, leaving the subject empty.
        Assert.True(BasePromptStyle.SubjectLooksLikeStyle(prompt));
        Assert.True(BasePromptStyle.MoveSubjectToStyle(prompt));
        Assert.Equal(("flat pastel cartoon", ""), (prompt.Style, prompt.Subject));

        // The single word flat inside an ordinary subject is not enough, and nothing moves when a
        // style is already set.
        Assert.False(BasePromptStyle.SubjectLooksLikeStyle(new BasePrompt { Subject = "a flat road" }));
        Assert.False(BasePromptStyle.MoveSubjectToStyle(new BasePrompt { Style = "ink", Subject = "x" }));
    }

    [Fact]
    public void Keyframe_image_prompt_has_character_location_scene_picture_and_reference_line()
    {
        Storyboard.Scenes[0].Picture = "a ferry at dawn";
        // Reference names are passed in so that the prompt ends with the reference line naming
        // each file and its subject.
        var text = KeyframeImagePromptComposer.Compose(Storyboard, board.First, [new ReferenceImageName("mira.png", "Mira")]);

        Assert.StartsWith("Style: soft watercolour", text);
        Assert.Contains("Mira: short red coat", text);
        Assert.Contains("Location: Harbour. a quiet harbour", text);
        Assert.Contains("Picture: a ferry at dawn", text);
        Assert.EndsWith("Reference images: mira.png (Mira).", text);
        // With no one on screen the character lines are left out, even though the card still links
        // a character.
        Assert.DoesNotContain("Mira:", KeyframeImagePromptComposer.Compose(Storyboard, new Keyframe { NoOneOnScreen = true, Characters = board.First.Characters }));
    }

    [Fact]
    public void Video_prompt_loses_its_music_and_ends_with_the_audio_clause()
    {
        board.First.Motion = "she walks with a cheerful song playing";
        var still = KeyframePromptComposer.Compose(Storyboard, board.First);
        // The card's 5 s cut gets a 7 s generation length; the extra is headroom.
        Assert.Contains("Length: 7 s (the cut uses 5 s; the rest is headroom to trim)", still);
        // The first card is described as opening the video, and the position line quotes the next
        // card's prompt.
        Assert.Contains("Shot 1 of 2; it opens the video. Leads into: The lighthouse on the hill.", still);

        var video = KeyframePromptComposer.ComposeVideo(Storyboard, board.First);
        // ComposeVideo cuts the music phrase out of the motion and reports it in Removed. It also
        // adds music to the negative line and ends with the audio clause.
        Assert.Contains("Motion: she walks\n", video.Text);
        Assert.Contains("Negative: text, music of any kind", video.Text);
        Assert.EndsWith(VideoPromptSound.AudioClause, video.Text);
        Assert.Equal(["a cheerful song playing"], video.Removed);
    }

    [Fact]
    public void Sound_finish_keeps_forbidden_music_adds_a_negative_line_and_is_not_doubled()
    {
        // A prompt that already forbids music keeps that wording. Finish still appends the music
        // negative and the audio clause.
        var once = VideoPromptSound.Finish("Rain on glass, no music.");
        Assert.Equal("Rain on glass, no music.\n\nNegative: music of any kind\n\n" + VideoPromptSound.AudioClause, once.Text);
        // Running Finish on finished text leaves it unchanged, so the clause is not doubled.
        Assert.Equal(once.Text, VideoPromptSound.Finish(once.Text).Text);
        // Blank input gives empty text, with no clause added.
        Assert.Equal("", VideoPromptSound.Finish("  ").Text);
    }

    [Fact]
    public void Clip_groups_gather_a_scene_and_the_clip_prompt_reads_its_scene_row()
    {
        board.Second.DurationSeconds = 6;
        // The second card's 6 s plus the first card's 5 s make 11 s for scene 1, which exceeds the
        // clip limit.
        var groups = ClipGroups.Of(Storyboard.Keyframes);
        var clip = Assert.Single(groups);
        Assert.Equal((1, 11.0, true), (clip.SceneNumber, clip.TotalSeconds, clip.IsOverLimit));

        // A clip prompt row for the scene adds its motion and duration after the card prompts, and
        // a scene without a row gives null.
        Storyboard.ClipPrompts.Add(new ClipPrompt { SceneNumber = 1, Motion = "drift", DurationSeconds = 8 });
        Assert.EndsWith("Mira steps off the ferry\n\nThe lighthouse on the hill\n\nMotion: drift\nDuration: 8 s",
            ClipPromptComposer.Compose(Storyboard, clip));
        Assert.Null(ClipPromptComposer.For(Storyboard, 2));
    }

    [Fact]
    public void Character_sheet_prompts_carry_style_accent_and_outfit()
    {
        // The short hex F00 is expanded and lowercased to #ff0000 in the accent sentence.
        board.Mira.Accent = new CharacterAccent { Colour = "F00", Clothing = "scarf" };
        var main = CharacterSheetPromptComposer.ComposeMain(Storyboard, board.Mira);
        Assert.StartsWith("Character sheet for Mira.", main);
        Assert.Contains("Style: soft watercolour", main);
        Assert.Contains("Mira's accent: the scarf is #ff0000; nothing else they wear is that colour.", main);
        Assert.Contains(ColourRules.LineFor(Storyboard), main);

        var outfit = new CharacterVariant { Outfit = "raincoat" };
        // An outfit prompt repeats that face, hair and build stay as on the main sheet.
        Assert.Contains("Outfit: raincoat\nSame face, hair and build as the main sheet.",
            CharacterSheetPromptComposer.ComposeOutfit(Storyboard, board.Mira, outfit));
        // A base prompt counts as styled once it has a style reference image, even with no style
        // text.
        Assert.False(CharacterSheetPromptComposer.IsStyled(new BasePrompt()));
        Assert.True(CharacterSheetPromptComposer.IsStyled(new BasePrompt { StyleReferenceMediaItemID = Guid.NewGuid() }));
    }

    [Fact]
    public void Accent_sentences_and_the_colour_rule_follow_placement_and_mode()
    {
        board.Mira.Accent = new CharacterAccent { Colour = "#00ff00", Placement = AccentPlacement.BehindFigure };
        // Behind-figure placement describes a shape behind the character and keeps the colour off
        // their clothes. A usable accent turns the colour rule on.
        Assert.Equal("Mira's accent: a soft #00ff00 shape behind them; nothing they wear is that colour.", CharacterAccents.Sentence(board.Mira));
        Assert.True(ColourRules.Applies(Storyboard));

        board.Mira.Accent = new CharacterAccent { Colour = "#00ff00" };
        // A colour on its own is not usable, so the rule applies only once the storyboard sets it
        // to On.
        Assert.False(CharacterAccents.IsUsable(board.Mira));
        Assert.False(ColourRules.Applies(Storyboard));
        Storyboard.BasePrompt.ColourRule = ColourRuleMode.On;
        Assert.True(ColourRules.Applies(Storyboard));
    }

    [Fact]
    public void Sheet_redraw_and_starter_prompts_attach_their_source()
    {
        var rows = new List<MediaItem> { StoryboardBuilder.Row("refs/mira.png") };
        board.Mira.ReferenceMediaItemID = rows[0]._id;
        var copy = new CharacterSheet { _id = Guid.NewGuid(), Name = "Mira two" };
        Storyboard.CharacterSheets.Add(copy);

        // The other sheet, which has a reference image, is the only candidate. The redraw prompt
        // names it and attaches its image.
        var source = Assert.Single(SheetRedrawComposer.Candidates(Storyboard, copy, rows));
        var redraw = SheetRedrawComposer.Compose(Storyboard, copy, source, rows);
        Assert.Contains("Mira", redraw.Text);
        Assert.Contains(redraw.Attachments, attachment => attachment.MediaItemID == rows[0]._id);

        var starter = Assert.Single(StarterFromImageComposer.Candidates(Storyboard, copy, rows));
        // The starter prompt attaches the same source image.
        Assert.Contains(StarterFromImageComposer.Compose(Storyboard, copy, starter, rows).Attachments,
            attachment => attachment.MediaItemID == rows[0]._id);
    }

    [Fact]
    public void Location_prompts_use_the_base_wording_when_the_look_is_blank()
    {
        // With a blank look the backdrop prompt is the style, the location's backdrop wording and
        // the negative, joined by blank lines.
        Assert.Equal("Style: soft watercolour\n\na quiet harbour\n\nNegative: text", LocationPrompt.ForBackdrop(Storyboard, board.Harbour));

        var view = LocationPrompt.ForView(Storyboard, board.Harbour, board.Pier);
        Assert.Contains("Same place as the attached main image, change only: from the pier", view);
        // With no lighting or mood set, the view prompt asks to match the main image and writes no
        // empty Lit as line.
        Assert.Contains("Match the lighting of the main image. Match the mood of the main image.", view);
        Assert.DoesNotContain("Lit as: .", view);

        board.Pier.Lighting = "night";
        Assert.Contains("Lit as: night.", LocationPrompt.ForView(Storyboard, board.Harbour, board.Pier));
    }

    [Fact]
    public void Location_closing_line_is_replaced_and_tints_need_both_colours()
    {
        var old = LocationPrompt.Default("Harbour", "dawn", "calm");
        // WithClosingLine replaces the closing line only when the prompt still matches the default
        // built from the old values. Hand-written text is returned unchanged.
        Assert.EndsWith("Lit as: dusk. Mood: sad.", LocationPrompt.WithClosingLine(old, "Harbour", "dawn", "calm", "dusk", "sad"));
        Assert.Equal("keep me", LocationPrompt.WithClosingLine("keep me", "Harbour", "dawn", "calm", "dusk", "sad"));

        board.Harbour.Tint = new LocationTint { LineColour = "#123", BackgroundColour = "blue" };
        // A tint needs both colours readable as hex, so blue yields an empty sentence.
        Assert.Equal("", LocationTints.Sentence(board.Harbour));
        board.Harbour.Tint.BackgroundColour = "FFFFFF";
        // Both colours are normalised: #123 expands to #112233 and FFFFFF becomes #ffffff.
        Assert.Equal("Room tinted #112233 on #ffffff; outlines stay as the style says.", LocationTints.Sentence(board.Harbour));
    }

    [Fact]
    public void Prop_prompts_carry_the_look_state_and_colour_rule()
    {
        board.Lamp.ColourRule = PropColourRule.BlackAndWhite;
        var state = new PropState { Name = "lit", Prompt = "glowing" };
        Assert.Contains("Lamp: brass.", PropPromptComposer.ComposeMain(Storyboard, board.Lamp));
        // A state prompt keeps the object and changes only the state's wording.
        Assert.Contains("Same object as the attached main image, change only: glowing", PropPromptComposer.ComposeState(Storyboard, board.Lamp, state));

        board.First.Props = [new KeyframeProp(board.Lamp._id, null)];
        // The prop paragraph joins the look with the colour sentence.
        Assert.Equal(["Lamp: brass. " + PropColours.Sentence(board.Lamp)], PropParagraphs.Of(Storyboard, board.First));
        Assert.Equal("Draw Lamp in black, white and gray only, even where the rest of the picture is in colour.", PropColours.Sentence(board.Lamp));
        board.Lamp.ColourRule = PropColourRule.FollowStoryboard;
        // FollowStoryboard gives no sentence, so the paragraph would hold only the look.
        Assert.Equal("", PropColours.Sentence(board.Lamp));
    }

    [Fact]
    public void Take_prompt_appends_earlier_takes_lessons_in_take_order()
    {
        var target = new TakeTarget(TakeTargetKind.CharacterSheet, board.Mira._id);
        var second = StoryboardBuilder.Row("a.png"); second.Take = new MediaTake(target, 2, "too dark");
        // Two takes of the sheet are passed out of order, together with a take of the prop.
        var first = StoryboardBuilder.Row("b.png"); first.Take = new MediaTake(target, 1, "eyes wrong!");
        var other = StoryboardBuilder.Row("c.png"); other.Take = new MediaTake(new TakeTarget(TakeTargetKind.Prop, board.Lamp._id), 1, "bent");

        var prompt = TakePrompts.For(Storyboard, target, [second, first, other]);
        Assert.Equal("Reference image prompt for Mira", prompt.Title);
        // Lessons are joined in take-number order and end with a full stop unless one is already
        // there; the prop's lesson is left out.
        Assert.EndsWith("\n\nFix from earlier tries: eyes wrong! too dark.", prompt.Text);
        // Rows without a take leave the text unchanged.
        Assert.Equal("same", TakeLessons.Append("same", [StoryboardBuilder.Row("d.png")]));
    }

    [Fact]
    public void A_crowded_shot_gets_the_room_then_one_prompt_per_person()
    {
        var bob = new CharacterSheet { _id = Guid.NewGuid(), Name = "Bob" };
        var cy = new CharacterSheet { _id = Guid.NewGuid(), Name = "Cy" };
        Storyboard.CharacterSheets.AddRange([bob, cy]);
        board.First.Characters = [new(board.Mira._id, null), new(bob._id, null), new(cy._id, null)];

        // Three characters make the shot crowded. It splits into an empty-room prompt followed by
        // one prompt per character in card order.
        Assert.True(SeparatePrompts.IsCrowded(board.First));
        Assert.Equal(["The empty room", "Mira alone", "Bob alone", "Cy alone"], SeparatePrompts.Of(Storyboard, board.First, []).Select(prompt => prompt.Title));
        board.First.NoOneOnScreen = true;
        // With no one on screen the shot is not crowded, whatever characters it links.
        Assert.False(SeparatePrompts.IsCrowded(board.First));
    }

    [Fact]
    public void Edit_prompts_change_only_what_is_asked()
    {
        var start = StoryboardBuilder.Row("generated/shots/1a.png");
        board.First.ImageMediaItemID = start._id;
        var fix = FixUpPromptComposer.Compose(Storyboard, new FixUpChange(FixUpKind.OtherFix, null, "warmer\n colours."), start._id, [start]);
        // The change text has its line break and extra spaces collapsed to one line.
        Assert.StartsWith("Edit this image. Change only: warmer colours", fix!.Text);
        // A blank relight change yields null, with no prompt at all.
        Assert.Null(FixUpPromptComposer.Compose(Storyboard, new FixUpChange(FixUpKind.Relight, null, " \n"), start._id, [start]));

        board.Second.MadeFromKeyframeID = board.First._id;
        board.Second.ChangeFromSource = "make it night.\n";
        // The second card is made from the first, which has an image, so its start image is an
        // edit of that frame.
        var choice = StartImagePrompt.Decide(Storyboard, board.Second, [start]);
        Assert.Equal(StartImagePromptKind.StartFromFrame, choice.Kind);
        Assert.StartsWith("Edit the first attached image. Change only: make it night. Keep", choice.Frame!.Text);
        // Decide's frame prompt is the same text the standalone composer returns.
        Assert.Equal(choice.Frame.Text, StartFromFramePromptComposer.Compose(Storyboard, board.Second, [start])!.Text);

        board.First.ImageMediaItemID = null;
        // Without the source card's image, the source must be made first. A card with no source
        // falls back to a text prompt.
        Assert.Equal(StartImagePromptKind.MakeSourceFirst, StartImagePrompt.Decide(Storyboard, board.Second, [start]).Kind);
        Assert.Equal(StartImagePromptKind.Text, StartImagePrompt.Decide(Storyboard, board.First, []).Kind);
    }

    [Fact]
    public void Request_texts_name_the_take_and_the_slot_to_set()
    {
        var target = new TakeTarget(TakeTargetKind.CharacterSheet, board.Mira._id);
        // TakeJson writes the target kind by name and the subject id in D format.
        Assert.Equal($"{{\"target\": {{\"kind\": \"CharacterSheet\", \"subjectID\": \"{board.Mira._id:D}\"}}, \"number\": 3}}",
            WeissImageRequestText.TakeJson(target, 3));
        var image = WeissImageRequestText.Of(new ImagePromptSend("Draw Mira", new PromptRecord(PromptRecordKind.Character, board.Mira._id, "Mira"), target, "mira_take_1", 1, []));
        Assert.Contains("Draw Mira", image);
        // A character sheet request tells the assistant to set the sheet's reference slot to the
        // new row's id.
        Assert.Contains("set `referenceMediaItemID` to the new row's `_id`", image);

        var start = new ImagePromptReference(Guid.NewGuid(), "generated/shots/1a.png", "start");
        var clip = WeissClipRequestText.Of(new ClipPromptSend("Mira walks", new PromptRecord(PromptRecordKind.Shot, board.First._id, "1a"),
            new TakeTarget(TakeTargetKind.Clip, board.First._id), "SB_take_1", 1, start, null!, [], 5, "Seedance", ClipQuality.Draft, false, "16:9", null,
            CaptionLines: ShotCaptions.Lines(" Hello \n\n")));
        Assert.Contains("- Length: 5 seconds.", clip);
        Assert.Contains("- Hello\n", clip);
        Assert.Contains("set `assetMediaItemID` to the new row's `_id`", clip);
        // This draft request includes the approval step.
        Assert.Contains(WeissClipRequestText.DraftApprovalStep, clip);
    }

    [Fact]
    public void A_clip_request_waits_for_missing_frames_names_reserved_rounds_and_upgrades_a_draft()
    {
        var send = new ClipPromptSend("Mira walks", PromptRecords.Shot(board.First), new TakeTarget(TakeTargetKind.Clip, board.First._id),
            "clip", 1, null!, null!, [], 5, "", ClipQuality.Draft, true, "16:9", null);
        var missing = WeissClipRequestText.Of(send with { MissingFrames = [new MissingFrame("Start", "1a.png")] });
        // Each missing frame is listed, and the request ends by telling the assistant to generate
        // nothing and name the file.
        Assert.Contains("- Start image: the shot's chosen file `1a.png` is missing.", missing);
        Assert.EndsWith("Do not make this clip yet. The shot's start image `1a.png` is missing from the media folder. Generate nothing, change nothing, and reply naming the missing file.", missing);

        var rounds = WeissClipRequestText.Of(send with
        {
            AutomaticMaxDrafts = 2, TakesPerDraft = 3,
            FurtherDrafts = [new ReservedTake(2, "b"), new ReservedTake(3, "c"), new ReservedTake(4, "d")],
        });
        // Reserved takes fill round 1 first: with 3 takes per draft, numbers 2 and 3 finish round
        // 1 and number 4 opens round 2.
        Assert.Contains("round 1, take 2: take number 2, `b`; round 1, take 3: take number 3, `c`; round 2, take 1: take number 4, `d`.", rounds);
        // Automatic rounds leave out the approval step.
        Assert.DoesNotContain(WeissClipRequestText.DraftApprovalStep, rounds);

        var upgrade = WeissClipRequestText.Of(send with { Upgrade = new DraftUpgrade("task-9", false) });
        // An upgrade asks for the draft's task to be re-rendered at full resolution and marked as
        // not a draft.
        Assert.Contains("re-render task `task-9` at full resolution", upgrade);
        Assert.Contains("`isDraft=false`", upgrade);
    }

    [Fact]
    public void Context_text_lists_the_storyboard_and_leaves_the_default_prop_rule_out()
    {
        board.First.Narration = "She arrives.";
        var text = StoryboardContextText.Compose(Storyboard);
        Assert.StartsWith("## Base prompt\n\nStyle: soft watercolour", text);
        // Story lines that no scene uses yet say so.
        Assert.Contains("Setup: Scene 1, Arrival\nDesire: no scene yet", text);
        // Each shot line shows its scene, start, length and prompt, with the story line and
        // narration in brackets.
        Assert.Contains("Shot 1a, scene 1, starts 0:00, 5 s: Mira steps off the ferry (story line: Setup; narration: She arrives.)", text);
        Assert.Contains($"### Lamp (id {board.Lamp._id})\nLook: brass", text);
        // A prop with the default colour rule writes no Colour rule line.
        Assert.DoesNotContain("Colour rule", text);
        board.Lamp.ColourRule = PropColourRule.BlackAndWhite;
        Assert.Contains("Colour rule: black and white", StoryboardContextText.Compose(Storyboard));

        Assert.StartsWith("# The lighthouse\n\n## Base prompt", StoryboardContextText.Document(Storyboard));
        Assert.StartsWith("Style: soft watercolour", StoryboardContextText.BasePromptSection(Storyboard));
        Assert.StartsWith("### Scene 1, Arrival", StoryContextText.Scenes(Storyboard));
        // The script gives every shot its start and length and writes (no narration) where none is
        // set.
        Assert.Contains("Shot 1a · 0:00 · 5 s\nShe arrives.\n\nShot 1b · 0:05 · 5 s\n(no narration)", ScriptText.Of(Storyboard));
        // The combined script keeps only the narrated shots.
        Assert.Equal("0:00\nShe arrives.", CombinedScriptText.Of(Storyboard));
        // Scene 1 is taken, so the next unused number is 2.
        Assert.Equal(2, SceneRecords.NextUnusedNumber(Storyboard));
    }

    [Fact]
    public void Music_plan_gathers_cues_and_refuses_a_hit_past_the_shot()
    {
        Storyboard.Scenes[0].MusicCue = new MusicCue { Name = "Dawn", Mood = "hopeful", TempoBPM = 90 };
        board.First.MusicHitSeconds = 3;
        board.First.MusicHitNote = "ferry horn";
        board.Second.MusicHitSeconds = 9;

        var brief = MusicBrief.For(Storyboard);
        Assert.Equal("Dawn", Assert.Single(brief.Cues).Name);
        // Two 5 s cards run 10 s, and the 9 s hit on a 5 s card is listed as the one to fix.
        Assert.Equal(10, brief.RunningSeconds);
        Assert.Single(brief.HitsToFix);
        Assert.Equal("Music: Dawn · hopeful · 90 BPM · changes on the cut", MusicPlanText.CueLine(Storyboard.Scenes[0]));
        Assert.Equal("Music hit: 3 s · ferry horn", MusicPlanText.HitLine(board.First));
        Assert.Null(MusicHits.Refusal(board.First));
        // The refusal names the shot, the hit time and the shot's length.
        Assert.StartsWith("Shot 1b's music hit at 9 s is past the shot's length of 5 s.", MusicHits.Refusal(board.Second));
        MusicHits.Clear(board.Second);
        Assert.Null(board.Second.MusicHitSeconds);
    }

    [Fact]
    public void Running_time_formats_parses_and_measures_against_the_target()
    {
        // Fractions are kept, whole seconds show none and minutes are not padded.
        Assert.Equal(("1:05.5", "0:05"), (RunningTime.Format(65.5), RunningTime.Format(5)));
        Assert.True(RunningTime.TryParse("1:05.5", out var seconds));
        Assert.Equal(65.5, seconds);
        Assert.False(RunningTime.TryParse("soon", out _));
        // The second card starts after the first card's 5 s.
        Assert.Equal(5, RunningTime.StartOf(Storyboard, board.Second));
        // Being 5 s over the target shows +0:05. At 70 against 60 the excess passes a tenth and
        // adds a hint, and with no target only the running time is shown.
        Assert.Equal("Running time 1:05 of 1:00 target (+0:05)", RunningTime.Foot(65, 60).Text);
        Assert.Equal("more than a tenth over", RunningTime.Foot(70, 60).Hint);
        Assert.Equal("Running time 1:05", RunningTime.Foot(65, null).Text);
    }

    [Fact]
    public void Reference_images_and_look_text_follow_the_card_links()
    {
        var sheet = StoryboardBuilder.Row("refs/mira.png");
        board.Mira.ReferenceMediaItemID = sheet._id;
        var images = KeyframeReferenceImages.Of(Storyboard, board.First);
        // The card's linked character supplies its reference image, labelled with the character's
        // name.
        Assert.Equal((sheet._id, "Mira"), (images[0].MediaItemID, images[0].Label));
        var references = ImagePromptReferences.Of([sheet], images);
        Assert.Equal("mira.png", ImagePromptReferences.NameOf(Assert.Single(references)).FileName);
        // A blank file name is left out of the reference line.
        Assert.Equal("Reference images: a.png (character sheet).",
            ReferenceImageLine.Of([new ReferenceImageName("a.png", "character sheet"), new ReferenceImageName(" ", "x")]));

        board.Harbour.Lighting = "dusk";
        board.First.LocationViewID = board.Pier._id;
        // The chosen view has no lighting of its own, so the look takes the location's and records
        // where it came from.
        Assert.Equal(new LookValue("dusk", LookSource.Location), KeyframeLook.Of(Storyboard, board.First).Lighting);
        Assert.Equal(["lighting: dusk (from location)"], KeyframeLookText.Fields(Storyboard, board.First));
        Assert.Equal(["characters: Mira", "location: Harbour", "location view: Pier"], KeyframeLinkText.Fields(Storyboard, board.First));
    }

    [Fact]
    public void Shot_text_and_caption_look_say_only_what_is_set()
    {
        board.First.Why = "sets the place";
        // Only the shot fields that have values are listed.
        Assert.Equal(["story line: Setup", "why: sets the place"], KeyframeShotText.Fields(Storyboard, board.First));
        Assert.True(KeyframeShotText.HasAny(board.First));
        // A title of only spaces counts as nothing set.
        Assert.False(KeyframeShotText.HasAny(new Keyframe { Title = "  " }));

        Storyboard.BasePrompt.CaptionFontSize = " 32px ";
        var look = CaptionLook.Of(Storyboard.BasePrompt);
        Assert.True(look.IsSet);
        // The font size is trimmed, and unset parts print the NotSet marker.
        Assert.Equal($"font size: 32px; font style: {CaptionLook.NotSet}; style: {CaptionLook.NotSet}", look.Text());
    }

    [Fact]
    public void Quick_prompts_are_offered_per_tab()
    {
        Assert.Equal([StoryboardQuickPrompts.TightenBasePrompt], StoryboardQuickPrompts.For(StoryboardWorkTab.BasePrompt));
        // Every tab's offers must come from the full list of quick prompts.
        Assert.All(Enum.GetValues<StoryboardWorkTab>().SelectMany(StoryboardQuickPrompts.For), prompt => Assert.Contains(prompt, StoryboardQuickPrompts.All));
    }
}
