/*
 * Covers the media side end to end. Review replies are parsed into findings or rejected with a
 * reason, and findings can be dismissed and restored, which changes the verdict. Measure lines
 * explain any measure that was not taken, and takes are ranked. Review packets are built for clips
 * and refused for locations. Replacement files carry over their caption and take, and references
 * to one file are found across a storyboard. API routes are filled and escaped, JSON settings
 * round-trip records, and first-frame file names are worked out. Every timestamped call uses the
 * same fixed instant, so outcomes compare equal.
 */
using System.Text.Json;
using TELTATRO.FilesContext.Core.Files;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Logic;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Presentations.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;
using TELTATRO.VideoProducerContext.Core.Http;
using TELTATRO.VideoProducerContext.Core.Media;

namespace TELTATRO.VideoProducerContext.Core.Tests;

public class MediaAndCoreTests
{
    private static readonly DateTimeOffset Noon = new(2026, 12, 1, 12, 0, 0, TimeSpan.Zero);

    /// <summary>
    /// Frozen motion uses threshold 1, and its over flag is frozen &gt; 1. The scale measure's last
    /// flag is scale &gt; 2. So Measures(2, 1) is over on frozen motion but not on scale.
    /// </summary>
    private static ClipMeasures Measures(double frozen, double scale, bool driftJudged = false, bool lockedOff = false) => new(
        new FrozenMotionMeasure(frozen, 1, frozen > 1),
        new CameraDriftMeasure(0.5, 0, 0, 0, 0, 1, false, driftJudged),
        new ScaleJumpMeasure(scale, 0, null, null, 0, 0, false, 2, scale > 2),
        lockedOff);

    /// <summary>
    /// Parses a reply as a Draft with no measures and returns only the reason, which the rejection
    /// tests use.
    /// </summary>
    private static string Reason(string reply, ReviewSubjectKind kind = ReviewSubjectKind.Draft) =>
        TakeReviewParser.Parse(reply, kind, null, Noon).Reason;

    [Fact]
    public void A_fenced_reply_becomes_a_review_and_keeps_measures_only_for_a_draft()
    {
        // The JSON sits inside a fenced json block, and the finding's text has spaces at both
        // ends. The test expects the fence to be accepted and the text trimmed to "hand melts".
        const string reply = "```json\n{\"verdict\": \"fix-first\", \"findings\": [{\"severity\": \"major\", \"atSeconds\": 1.5, \"text\": \" hand melts \"}]}\n```";
        var outcome = TakeReviewParser.Parse(reply, ReviewSubjectKind.Draft, Measures(0.5, 1), Noon);
        Assert.True(outcome.Ran);
        Assert.Equal(new ReviewFinding(FindingSeverity.Major, 1.5, "hand melts"), Assert.Single(outcome.Review!.Findings));
        Assert.NotNull(outcome.Review.Measures);

        // The same measures passed for a StartFrame are dropped: a review keeps measures only for
        // a Draft.
        var still = TakeReviewParser.Parse("{\"verdict\":\"pass\",\"findings\":[]}", ReviewSubjectKind.StartFrame, Measures(0.5, 1), Noon);
        Assert.Equal(ReviewVerdict.Pass, still.Review!.Verdict);
        Assert.Null(still.Review.Measures);
    }

