namespace TELTATRO.VideoProducerContext.Core.Domain.Presentations.Logic;

using TELTATRO.VideoProducerContext.Core.Domain.Presentations.Model;

/// <summary>
/// The steps a video goes through, in the order things must be decided:
/// writing the story before drawing it, judging a sketch against the script
/// before any video is cut, and recording the voice only once the picture is
/// fixed. A video project opens with these already in place, so the panel has
/// something to tick off from the first visit.
/// </summary>
public static class VideoProjectSteps
{
    /// <summary>
    /// The order of this array is the step order a new project gets, and ScratchReadPosition counts
    /// into it: entry 6 is the scratch read. The titles are also keys. WithGuidePurpose matches a
    /// saved step to its row by exact title, so renaming a title here stops steps saved under the
    /// old title from getting their description filled in.
    /// </summary>
    private static readonly (string Title, string Purpose, string DoneWhen)[] _guide =
    [
        (
            "0. Brief",
            "Agree who the video is for, what it must make them feel and then do, " +
            "how long it runs and when it is due. Every later step is checked against it.",
            "Purpose written; status Draft; due date and target length known"
        ),
        (
            "1. Write the story in five lines",
            "The whole story in five plain lines, each with the feeling it carries. " +
            "If the five lines work read aloud, the story holds together before anything is drawn.",
            "Five lines, a feeling under each, approved"
        ),
        (
            "2. The hook and the close",
            "Settle the line that opens the video and the line that closes it, so the start " +
            "pulls people in and the end tells them what to do.",
            "Hook chosen from two versions; end card line chosen"
        ),
        (
            "3. Picture each line",
            "One clear picture for each line of the story: who is in it, where they are, " +
            "and the one gesture that carries the feeling. The look is set once, here.",
            "Five pictures, each with people, place and gesture; a style sheet"
        ),
        (
            "4. Characters and locations",
            "One sheet for each person and place in the pictures, so every shot draws them " +
            "the same way. Only build what the shots use.",
            "Every figure and place named in a picture has a sheet"
        ),
        (
            "5. Plan the shots",
            "Turn each picture into cards: what the viewer sees, the kind of shot, the " +
            "seconds, and why the shot is there. The client sees the sketches while " +
            "changes are still cheap.",
            "Every card has type, source, seconds and a why; the total is within a tenth " +
            "of the target; the client has seen the sketches"
        ),
        (
            "6. Scratch timing read",
            "A rough read of the script before any video is made. It finds the words that are " +
            "hard to say aloud and sets each card's seconds and cue words, so every shot is " +
            "made at the length the voice needs. Nothing from this read goes into the video.",
            "A rough read recorded; each card's cue in, cue out and seconds set from it"
        ),
        (
            "7. Make the assets, by source",
            "Make every shot, in an order where each part feeds the next, with extra seconds on " +
            "each so the final voice has room to fit.",
            "Every card's asset is in the media pool and marked used; no card without one"
        ),
        (
            "8. Record the voice",
            "The final read, after the shots are made, one card at a time against the picture. " +
            "A voice take costs seconds to redo and a shot costs a regeneration, so the voice is " +
            "fitted to the video, not the video to the voice. This read replaces the scratch " +
            "read in the edit.",
            "Final voice recorded per card and the scratch read replaced"
        ),
        (
            "9. Edit",
            "Lay the voice first, then cut each card on its cue word, then add the moves, " +
            "overlays, music and colour. Check the cut against the storyboard card by card.",
            "The cut matches the storyboard card for card; export at the delivery format"
        ),
        (
            "10. Review and deliver",
            "Check the story still holds and nothing is said that must not be, then send it. " +
            "Each piece of feedback goes back to the step it belongs to.",
            "Sent; status Presented; feedback filed against its step"
        ),
    ];

    /// <summary>
    /// Where the scratch read sits in the order, counting from the brief at
    /// zero: it comes once the cards and the characters exist, and before
    /// they are made.
    /// </summary>
    public const int ScratchReadPosition = 6;

    /// <summary>
    /// Each call builds new steps, each with a fresh Guid. The returned list is the caller's to
    /// change without touching the guide.
    /// </summary>
    public static List<PresentationStep> Defaults()
        => _guide.Select(step => new PresentationStep
        {
            _id = Guid.NewGuid(),
            Title = step.Title,
            Purpose = step.Purpose,
            DoneWhen = step.DoneWhen
        }).ToList();

    /// <summary>
    /// The steps to show for a presentation: the guide's defaults when it
    /// holds none, otherwise its own steps, each given the guide's
    /// description where its saved one is empty.
    /// </summary>
    public static IReadOnlyList<PresentationStep> For(Presentation presentation)
        => presentation.Steps.Count == 0
            ? Defaults()
            : presentation.Steps.Select(WithGuidePurpose).ToList();

    /// <summary>
    /// A step whose description is empty and whose title the guide knows
    /// gets the guide's description in a copy; any other step is returned
    /// as it is.
    /// </summary>
    private static PresentationStep WithGuidePurpose(PresentationStep step)
    {
        // A description of only spaces counts as empty, so such a step is given the guide's.
        if (!string.IsNullOrWhiteSpace(step.Purpose))
            return step;
        // The saved title is trimmed, then compared exactly, case included. " 6. Scratch timing
        // read " finds its row; "6. scratch timing read" does not.
        var guide = _guide.FirstOrDefault(row => row.Title == step.Title.Trim());
        // With no match, FirstOrDefault gives the default tuple, whose Title is null. Every guide
        // title is set, so null means not found.
        if (guide.Title is null)
            return step;
        // This is a copy, so the step held in presentation.Steps keeps its empty description and
        // untrimmed title. Any property not set here takes its default in the copy.
        return new PresentationStep
        {
            _id = step._id,
            Title = step.Title,
            Purpose = guide.Purpose,
            DoneWhen = step.DoneWhen,
            IsDone = step.IsDone,
            DoneDate = step.DoneDate,
            Note = step.Note
        };
    }

    /// <summary>The first step not yet done, or none when everything is done.</summary>
    public static PresentationStep? Next(Presentation presentation)
        => For(presentation).FirstOrDefault(step => !step.IsDone);

    /// <summary>
    /// Whether the step at the scratch read's position exists and is not
    /// yet done.
    /// </summary>
    public static bool IsScratchReadOpen(Presentation presentation)
    {
        // This counts by place in the list, not by title. With the defaults, index 6 is "6.
        // Scratch timing read". Steps ordered differently put another step there, and six steps or
        // fewer give null, so the result is false.
        var step = For(presentation).Skip(ScratchReadPosition).FirstOrDefault();
        return step is not null && !step.IsDone;
    }
}
