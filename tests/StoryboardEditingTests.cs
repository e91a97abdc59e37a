/*
 * Exercises the storyboard editing logic through its static helpers and two command classes. Each
 * test changes the builder's board in place and checks the result. Persistence tests go through an
 * in-memory store that fills several store roles and exposes its saved storyboards, media rows,
 * read counter and deleted files, so assertions can see what was written or touched. In turn the
 * tests cover picture and style stamps, deletion requests, link guesses, location views, props,
 * card helpers, supplied stills, media-use lines and bin folders.
 */
using System.Text.Json;
using TELTATRO.FilesContext.Core.Files;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Commands;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;
using TELTATRO.VideoProducerContext.Core.ValueObjects;

namespace TELTATRO.VideoProducerContext.Core.Tests;

public class StoryboardEditingTests
{
    private readonly StoryboardBuilder board = new();
    private Storyboard Storyboard => board.Storyboard;
    /// <summary>
    /// A fixed timestamp keeps stamp times and time-window checks deterministic.
    /// </summary>
    private static readonly DateTimeOffset Noon = new(2026, 12, 1, 12, 0, 0, TimeSpan.Zero);

    [Fact]
    public void A_picture_goes_out_of_date_when_its_prompt_changes_until_confirmed()
    {
        var picture = Guid.NewGuid();
        board.First.ImageMediaItemID = picture;
        // Refresh stamps the card's picture against its present fields, so right after the stamp
        // nothing is out of date.
        PictureStamps.Refresh(Storyboard, PictureChangeSource.Screen, Noon);
        Assert.Empty(PictureStamps.OutOfDate(Storyboard));

        board.First.Prompt = "Mira waves";
        // Editing the prompt after stamping flags the card. ChangeOf reports the field's old and
        // new text, and the label is the card label prefixed with Shot.
        var flagged = Assert.Single(PictureStamps.Flagged(Storyboard));
        Assert.Equal(("Shot 1a", "Mira steps off the ferry", "Mira waves"),
            (flagged.Label, PictureStamps.ChangeOf(flagged).Fields[0].Was, PictureStamps.ChangeOf(flagged).Fields[0].Now));
        // Confirm makes the changed fields the new baseline and returns true. For the second card,
        // which was never stamped, it returns false.
        Assert.True(PictureStamps.Confirm(Storyboard, board.First._id, PictureChangeSource.Screen, Noon));
        Assert.Empty(PictureStamps.OutOfDate(Storyboard));
        Assert.False(PictureStamps.Confirm(Storyboard, board.Second._id, PictureChangeSource.Screen, Noon));
    }

    [Fact]
    public void The_assistant_that_set_a_picture_may_change_its_fields_in_the_same_chat()
    {
        var assistant = new PictureChangeSource("Weiss", "chat-1");
        board.First.ImageMediaItemID = Guid.NewGuid();
        PictureStamps.Refresh(Storyboard, assistant, Noon);
        // A JSON round trip gives a detached copy of the storyboard as it was saved, which the
        // later Refresh calls compare against as the stored version.
        var stored = JsonSerializer.Deserialize<Storyboard>(JsonSerializer.Serialize(Storyboard))!;

        board.First.Mood = "tense";
        // The same source and chat changes a field nine minutes after setting the picture, and the
        // change is absorbed into the stamp instead of being flagged.
        PictureStamps.Refresh(Storyboard, assistant, Noon.AddMinutes(9), stored);
        Assert.Empty(PictureStamps.OutOfDate(Storyboard));

        board.First.Mood = "calm";
        // At eleven minutes the change is recorded on the stamp with the assistant's name as
        // author, so the grace window closes between nine and eleven minutes.
        PictureStamps.Refresh(Storyboard, assistant, Noon.AddMinutes(11), stored);
        Assert.Equal("Weiss", PictureStamps.ChangeOf(PictureStamps.Of(board.First))!.ChangedBy);

        // Read trims the author header and takes the chat header as is. Without an author header
        // it falls back to the given default author with no chat.
        var headers = new Dictionary<string, string> { [PictureChangeHeaders.Author] = " Weiss ", [PictureChangeHeaders.Chat] = "c" };
        Assert.Equal(new PictureChangeSource("Weiss", "c"), PictureChangeHeaders.Read(name => headers.GetValueOrDefault(name)!, "Dana"));
        headers.Remove(PictureChangeHeaders.Author);
        Assert.Equal(new PictureChangeSource("Dana"), PictureChangeHeaders.Read(name => headers.GetValueOrDefault(name)!, "Dana"));
    }