    [Fact]
    public void Each_unusable_reply_did_not_run_and_says_why()
    {
        // atSeconds is pasted into the JSON unquoted, so "null" yields a JSON null and "-1" a
        // negative number.
        static string Finding(string at, string severity = "minor", string text = "x") =>
            $"{{\"verdict\":\"pass\",\"findings\":[{{\"severity\":\"{severity}\",\"atSeconds\":{at},\"text\":\"{text}\"}}]}}";
        // Each line pairs one unusable reply with the start of its reason. A blank reply reads as
        // empty, while an array and malformed text both read as not a JSON object, the malformed
        // one with a bracketed detail.
        Assert.Equal("the reviewer's answer was empty; nothing was stored", Reason(" "));
        Assert.StartsWith("the reviewer's answer was not a JSON object", Reason("[1]"));
        Assert.StartsWith("the reviewer's answer was not a JSON object (", Reason("{oops"));
        // An unknown property and a repeated property are each refused before any field is
        // checked.
        Assert.StartsWith("unexpected score", Reason("{\"verdict\":\"pass\",\"findings\":[],\"score\":1}"));
        Assert.StartsWith("a property is repeated", Reason("{\"verdict\":\"pass\",\"findings\":[],\"verdict\":\"pass\"}"));
        Assert.StartsWith("missing findings", Reason("{\"verdict\":\"pass\"}"));
        // The verdict must agree with severity: pass allows no major finding, and fix-first needs
        // at least one.
        Assert.StartsWith("the verdict is pass but a finding is major", Reason(Finding("1", "major")));
        Assert.StartsWith("the verdict is fix-first but no finding is major", Reason("{\"verdict\":\"fix-first\",\"findings\":[]}"));
        // Findings are counted from 1. A clip's finding needs a time, and a still picture's
        // finding must have none.
        Assert.StartsWith("finding 1: a finding on a clip needs the time of its frame", Reason(Finding("null")));
        Assert.StartsWith("finding 1: a still picture has no time", Reason(Finding("2"), ReviewSubjectKind.StartFrame));
        Assert.StartsWith("finding 1: atSeconds must be a time of zero or more", Reason(Finding("-1")));
        // 601 characters is one over the 600 limit, and the 31 findings below are one over the 30
        // limit.
        Assert.StartsWith("finding 1: the text is longer than 600 characters", Reason(Finding("1", text: new string('a', 601))));
        var many = string.Join(",", Enumerable.Repeat("{\"severity\":\"minor\",\"atSeconds\":1,\"text\":\"x\"}", 31));
        Assert.StartsWith("more than 30 findings", Reason($"{{\"verdict\":\"pass\",\"findings\":[{many}]}}"));
        // A blank reason throws, a reason given with spaces is stored trimmed, and a measured
        // outcome still requires a non-blank reason.
        Assert.Throws<ArgumentException>(() => TakeReviewOutcome.DidNotRun(" "));
        Assert.Equal("no sheet", ClipMeasureOutcome.DidNotRun("  no sheet ").Reason);
        Assert.Throws<ArgumentException>(() => ClipMeasureOutcome.Measured(Measures(1, 1), " "));
    }

    [Fact]
    public void Dismissing_a_major_finding_passes_the_take_and_restoring_it_holds_it_back()
    {
        // One major finding, at index 0, and one minor finding, so the review starts as fix-first.
        var review = new TakeReview(ReviewVerdict.FixFirst,
            [new ReviewFinding(FindingSeverity.Major, 1, "a"), new ReviewFinding(FindingSeverity.Minor, 2, "b")], null!, Noon);
        // Dismissing index 0 removes the only major finding from the count, so the verdict now
        // reads pass and one finding still counts.
        var dismissed = TakeReviewRules.Dismiss(review, 0, Noon);
        Assert.Equal(ReviewVerdict.Pass, TakeReviewRules.VerdictNow(dismissed));
        Assert.Single(TakeReviewRules.Counting(dismissed));
        // Dismissing an already dismissed finding returns the same instance and ignores the later
        // time.
        Assert.Same(dismissed, TakeReviewRules.Dismiss(dismissed, 0, Noon.AddDays(1)));
        Assert.Equal(ReviewVerdict.FixFirst, TakeReviewRules.VerdictNow(TakeReviewRules.Restore(dismissed, 0)));
    }