    [Fact]
    public async Task The_stamping_save_refreshes_stamps_and_refuses_a_level_without_a_budget_before_reading()
    {
        var store = new InMemoryStore();
        await store.Save(Storyboard);
        // The command wrapper gets the store in two roles, a screen source and the system clock
        // for its stamp times.
        var commands = new PictureStampingStoryboardCommands(store, store, PictureChangeSource.Screen, TimeProvider.System);

        board.First.ImageMediaItemID = Guid.NewGuid();
        // The card is saved with its baseline cleared, which shows that SaveKeyframe refreshes
        // stamps itself: the stored card's baseline names the current picture.
        var card = board.First.Copy();
        card.PictureBaseline = null;
        await commands.SaveKeyframe(card);
        Assert.Equal(card.ImageMediaItemID, store.Storyboards[Storyboard._id].Keyframes[0].PictureBaseline!.Picture);

        // A shot-autopilot level without a budget is refused with ArgumentException. The unchanged
        // read counter proves the refusal happens before the store is read.
        var refused = new Storyboard { _id = Storyboard._id, BasePrompt = { Level = AutomationLevel.ShotAutopilot } };
        var reads = store.Reads;
        await Assert.ThrowsAsync<ArgumentException>(() => commands.Save(refused));
        Assert.Equal(reads, store.Reads);
    }

    [Fact]
    public void Style_stamps_tell_media_made_with_an_earlier_style()
    {
        // HashOf ignores surrounding whitespace and line-ending differences, so these two
        // spellings hash alike. A null style still yields a 16-character hash.
        Assert.Equal(StyleStamps.HashOf("ink\r\n"), StyleStamps.HashOf(" ink\n"));
        Assert.Equal(16, StyleStamps.HashOf(null!).Length);
        var media = StoryboardBuilder.Row("a.png");
        // The stamp ties the media to the current style, and changing the style marks the media as
        // made with an earlier style. An unstamped row is not reported.
        media.StyleStamp = StyleStamps.For(media, Storyboard);
        Assert.False(StyleStamps.IsMadeWithEarlierStyle(media, Storyboard));
        Storyboard.BasePrompt.Style = "oil paint";
        Assert.True(StyleStamps.IsMadeWithEarlierStyle(media, Storyboard));
        Assert.False(StyleStamps.IsMadeWithEarlierStyle(StoryboardBuilder.Row("b.png"), Storyboard));
    }

    [Fact]
    public void A_delete_request_round_trips_through_json_and_refuses_an_empty_one()
    {
        // A request carries a kind, a storyboard id and labelled items. Its JSON has no ownerID
        // field, and reading rejects both an empty item list and text that is not JSON.
        var request = DeleteRequest.For("props", Storyboard._id, [new DeleteRequestItem { ID = board.Lamp._id, Label = "Lamp" }]);
        Assert.True(DeleteRequest.TryRead(request.ToJson(), out var read));
        Assert.Equal(("props", board.Lamp._id), (read.Kind, read.Items[0].ID));
        Assert.DoesNotContain("ownerID", request.ToJson());
        Assert.False(DeleteRequest.TryRead("{\"kind\":\"props\",\"items\":[]}", out _));
        // A failed read still hands back a non-null request.
        Assert.False(DeleteRequest.TryRead("not json", out var empty));
        Assert.NotNull(empty);
    }

    /// <summary>
    /// Builds a request from bare ids, because the deletion outcomes don't depend on labels.
    /// </summary>
    private static DeleteRequest Request(string kind, Guid storyboardID, params Guid[] ids) =>
        DeleteRequest.For(kind, storyboardID, ids.Select(id => new DeleteRequestItem { ID = id }));