    [Fact]
    public void Measure_lines_say_why_a_measure_was_not_taken()
    {
        // With no measures, false gives no lines and true gives lines that all carry NoReport.
        var review = new TakeReview(ReviewVerdict.Pass, [], null!, Noon);
        Assert.Empty(TakeReviewRules.MeasureLines(review, false));
        Assert.All(TakeReviewRules.MeasureLines(review, true), line => Assert.Equal(TakeReviewRules.NoReport, line.NotMeasuredReason));

        // With frozen motion 2 over threshold 1, the first line carries value 2 and threshold 1.
        // The second line's reason depends on lockedOff: NotLockedOff when false, TooLittleTexture
        // when true.
        var lines = TakeReviewRules.MeasureLines(review with { Measures = Measures(2, 1) }, true);
        Assert.Equal(new ReviewMeasureLine(TakeReviewRules.FrozenMotion, 2, 1, false, null!), lines[0]);
        Assert.Equal(TakeReviewRules.NotLockedOff, lines[1].NotMeasuredReason);
        Assert.Equal(TakeReviewRules.TooLittleTexture,
            TakeReviewRules.MeasureLines(review with { Measures = Measures(2, 1, lockedOff: true) }, true)[1].NotMeasuredReason);
    }

    [Fact]
    public void Takes_rank_by_findings_then_faults_then_movement_keeping_arrival_order_on_ties()
    {
        // Every take passes and its findings sit at 1 second, so the order is decided by the
        // number of findings and by the measures.
        TakeReview Review(ClipMeasures? measures, params FindingSeverity[] severities) =>
            new(ReviewVerdict.Pass, severities.Select(severity => new ReviewFinding(severity, 1, "x")).ToList(), measures!, Noon);
        // major has the lowest measures but one major finding; over has frozen motion 2, above its
        // threshold; calm and still are identical.
        var major = new RankedTake(Guid.NewGuid(), Review(Measures(0.1, 0.1), FindingSeverity.Major));
        var over = new RankedTake(Guid.NewGuid(), Review(Measures(2, 0.1)));
        var calm = new RankedTake(Guid.NewGuid(), Review(Measures(0.5, 1)));
        var still = new RankedTake(Guid.NewGuid(), Review(Measures(0.5, 1)));

        // major sorts last despite its low measures, and over comes before it. calm stays ahead of
        // still only because it arrived first.
        Assert.Equal([calm, still, over, major], TakeRanking.Rank([major, over, calm, still]));
        // calm's key is (0, 0, 0, 1.0), compared element by element.
        Assert.Equal((0, 0, 0, 1.0), TakeRanking.KeyOf(calm));
        // Best returns the first-ranked take, or null when there are none, and ranking a take with
        // no review throws.
        Assert.Same(calm, TakeRanking.Best([over, calm]));
        Assert.Null(TakeRanking.Best([]));
        Assert.Throws<ArgumentException>(() => TakeRanking.Rank([calm, new RankedTake(Guid.NewGuid(), null!)]));
    }

    [Fact]
    public void A_review_packet_and_brief_are_built_for_a_clip_and_refused_for_a_location()
    {
        // Mira gets a reference row, the second card a start image, and the first card a
        // "Locked-off" camera. Take 1 of a Clip targets the first card, and the clip row is tagged
        // with that take.
        var board = new StoryboardBuilder();
        var sheet = StoryboardBuilder.Row("refs/mira.png");
        board.Mira.ReferenceMediaItemID = sheet._id;
        var neighbour = StoryboardBuilder.Row("shots/1b.png");
        board.Second.ImageMediaItemID = neighbour._id;
        board.First.CameraMovement = "Locked-off";
        var take = new MediaTake(new TakeTarget(TakeTargetKind.Clip, board.First._id), 1);
        var clip = StoryboardBuilder.Row("shots/1a.mp4", FileKind.Video);
        clip.Take = take;

        // The packet takes the clip as a Draft subject, treats the shot as locked off, uses the
        // second card's image as its neighbour frame and Mira's sheet as its character reference.
        var packet = ReviewPackets.For(board.Storyboard, take, [sheet, neighbour, clip]);
        Assert.Equal((ReviewSubjectKind.Draft, "shots/1a.mp4", true), (packet.Kind, packet.SubjectPath, packet.LockedOff));
        Assert.Equal(["shots/1b.png"], packet.NeighbourFramePaths);
        Assert.Equal([new ReviewReference(ReviewReferenceKind.Character, "refs/mira.png")], packet.References);
        // Reference files are renamed by kind and count, so Mira's sheet becomes character-1.png.
        Assert.Equal(["character-1.png"], ReviewChecklistText.ReferenceFileNames(packet));
        var brief = ReviewChecklistText.BriefFor(packet);
        Assert.Contains("- neighbour-1.png\n", brief);
        Assert.Contains("- character-1.png (character reference)", brief);
        Assert.Contains(ReviewChecklistText.LockedOffNote, brief);
        // No measures are attached, so the brief ends with the scale-jump line marked not
        // measured.
        Assert.EndsWith($"- {TakeReviewRules.ScaleJump}: not measured ({TakeReviewRules.NoReport})", brief);

        // A Location take is refused with ArgumentException. Once the clip row is marked missing,
        // building the packet throws InvalidOperationException.
        Assert.Throws<ArgumentException>(() => ReviewPackets.For(board.Storyboard, new MediaTake(new TakeTarget(TakeTargetKind.Location, board.Harbour._id), 1), []));
        clip.IsMissing = true;
        Assert.Throws<InvalidOperationException>(() => ReviewPackets.For(board.Storyboard, take, [clip]));
    }