    [Fact]
    public async Task Deletions_remove_records_and_their_links_then_save()
    {
        var store = new InMemoryStore();
        await store.Save(Storyboard);
        // The store is given in three roles only. The media-file test shows that a fourth,
        // file-store, argument is needed before files can be deleted.
        var deletions = new StoryboardDeletions(store, store, store);
        var outfit = new CharacterVariant { _id = Guid.NewGuid(), Outfit = "coat" };
        board.Mira.Variants.Add(outfit);
        // The first card is linked to an outfit, a view and a prop state, so each deletion below
        // can be seen clearing its own link.
        board.First.Characters = [new(board.Mira._id, outfit._id)];
        board.First.LocationViewID = board.Pier._id;
        var state = StoryboardProps.AddState(board.Lamp, "lit");
        board.First.Props = [new(board.Lamp._id, state._id)];

        // Deleting an outfit keeps the card's character link but clears its variant id.
        Assert.Equal("Deleted 1 of 1 outfits.", await deletions.Perform(Request("outfits", Storyboard._id, outfit._id)));
        Assert.Null(board.First.Characters[0].CharacterVariantID);
        Assert.Equal("Deleted 1 of 1 propStates.", await deletions.Perform(Request("propStates", Storyboard._id, state._id)));
        Assert.Equal("Deleted 1 of 1 locationViews.", await deletions.Perform(Request("locationViews", Storyboard._id, board.Pier._id)));
        Assert.Null(board.First.LocationViewID);
        // The result counts requested ids: one real sheet plus one unknown id gives 1 of 2.
        // Removing the sheet also drops it from the card's characters.
        Assert.Equal("Deleted 1 of 2 characterSheets.", await deletions.Perform(Request("characterSheets", Storyboard._id, board.Mira._id, Guid.NewGuid())));
        Assert.Empty(board.First.Characters);
        Assert.Equal("Deleted 1 of 1 props.", await deletions.Perform(Request("props", Storyboard._id, board.Lamp._id)));
        Assert.Empty(board.First.Props);
        // Removing the location clears the card's location id.
        Assert.Equal("Deleted 1 of 1 locations.", await deletions.Perform(Request("locations", Storyboard._id, board.Harbour._id)));
        Assert.Null(board.First.LocationID);
        Assert.Equal("Deleted 1 of 1 scenes.", await deletions.Perform(Request("scenes", Storyboard._id, Storyboard.Scenes[0]._id)));
        // Deleting the second card leaves the first, so the builder's Second would now fail.
        Assert.Equal("Deleted 1 of 1 cards.", await deletions.Perform(Request("cards", Storyboard._id, board.Second._id)));
        Assert.Single(Storyboard.Keyframes);
        // An unknown kind is refused with InvalidOperationException and not reported as zero
        // deletions.
        await Assert.ThrowsAsync<InvalidOperationException>(() => deletions.Perform(Request("widgets", Storyboard._id, Guid.NewGuid())));

        Assert.Equal("Deleted the storyboard.", await deletions.Perform(Request("storyboard", Storyboard._id)));
        // Once the storyboard itself is deleted, further requests against its id are refused.
        await Assert.ThrowsAsync<InvalidOperationException>(() => deletions.Perform(Request("cards", Storyboard._id, Guid.NewGuid())));
    }

    [Fact]
    public async Task Media_files_are_deleted_only_inside_the_bin_folder_and_only_with_a_file_store()
    {
        var store = new InMemoryStore();
        // The bin folder is in mixed case while the inside row is lower case, so the containment
        // check ignores case.
        Storyboard.BinFolder = "Storyboards/SB-0007";
        await store.Save(Storyboard);
        var inside = StoryboardBuilder.Row("storyboards/sb-0007/generated/a.png");
        var outside = StoryboardBuilder.Row("Other/b.png");
        // This path starts with the bin folder text but climbs out with .., and the count below
        // shows it is not deleted.
        var climbsOut = StoryboardBuilder.Row("Storyboards/SB-0007/../SB-0008 Other/keep-me.png");
        store.Media[inside._id] = inside;
        store.Media[outside._id] = outside;
        store.Media[climbsOut._id] = climbsOut;

        var request = Request("mediaFiles", Storyboard._id, inside._id, outside._id, climbsOut._id, Guid.NewGuid());
        // Of four ids only the inside file goes: one lies outside the bin, one climbs out and one
        // is unknown.
        Assert.Equal("Deleted 1 of 4 files.", await new StoryboardDeletions(store, store, store, store).Perform(request));
        Assert.Equal([inside.RelativePath], store.DeletedFiles);
        // Without a file store the same request is refused outright instead of deleting nothing.
        await Assert.ThrowsAsync<InvalidOperationException>(() => new StoryboardDeletions(store, store, store).Perform(request));
    }

    [Fact]
    public void Link_guesses_read_the_cards_own_words()
    {
        // Guesses come from the card's prompt, matching the sheet and location names regardless of
        // case; no view is guessed.
        board.Second.Prompt = "Mira at the harbour";
        Assert.Equal(new LinkGuess(board.Mira._id, null, board.Harbour._id), LinkGuesses.Of(Storyboard, board.Second));
        Storyboard.Locations.Add(new Location { _id = Guid.NewGuid(), Name = "Old Mill" });
        board.Second.Prompt = "the mill at dawn";
        // One word of a multi-word name is enough, so mill finds Old Mill. A longer word that
        // merely contains it, such as Millbrook, matches nothing.
        Assert.Equal(Storyboard.Locations[1]._id, LinkGuesses.Of(Storyboard, board.Second).LocationID);
        board.Second.Prompt = "Millbrook";
        Assert.Equal(new LinkGuess(null, null, null), LinkGuesses.Of(Storyboard, board.Second));
    }

    [Fact]
    public void Replacing_a_main_image_hands_its_look_down_and_moves_the_shots()
    {
        var dusk = LocationViews.Add(board.Harbour, " Dusk ");
        dusk.Lighting = "dusk light";
        dusk.MediaItemID = Guid.NewGuid();
        Storyboard.BasePrompt.Lighting = "noon";
        board.First.LocationViewID = dusk._id;

        // ReplaceMain promotes the view. The location takes the view's media and lighting, the
        // remaining view gets the storyboard's lighting, and cards on the promoted view fall back
        // to the main image.
        Assert.True(LocationViews.ReplaceMain(Storyboard, board.Harbour._id, dusk._id));
        Assert.Equal((dusk.MediaItemID, "dusk light", "noon"), (board.Harbour.ReferenceMediaItemID, board.Harbour.Lighting, board.Pier.Lighting));
        Assert.Null(board.First.LocationViewID);
        // ShotsOnMain counts cards that use the location with no view; after the move that is the
        // first card.
        Assert.Equal(1, LocationViews.ShotsOnMain(Storyboard, board.Harbour._id));
        // The promoted view no longer exists, so removing it fails, as does removing an unknown
        // location.
        Assert.False(LocationViews.Remove(Storyboard, board.Harbour._id, dusk._id));
        Assert.False(Locations.Remove(Storyboard, Guid.NewGuid()));

        // An unknown view id is dropped: the card keeps the location and has no view.
        KeyframeLocation.Set(Storyboard, board.Second, board.Harbour._id, Guid.NewGuid());
        Assert.Equal((board.Harbour._id, (Guid?)null), (board.Second.LocationID, board.Second.LocationViewID));
    }

    [Fact]
    public void Prop_edits_keep_names_unique_and_links_tidy()
    {
        Assert.Null(PropNames.Refusal(Storyboard));
        // Names are compared trimmed and case-insensitively, and the refusal quotes the existing
        // prop's name.
        Storyboard.Props.Add(new Prop { Name = " LAMP " });
        Assert.StartsWith("The storyboard already has a prop named \"Lamp\".", PropNames.Refusal(Storyboard));
        Storyboard.Props.RemoveAt(1);
        StoryboardProps.AddState(board.Lamp, "");
        // With the duplicate gone, the next problem found is the state with an empty name.
        Assert.Equal("A state of \"Lamp\" needs a name.", PropNames.Refusal(Storyboard));
        // The delete label counts the prop's states and the cards that use it.
        Assert.Equal("Lamp (1 state, used on no cards)", StoryboardProps.DeleteItem(Storyboard, board.Lamp).Label);
        Assert.False(StoryboardProps.RemoveState(Storyboard, board.Lamp._id, Guid.NewGuid()));
    }