    [Fact]
    public void A_replacement_file_inherits_the_caption_and_take_and_keeps_its_folder_kind_and_owner()
    {
        var take = new MediaTake(new TakeTarget(TakeTargetKind.Clip, Guid.NewGuid()), 2);
        var old = new MediaItem { RelativePath = "Shots/A/x.mp4", Caption = "the ferry", Take = take, Kind = FileKind.Video };
        var replacement = new MediaItem { RelativePath = "Shots/A/y.mp4", Kind = FileKind.Video };
        // The replacement takes over the old caption and take, while a row replaced by itself
        // carries nothing over.
        var carry = MediaCarryOver.Of(old, replacement);
        Assert.True(carry.Any);
        Assert.Equal(("the ferry", take), (carry.CaptionAfter(old, replacement), carry.TakeAfter(old, replacement)));
        Assert.False(MediaCarryOver.Of(old, old).Any);

        // A rename is accepted with backslashes and different case as long as it stays in the same
        // folder with the same extension. Another folder or another extension is refused.
        MediaItemChangeRules.RequireRenameInsideFolder(old, "shots\\a\\y.MP4", "path");
        Assert.Throws<ArgumentException>(() => MediaItemChangeRules.RequireRenameInsideFolder(old, "Shots/B/x.mp4", "path"));
        Assert.Throws<ArgumentException>(() => MediaItemChangeRules.RequireRenameInsideFolder(old, "Shots/A/x.mov", "path"));
        MediaItemChangeRules.RequireSameKindAndOwner(old, replacement, "item");
        // A blank row, or a video row with a different OwnerKind, fails the kind-and-owner check.
        Assert.Throws<ArgumentException>(() => MediaItemChangeRules.RequireSameKindAndOwner(old, new MediaItem(), "item"));
        Assert.Throws<ArgumentException>(() => MediaItemChangeRules.RequireSameKindAndOwner(old, new MediaItem { Kind = FileKind.Video, OwnerKind = "card" }, "item"));
    }

    [Fact]
    public void Media_references_find_every_field_that_points_at_a_file()
    {
        var board = new StoryboardBuilder();
        var image = Guid.NewGuid();
        // One image ID is placed in three fields.
        board.Pier.MediaItemID = image;
        board.First.ImageMediaItemID = image;
        board.Storyboard.BasePrompt.StyleReferenceMediaItemID = image;

        // The expected order lists the base prompt first, then the location view, then the
        // keyframe, each with its owner's ID and the field's name.
        Assert.Equal(
            [new MediaReference("BasePrompt", Guid.Empty, "StyleReferenceMediaItemID"),
             new MediaReference("LocationView", board.Pier._id, "MediaItemID"),
             new MediaReference("Keyframe", board.First._id, "ImageMediaItemID")],
            MediaItemReferences.To(board.Storyboard, image));
    }