    [Fact]
    public void Card_helpers_title_neighbours_end_image_length_and_draft_window()
    {
        var card = new Keyframe { Prompt = "Dr. Lee opens v1.2 of the door. Then leaves." };
        // SettleTitle takes the first sentence of the prompt without splitting at the dots in Dr.
        // or v1.2. It returns false when a card has no prompt to derive from.
        Assert.True(KeyframeTitles.SettleTitle(card));
        Assert.Equal("Dr. Lee opens v1.2 of the door", card.Title);
        Assert.False(KeyframeTitles.SettleTitle(new Keyframe { Title = "" }));
        // Derived titles are capped at 60 characters, so a 70-character run is cut to 60.
        Assert.Equal(new string('a', 60), KeyframeTitles.Derive(new string('a', 70), "", "", ""));

        // The first card has no earlier neighbour and the second as its next.
        Assert.Equal((null, board.Second), KeyframeNeighbours.Of(Storyboard, board.First));
        board.Second.ImageMediaItemID = Guid.NewGuid();
        // A card's end image is the next card's image, so the last card has none.
        Assert.Equal(board.Second.ImageMediaItemID, KeyframeEndImage.Of(Storyboard, board.First));
        Assert.Null(KeyframeEndImage.Of(Storyboard, board.Second));

        // Headroom lengthens the generation: 8 s with 20% gives 9.6, which comes out as 10, while
        // 7.5 s with no headroom stays 7.5.
        Assert.Equal(10, GenerationLength.Of(new Keyframe { DurationSeconds = 8 }, new BasePrompt { HeadroomPercent = 20 }));
        Assert.Equal(7.5, GenerationLength.Of(new Keyframe { DurationSeconds = 7.5 }, new BasePrompt { HeadroomPercent = 0 }));
        // Seven days after the draft is not past the window, and a missing draft time counts as
        // past.
        Assert.False(DraftUpgradeWindow.IsPast(Noon, Noon.AddDays(7)));
        Assert.True(DraftUpgradeWindow.IsPast(null, Noon));
    }

    [Fact]
    public void A_sheet_source_is_offered_only_without_a_starter_image()
    {
        var rows = new List<MediaItem> { StoryboardBuilder.Row("mira.png") };
        var copy = new CharacterSheet { _id = Guid.NewGuid(), Name = "Copy" };
        Storyboard.CharacterSheets.Add(copy);
        board.Mira.ReferenceMediaItemID = rows[0]._id;

        // Set saves the other sheet as the source while this sheet has no starter image.
        Assert.True(SheetSourceChoice.Set(copy, rows, board.Mira._id));
        Assert.Equal(board.Mira._id, SheetSourceChoice.Saved(Storyboard, copy, rows)!.CharacterSheetID);
        // Setting a starter clears the saved source and blocks setting one again.
        SheetSourceChoice.SetStarter(copy, rows[0]._id);
        Assert.Null(copy.SheetSourceCharacterSheetID);
        Assert.False(SheetSourceChoice.Set(copy, rows, board.Mira._id));
    }

    [Fact]
    public void A_card_shows_its_supplied_still_else_its_clips_pulled_frame_else_its_image()
    {
        var card = board.Second;
        // The card is a screen recording whose clip has a matching first-frame row under another
        // case of the same folder.
        card.Source = KeyframeSource.ScreenRecording;
        var clip = StoryboardBuilder.Row("Shots/A/take.mp4", FileKind.Video);
        var frame = StoryboardBuilder.Row("shots/a/take-first-frame.png");
        var media = new Dictionary<Guid, MediaItem> { [clip._id] = clip, [frame._id] = frame };
        card.AssetMediaItemID = clip._id;
        card.ImageMediaItemID = Guid.NewGuid();

        // Until a card image is chosen, the card needs a frame and shows its image slot.
        Assert.True(KeyframeCardPicture.NeedsFrame(card, media));
        Assert.Equal(card.ImageMediaItemID, KeyframeCardPicture.ShownOn(card, media));
        card.CardImageMediaItemID = frame._id;
        Assert.False(KeyframeCardPicture.NeedsFrame(card, media));
        // Once the pulled frame is set it wins, and it still shows when the asset slot holds the
        // frame itself.
        Assert.Equal(frame._id, KeyframeCardPicture.ShownOn(card, media));
        card.AssetMediaItemID = frame._id;
        Assert.Equal(frame._id, KeyframeCardPicture.ShownOn(card, media));
    }