    [Fact]
    public void Routes_fill_escaped_values_add_queries_and_read_verbs_from_names()
    {
        var id = Guid.NewGuid();
        // Fill escapes each value, so "a/b c" becomes "a%2Fb%20c", and it throws when a value is
        // missing.
        Assert.Equal($"video-producer/media-items/{id}/caption", VideoProducerAPIRoutes.Fill(VideoProducerAPIRoutes.PutMediaItemCaption, id));
        Assert.Equal("video-producer/storyboards/a%2Fb%20c", VideoProducerAPIRoutes.Fill(VideoProducerAPIRoutes.GetStoryboard, "a/b c"));
        Assert.Throws<ArgumentException>(() => VideoProducerAPIRoutes.Fill(VideoProducerAPIRoutes.GetStoryboard));
        // WithQuery drops null values and escapes the others, so "a&b" becomes "a%26b". With only
        // nulls, no "?" is added.
        Assert.Equal("x?page=2&q=a%26b", VideoProducerAPIRoutes.WithQuery("x", ("page", 2), ("skip", null), ("q", "a&b")));
        Assert.Equal("x", VideoProducerAPIRoutes.WithQuery("x", ("skip", null)));

        var all = VideoProducerAPIRoutes.All;
        // Each route's verb comes from its name's prefix: Get gives GET, Delete gives DELETE, Post
        // gives POST.
        Assert.Equal(new VideoProducerRoute("GetStoryboards", "GET", VideoProducerAPIRoutes.GetStoryboards), all[0]);
        Assert.Equal("DELETE", all.Single(route => route.Name == "DeleteMediaItem").Verb);
        Assert.Equal("POST", all.Single(route => route.Name == "PostMediaItemsOverlayPass").Verb);
    }

    [Fact]
    public void Json_settings_write_camel_case_and_enum_names_and_keep_ids_on_a_round_trip()
    {
        var board = new StoryboardBuilder();
        board.First.Status = KeyframeStatus.Planned;
        var json = JsonSerializer.Serialize(board.Storyboard, VideoProducerHttpJson.Options);
        // _id keeps its name while other properties are camel-cased. KeyframeStatus is written in
        // lower case and StoryLine with its declared name.
        Assert.Contains($"\"_id\":\"{board.Storyboard._id}\"", json);
        Assert.Contains("\"characterSheets\":[", json);
        Assert.Contains("\"status\":\"planned\"", json);
        Assert.Contains("\"storyLine\":\"Setup\"", json);

        var back = JsonSerializer.Deserialize<Storyboard>(json, VideoProducerHttpJson.Options)!;
        Assert.Equal((board.Storyboard._id, board.First._id, board.Mira._id), (back._id, back.Keyframes[0]._id, back.CharacterSheets[0]._id));
        Assert.Equal(StoryLine.Setup, back.Scenes[0].StoryLine);
        // A numeric status is refused. A quoted "2" for storyLine reads as None rather than a
        // value by position, and "StoryLine":"change" matches ignoring case.
        Assert.Throws<JsonException>(() => JsonSerializer.Deserialize<Keyframe>("{\"status\":1}", VideoProducerHttpJson.Options));
        Assert.Equal(StoryLine.None, JsonSerializer.Deserialize<Scene>("{\"storyLine\":\"2\"}", VideoProducerHttpJson.Options)!.StoryLine);
        Assert.Equal(StoryLine.Change, JsonSerializer.Deserialize<Scene>("{\"StoryLine\":\"change\"}", VideoProducerHttpJson.Options)!.StoryLine);
    }

    [Fact]
    public void The_first_frame_file_sits_beside_its_video()
    {
        // Only the last extension is replaced: "a.b.mp4" becomes "a.b-first-frame.png".
        Assert.Equal("a.b-first-frame.png", FirstFrameFile.NameFor("shots/a.b.mp4"));
        // The path is normalised and the frame file sits in the video's folder, or stands alone
        // for a root-level video.
        Assert.Equal("Shots/A/take-first-frame.png", FirstFrameFile.PathFor("\\Shots\\.\\A\\take.mp4"));
        Assert.Equal("take-first-frame.png", FirstFrameFile.PathFor("take.mp4"));
    }
}