    [Fact]
    public void A_supplied_still_in_the_image_slot_moves_to_the_file_slot_and_is_reported()
    {
        var card = board.Second;
        // This drawing card keeps its supplied still in the image slot and also has a start-image
        // take.
        card.Source = KeyframeSource.Drawing;
        var still = StoryboardBuilder.Row("x/still.png");
        card.ImageMediaItemID = still._id;
        var take = StoryboardBuilder.Row("x/take.png");
        take.Take = new MediaTake(new TakeTarget(TakeTargetKind.StartImage, card._id), 1);
        var rows = new Dictionary<Guid, MediaItem> { [still._id] = still, [take._id] = take };

        // Candidates takes a predicate telling which media ids exist.
        Assert.Equal([card], SuppliedFileStills.Candidates(Storyboard, rows.ContainsKey));
        Assert.Equal(ShotPictureProblemKind.WrongPlace, Assert.Single(ShotPictureProblems.Of(Storyboard, rows)).Kind);
        // Moving empties the image slot, puts the still in the asset slot and retargets the take
        // from start image to clip.
        var move = SuppliedFileStills.MoveToLinkedFile(Storyboard, [card._id], rows.Values);
        Assert.Equal((null, (Guid?)still._id), (move.Cards[0].ImageMediaItemID, move.Cards[0].AssetMediaItemID));
        Assert.Equal(new TakeTarget(TakeTargetKind.Clip, card._id), Assert.Single(move.Takes).Take.Target);

        card.ImageMediaItemID = null;
        card.AssetMediaItemID = take._id;
        // With the asset slot pointing at a start-image take, that take counts as stranded.
        Assert.Single(SuppliedFileStills.StrandedTakes(Storyboard, rows.Values));
        // The take is marked missing and a row with the same file name in another folder is added,
        // so the problem becomes Missing with that row offered as its match.
        take.IsMissing = true;
        var copy = StoryboardBuilder.Row("y/take.png");
        rows[copy._id] = copy;
        var missing = Assert.Single(ShotPictureProblems.Of(Storyboard, rows));
        Assert.Equal((ShotPictureProblemKind.Missing, copy), (missing.Kind, Assert.Single(missing.Matches)));
    }

    [Fact]
    public void Media_uses_name_every_place_and_count_the_rest()
    {
        var image = Guid.NewGuid();
        board.First.ImageMediaItemID = image;
        // One id is put on a card, a starter image, a location view and a prop, so every place of
        // use can be seen named.
        board.Mira.StarterMediaItemID = image;
        board.Pier.MediaItemID = image;
        board.Lamp.ReferenceMediaItemID = image;
        var usage = MediaUses.Of(Storyboard, image);
        Assert.Equal([1], usage.KeyframeNumbers);
        Assert.Equal([new CharacterUse("Mira", "", true)], usage.Characters);
        // A view use is named as the location and then the view.
        Assert.Equal(["Harbour, Pier"], usage.LocationNames);
        // The line lists the keyframe, then starter, prop and location uses.
        Assert.Equal("Used on keyframe 1, Mira's starter image, prop Lamp and location Harbour, Pier.", MediaUsesLine.For(Storyboard, [image]));
        Assert.True(MediaUses.Of(Storyboard, Guid.Empty).IsUnused);
        // An id used nowhere gives no line at all.
        Assert.Null(MediaUsesLine.For(Storyboard, [Guid.NewGuid()]));

        var many = new MediaUsage([1, 2, 3, 4, 5, 6, 7], [new CharacterUse("A", null), new CharacterUse("B", "hat")], ["Harbour"], true);
        // With many uses the line names the keyframes and the first character, then folds what
        // remains into a count.
        Assert.Equal("Used on keyframes 1, 2, 3, 4, 5, 6, 7, character A and 3 more.", MediaUsesLine.For([many]));
    }

    [Fact]
    public void The_default_bin_folder_is_under_the_storyboards_folder()
    {
        Storyboard.Title = "The: lighthouse?";
        // The colon and question mark are dropped from the title, and number 7 is padded to 0007
        // after SB-.
        Assert.Equal("Storyboards/SB-0007 The lighthouse", StoryboardBins.Default(Storyboard));
    }
}
