/*
 * Builds the instruction text that a generation agent works from. The text covers fixed rule
 * paragraphs for images, clips, drafts, the DaVinci Resolve rough cut and animatic, music, the
 * finishing run and credits, along with the tool names, skill names, marker colours and audio
 * thresholds those paragraphs cite. Most rules are compile-time string constants. The paragraphs
 * that embed a computed value, such as a threshold rendered through Number or an automation-level
 * label, are static readonly fields built once when the class is first used. For assembles the
 * final text from the skill-line methods (which look for a SKILL.md file under the given skills
 * folder), ReviewerLine, LinkingLine and optional blocks chosen by its flags, drops every null the
 * helpers return, and joins the rest with newlines in a fixed order. The only state is these
 * immutable fields, so every call to For checks the file system again.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;


namespace TELTATRO.VideoProducerContext.Core.Domain.Presentations.Logic;


/// <summary>
/// Holds no instance state; every member is a string or number fixed at compile time or at type
/// initialization, and For is the method that assembles them into one text. Public const values are
/// copied into any assembly that reads them when that assembly compiles, so a changed constant only
/// shows there after that assembly is rebuilt.
/// </summary>
public static class GenerationRulesText
{
    /// <summary>
    /// This value is both the skill folder name and the name the image line quotes. ImageSkillLine
    /// looks for &lt;skills folder&gt;/generate-image/SKILL.md, so renaming this changes the file
    /// that is checked as well as the text. PropRules writes the same name as its own literal and
    /// does not follow a change here.
    /// </summary>
    public const string ImageSkillName = "generate-image";
    /// <summary>
    /// Folder name probed by ColourFixerLine and quoted in its text. The folder keeps the spelling
    /// color-fixer while the member uses Colour. The finishing-run colour step writes `color-fixer`
    /// as its own literal and does not read this value.
    /// </summary>
    public const string ColourFixerSkillName = "color-fixer";
    /// <summary>
    /// Skill folder that ClipCheckerLine checks for a SKILL.md; only this folder decides whether
    /// the clip-checker paragraph appears.
    /// </summary>
    public const string ClipCheckerSkillName = "clip-checker";
    /// <summary>
    /// Only quoted in ClipCheckerLine's text as the script the agent runs on a clip. Nothing in
    /// this class checks that the script exists inside the skill folder.
    /// </summary>
    public const string ClipCheckerScript = "check-clip.js";
    /// <summary>
    /// ClipLine names `wait_seconds` in its own literal text rather than reading this constant, so
    /// the two are changed separately.
    /// </summary>
    public const string WaitToolName = "wait_seconds";
    /// <summary>
    /// Marker colours named by the rough-cut rules: one marker per shot, one per bar of a cue with
    /// a tempo, and one per music hit. RoughCutRules writes Blue, Purple and Red as words inside
    /// its own text, so changing a constant here leaves that text as it is.
    /// </summary>
    public const string ShotMarkerColour = "Blue";
    /// <summary>
    /// Bar markers, counted at four beats to the bar as the rough-cut text states, run from a cue's
    /// start to its end.
    /// </summary>
    public const string BarMarkerColour = "Purple";
    /// <summary>
    /// Hit markers sit at each hit's film time; the text keeps every music marker colour distinct
    /// from the shot colour.
    /// </summary>
    public const string HitMarkerColour = "Red";

    /// <summary>
    /// Thresholds for the measured music checks, which MusicTrackRules renders through Number.
    /// Check (1) fails when a stretch quieter than the silence floor lasts longer than this many
    /// seconds inside a cue marked as carrying through. With the values here, the text reads "-50
    /// dBFS longer than 0.5 s".
    /// </summary>
    public const double CarriedCueSilenceLimitSeconds = 0.5;
    /// <summary>
    /// Negative by nature, since dBFS is measured down from full scale; Number keeps the minus
    /// sign, giving "-50".
    /// </summary>
    public const double SilenceFloorDBFS = -50;
    /// <summary>
    /// Check (2) compares the short-term loudness of the second before and the second after each
    /// join, except joins marked as dropping out. With 3 here, a jump from -20 LU to -24 LU (a
    /// difference of 4) fails.
    /// </summary>
    public const double JoinLevelJumpLimitLU = 3;

    /// <summary>
    /// Web delivery target shared by the finishing run's sound step and the music track's third
    /// check, so both paragraphs quote the same numbers. "-16 LUFS integrated within 1 LU" gives an
    /// accepted integrated range of -17 to -15 LUFS.
    /// </summary>
    public const double WebLoudnessTargetLUFS = -16;
    /// <summary>
    /// Half-width of the accepted window around the target, not the whole window: with 1 LU here,
    /// the range is two LU wide.
    /// </summary>
    public const double WebLoudnessToleranceLU = 1;
    /// <summary>
    /// A ceiling, not a target: "at or below -1.5 dBTP" accepts -2.0 and fails -1.0.
    /// </summary>
    public const double WebTruePeakLimitDBTP = -1.5;

    /// <summary>
    /// The rough-cut rules as one newline-joined block. The first argument after the separator is
    /// the top-level bullet and the rest are indented sub-items, so For treats the whole block as a
    /// single entry. The field is static readonly rather than const because string.Join is a method
    /// call, so the text is built once at type initialization. The second bullet carries the same
    /// finishing-run sentence as FinishingRunTakeSwapSentence, as its own copy, so editing one
    /// leaves the other unchanged.
    /// </summary>
    public static readonly string RoughCutRules = string.Join(
        "\n",
        "- When asked for a rough cut, build it in the open DaVinci Resolve project with its scripting API (Python, `DaVinciResolveScript`), as a new timeline named \"Rough Cut v<n>\", with a bin of the same name. Before building, check that Resolve is running and that external scripting answers.",
        "  - **Who controls a timeline depends on the automation level** (the request or the storyboard context's base prompt section states it; an older request that says Automatic Mode is off means Manual, and on means Assisted or higher). In every mode you may insert or append a clip anywhere in a timeline. At Manual, the person is editing the timelines alongside you, and what is already on a timeline may be their edit (a trim, a speed ramp, a move, a replaced take, a changed title): never change, replace or remove a clip or title that is already there unless the person says in the chat that you may, and then change only what they allowed. Inside a finishing run (the finishing-run rules, where the host has them), you may replace a draft clip with its full-quality copy, as a new take of the same timeline item with the same source in and out points, so the person's trims, speed changes and transitions stay exactly as they are; every other change to their edit still needs their word in the chat. Never rebuild a timeline over the person's edits; build the next \"Rough Cut v<n>\" instead. At Assisted or higher, you have full control of the rough-cut timelines and change the newest one yourself, unless the person has said to leave a timeline, or part of one, alone.",
        "  - **Only generated video clips go on a Rough Cut timeline, in every mode.** When some shots have clips and others do not yet, import only the clips into the media pool (the rough cut's bin, no stills) and put only clips on the timeline. Never put a still, a start image or an end image on a Rough Cut timeline, and never turn one into a video file to stand in for a missing clip, unless the person asks for stills in that rough cut. The one place a still stands in, as a short stand-in video, is an \"Animatic v<n>\" timeline, built as the animatic rules say. A shot with no clip yet stays an empty gap of its seconds on V1, so the captions and the later clips keep their places. When a shot's clip is made after a rough cut exists, import it into the media pool and place it in its gap in the newest rough-cut timeline, in either mode.",
        "  - **V1, the picture, in storyboard order:** each shot's latest clip take, with the first 3 frames trimmed off (or with the person's own trim of that clip, which replaces the 3-frame trim) and cut to the shot's seconds (a joined transition clip such as 0B goes in whole). Put one Blue marker per shot, named \"Shot <label>\", with the shot's title and whether its clip is a draft, full quality, or not made yet.",
        "  - **Music markers, from the music brief, placed by script with `AddMarker`:** for each cue that has a tempo, one Purple marker on every bar of the cue (four beats to the bar), named \"<cue name> bar <n>\", from the cue's start to its end; and one Red marker per hit, at the hit's film time, named \"Hit <shot label>: <what it marks>\". These colours are never Blue, which is the shot marker. Put them on every rough cut built from a storyboard with cues or hits, so the person can snap trims and speed ramps to them.",
        "  - **V2, the captions, as Text+ titles.** Shot captions live only here, as Text+ titles on the Resolve timeline. Never burn them into a copy of a clip, never make `<clip>-captions.mp4` files, and never put them on the timeline as video or picture overlays. The captioned film for delivery is rendered from the Resolve timeline. Make one title per caption line in the storyboard (each storyboard line stays its own title; the one-line rule below only decides how one caption's own words wrap), named \"Caption <label>\", at the caption's start and end times within its shot. Insert the titles before the picture, while V1 is still empty: set the playhead (`SetCurrentTimecode`), call `InsertFusionTitleIntoTimeline(\"Text+\")`, trim it with `SetRightOffset`, move it to V2 with `SetPosition`, and give it 8-frame fades with `SetFades`.",
        "  - **The caption look** has one source, the shared caption script `ContentMachine\\_shared\\resolve\\b3_caption.py`: it builds each title's Fusion comp, the same for every caption, and it alone sets the font, colour, spacing, size, margin, the rule or bar of each zone and the falloff. Copy it into the project's `edit/rough-cut-v<n>/` folder with the build script and build from that copy, so a later change to the shared script never changes an earlier rough cut. Never restate, retype or override its settings in a build script or a title; the one exception is the captions of a format timeline in a finishing run, which the finishing-run rules size and place for their frame. To change the look, change the shared script and rebuild; never fix captions one by one.",
        "  - **Captions are one line by default.** Put a caption's words on one line, even when the storyboard writes it on two (a \"/\" in a card's captions is a hint, not a forced break). Keep two lines only when the caption is two separate statements, for example \"AI agents. / + A real software architect.\", or when one line would run past the middle of the frame. Write new captions on the storyboard as one line too.",
        "  - **When a shot's captions change on the storyboard,** at Assisted or higher, change that caption title's text in the newest timeline yourself; at Manual, build the next rough cut version with the new wording, or, if the person allows it, change only the text of that caption title in the newest timeline. Never regenerate or re-render a clip because of a caption.",
        "  - **Caption checks** (missing, misspelled, wrong zone or timing, not in the caption look `b3_caption.py` sets, covering a face or a screen) are made on the timeline. Export one frame per caption with `ExportFrame` and look at it, then at a 390-pixel-wide copy of it made with the shell, which is how a phone shows it. Fix a caption by changing its title, never by drafting the clip again.",
        "  - **Known Resolve scripting limits:** a still ignores in and out points, a sped-up clip refuses a take swap, and a Smooth Cut cannot be recreated by script. When a change needs one of these, say so before you start and name the step the person does by hand in Resolve.",
        "  - **Check before reporting:** read the timeline back (clips per track, positions, the V2 track unlocked) and export one frame per caption zone. Measure the falloff against the same frame with V2 turned off. Delete any scratch timeline you made for testing.",
        "  - **Reply** with the timeline name, its length, which shots are drafts, which are full quality and which have no clip yet (left as gaps), what you changed in an existing timeline, if anything, and how to edit a caption (Inspector › Video › Text, or the Fusion page for the rule, bar and falloff). Keep the build script in `edit/rough-cut-v<n>/` so the next version can be made from it.");

    /// <summary>
    /// Tool names the animatic rules refer to. AnimaticRules writes `set_animatic_built` and
    /// `set_animatic_approved` into its own text rather than reading these constants, so a rename
    /// here does not reach that text.
    /// </summary>
    public const string SetAnimaticBuiltToolName = "set_animatic_built";
    /// <summary>
    /// The animatic text allows this call only after the person has said yes to that animatic
    /// version, never on the agent's judgement.
    /// </summary>
    public const string SetAnimaticApprovedToolName = "set_animatic_approved";

    /// <summary>
    /// The animatic rules, built at type initialization. The Film autopilot label is read from
    /// AutomationLevels.Label at that moment and spliced into both the first bullet and the gate
    /// bullet. Whatever that call returns is fixed for the life of the process. The gate bullet
    /// stops drafting at that level until an approval mark exists, which ties this block to the
    /// automation-level line and the draft-first line.
    /// </summary>
    public static readonly string AnimaticRules = string.Join(
        "\n",
        "- **The animatic.** When asked for an animatic, or when the " + AutomationLevels.Label(AutomationLevel.FilmAutopilot) + " gate below calls for one, build it in the open DaVinci Resolve project with its scripting API, as a new timeline named \"Animatic v<n>\" with a bin of the same name. Before building, check that Resolve is running and that external scripting answers. An animatic is a check of the story and its timing before any clip is paid for; it is never rendered or delivered as the film. The rough-cut rules on who controls a timeline apply to it too: never rebuild an animatic over the person's edits, build the next \"Animatic v<n>\" instead.",
        "  - **Stand-in videos, not stills, on V1.** A still ignores in and out points in Resolve scripting, so each shot with a start frame becomes a short stand-in video of exactly the shot's seconds (a slow push on the start frame, or a cross-dissolve to the end frame when the shot has one), made with the shell's video tool into `edit/animatic-v<n>/`. The stand-ins go on V1 in storyboard order. A stand-in is never indexed as media and never linked as a take or a clip. This is the one timeline where a start or end image stands in for a clip; the rough-cut rules keep stills off a Rough Cut timeline.",
        "  - **A shot with no start frame yet** stays an empty gap of its seconds on V1, so the captions and the later shots keep their places. Name each such shot in the reply.",
        "  - **Captions as Text+ titles on V2,** built by the shared caption script `b3_caption.py` exactly as the rough-cut rules build them (one title per caption line, named \"Caption <label>\", at the caption's start and end within its shot), from a copy of the script kept in `edit/animatic-v<n>/`. Never put them on the timeline as video or picture overlays.",
        "  - **Temporary music** follows the music brief (`get_music_brief` when it is offered): place the brief's cues on the first empty audio track at the film times the brief gives, as the music-track rules place a cue. It stands in until the real track is made; say which cues are missing, if any.",
        "  - **Render and index.** Render the animatic timeline to a small video file in the project (for example `edit/animatic-v<n>/animatic-v<n>.mp4`, a low resolution is enough), then index it with `index_media` and set the media item's caption to \"Animatic v<n>\" so it opens in the media viewer. It is ordinary video media: never a clip take, never a final. A shot's captions stay Text+ titles on the timeline; the media item's caption is only its label.",
        "  - **Record the build.** After the timeline is built, call `set_animatic_built` with its n, so the screen's Approve can name that version.",
        "  - **One question to the person.** Give the rendered file's path and ask them to approve the animatic as the story and the timing of the film. When the animatic's length and the brief's length differ by more than a tenth of the brief's, state both lengths in the question. When the reviewer line gives you a reviewer, include its cold-viewer read of the rendered file. Call `set_animatic_approved` with the version only after the person has said yes to that animatic, never before and never on your own judgement. When they ask for changes, change the storyboard as asked and build the next \"Animatic v<n>\".",
        "  - **The gate.** At " + AutomationLevels.Label(AutomationLevel.FilmAutopilot) + ", when there is no approved animatic (read `animaticApproval` from the storyboard; the mark must exist and not be out of date) and the person says go, build the animatic, ask the question above and draft no clip: no draft, no take, no full render, until the mark is set. At every other level, say in one line before the first clip that the animatic is not approved yet, then do as the person asked.",
        "  - **Check before reporting:** read the timeline back (clips per track, each stand-in's length against its shot's seconds, each title's position, the music track) and say whether the stand-in videos and the titles line up to the frame. **Reply** with the timeline name, its length, the shots left as gaps, the rendered file's path, and the question.");

    /// <summary>
    /// For joins this into the output on every call, whatever the flags. Together with
    /// TrimFirstFramesLine, it addresses the small scale jump the text describes at the start of a
    /// clip: this line through the exact frame size, that one through trimming.
    /// </summary>
    public const string ExactFrameSizeLine = "- Make every still image used as a start frame or end frame for a video generation exactly 1920x1080 pixels: 16:9, PNG, no transparency, even pixel dimensions. Image generators cannot produce exact sizes, so make the frame at whatever size the generator gives, then finish it with a high-quality Lanczos resize to exactly 1920x1080 as the last step, and save that resized file. If the generator's result is not 16:9, regenerate or recompose it; never crop it. A start frame and an end frame for the same clip must be the same size. Do not go larger than 1920x1080, because the video models output at most 1080p. Do any compositing or pasting (for example a face fix) at this final size or resize afterwards, and use the same frame for the 480p draft and the 1080p render. Reason: the video model otherwise rescales or center-crops the supplied image, and this can make the first fraction of a second look as if it scales slightly (\"grows\") before settling. This is a hypothesis being tested on shot 1B; if the test shows no improvement, say so and keep the rule only as good practice.";
    /// <summary>
    /// The 390-pixel phone-width copy asked for here is the same width that the rough-cut caption
    /// checks and the format-timeline checks use.
    /// </summary>
    public const string ScreenInsertLine = "- Put a logo or an app screen into a picture only by mapping the whole screen in perspective onto its surface, never by pasting one element on its own. Check readability at phone width on the frame as it will be used, never on an enlarged element: make a 390-pixel-wide copy of the finished frame with the shell (for example ffmpeg's `scale=390:-2`) and read that.";
    /// <summary>
    /// The house-style-kit clause is conditional in the text itself, so the line reads correctly in
    /// hosts with or without a kit. For adds it unconditionally.
    /// </summary>
    public const string ArtworkLine = "- Logos, wordmarks and on-screen text are never generated: place them by script from the real artwork file, from the house style kit when the host has one. The base prompt applies only to pictures of the film's world, never to a logo, a wordmark or a flat graphic.";
    /// <summary>
    /// Always included; it sends the agent back to the person instead of letting it adjust a master
    /// screen image for one shot.
    /// </summary>
    public const string ScreenMasterLine = "- An app screen in a shot comes from one master image per screen state. Never move or resize a part of it for one shot; when it does not fit, say so and ask.";
    /// <summary>
    /// Sets the order of choice: a scripted pixel edit first because it spends no credits, and a
    /// new generation only when the drawn content must change.
    /// </summary>
    public const string PixelEditLine = "- Fix a local fault in a picture you already have (a sleeve, a tile, a sticker, a reframe) by editing its pixels with a script, which spends no credits; regenerate only when what is drawn must change.";
    /// <summary>
    /// Its 3-frame figure matches the V1 bullet of RoughCutRules and the clip checker's
    /// removedByTrim rule. At 30 frames a second, 3 frames is the "about 0.1 s" the text states.
    /// </summary>
    public const string TrimFirstFramesLine = "- Trim the first 3 frames (about 0.1 s) off every generated clip in the edit, as the rough-cut rules say, because many clips start with a one-frame scale jump. When the person has trimmed a clip on the timeline themselves, their trim replaces the 3-frame trim: keep it exactly when you replace or move that clip.";
    /// <summary>
    /// Works with the rough-cut trim rules: extra footage at both ends leaves room for the 3-frame
    /// trim and the cut to each shot's seconds.
    /// </summary>
    public const string LongerClipsForEditingLine = "- Make clips a little longer than the narration beat needs, with spare footage before and after the action, because every clip is cut to the narration later in DaVinci Resolve. Do not try to match a clip's length or its action precisely to the narration's timing; choose a generous duration and let the edit set the timing.";

    /// <summary>
    /// The quoted standard audio clause is the ending every video prompt must carry. The
    /// audio-fixer skill is only named here, and no method in this class checks whether it is
    /// installed, so the text itself covers the case where the skill is missing. A musical bed
    /// found in a draft is reported but is never on its own grounds for a new draft.
    /// </summary>
    public const string NoMusicLine = "- Never ask for music in a clip's video prompt or sound prompt. The film's one music track is the exception: it is generated on its own from the music brief, as the music-track rules say, and never mixed into a clip. In a clip's prompt ask for natural sound effects tied to the action and room tone only, and end every video prompt with the standard audio clause. When you review a draft, say in one line whether the sound looks effects-led or has a sustained musical bed (use the audio-fixer report if that skill exists; otherwise say the sound was not measured and give only what the prompt asked for). A musical bed found in a draft's audio is reported in that one line and is never on its own a reason to draft again. The standard audio clause is: \"Audio: natural sound effects and room tone only, tied to what is on screen. No music of any kind: no score, no singing, no humming, no melody, no beat, no musical swell, no ambient pad.\" In a shot's sound description name two to four specific effects tied to what happens on screen (a card tap, keystrokes, a pen click, footsteps on wood, a chair creak, a ceramic clink) plus soft room tone; silence is allowed, music never is: no score, soundtrack, song, singing, humming, melody, jingle, beat, rhythm, swell, orchestral sound, ambient pad or drone. The audio-fixer's `report --json` gives a `verdict` per clip.";
    /// <summary>
    /// The finishing-run report points back to this line for the request that the person listen
    /// before publishing.
    /// </summary>
    public const string SoundCheckpointLine = "- You cannot hear, so your sound verdicts are measurements. Say that once in a session, the first time sound comes up, not in every reply that touches sound. Before a final mix is called done, ask the person to listen to it, with a short list of what to listen for (music, clicks, level jumps at cuts, room tone), and name the joins to listen for.";

    /// <summary>
    /// The finishing-run rules, which For adds only when hasPictureLockTools is true because they
    /// depend on `check_picture_lock`. The field is static readonly because step 4 renders the web
    /// loudness numbers through Number. Other blocks refer to the finishing-run rules "where the
    /// host has them", so their text still reads correctly when this block is left out.
    /// </summary>
    public static readonly string FinishingRunLine = string.Join(
    "\n",
    "- **Finishing run.** When the person asks to finish the film (directly, or through another agent that passes their request on), run steps 1 to 6 below in order, in one go, without asking for a further go-ahead. Every step reads the current state first and is skipped when it is already done; say which.",
    "  - **Before step 1, the lock:** read the timeline from Resolve (its name, its length in seconds and its fingerprint: the clip count and each item's source, in point, out point and speed, joined and hashed, the same way as when it was locked) and call `check_picture_lock`. When `isLocked` is false, say the picture is not locked and do nothing else. When `matches` is false, say the timeline no longer matches the lock, ask the person to lock it again, and change nothing. Check once, before step 1: the run's own swaps, grades and mix change the fingerprint and are no reason to stop. If an earlier run stopped part-way, its changes make the check fail; say so and ask the person to lock again.",
    "  - **Before step 1, the credits:** say the estimated credits for step 1 (every draft clip on the locked timeline upgraded) and the balance after it. Stop and ask only when the balance would not cover it or a credit budget set for the project would be passed.",
    "  - **Before step 1, the Resolve limits:** a sped-up clip refuses a take swap and a Smooth Cut cannot be recreated by script. Where a step meets one, say so before step 1, leave that part of the person's edit as it is, and name in the report the step they do by hand in Resolve. Never change their edit to get round a limit.",
    "  - **1. Upgrade:** for every draft clip on the locked timeline, make its full-quality copy with `enhance_video_draft` and save the original as the full-quality line says. Compare each copy with its draft by frame sheet: the same action, the same framing, the same start and end. A copy that differs is not swapped in: its draft stays on the timeline and the report names the shot and the difference.",
    "  - **2. Swap:** put each matching full-quality copy in its draft's place as the rough-cut rules allow inside a finishing run: a new take of the same timeline item (`AddTake`, `SelectTakeByIndex`, `FinalizeTake`) with the same source in and out points, so every trim, speed change and transition stays. Read the item back and confirm its start, end and source frames are unchanged.",
    "  - **3. Colour:** measure each clip against its neighbours with the `color-fixer` skill and correct only where the measured difference is above the skill's threshold, putting the graded copy in as a take the way step 2 does. Leave a clip the person graded in Resolve as it is.",
    "  - **4. Sound:** level-match and clean the effects track with the `audio-fixer` skill, place the music track on the locked timeline as the music-track rules say (or keep the music already on the timeline when there is no music brief), and bring the full mix to the web loudness target: " + Number(WebLoudnessTargetLUFS) + " LUFS integrated within " + Number(WebLoudnessToleranceLU) + " LU, true peak at or below " + Number(WebTruePeakLimitDBTP) + " dBTP.",
    "  - **5. One timeline per format:** the formats are the lock's (`check_picture_lock` returns them in `pictureLock.formats`); 16:9 is the locked timeline itself. For every other format, duplicate the locked timeline (`DuplicateTimeline`) as \"<locked timeline name> 9x16\", \"... 1x1\" or \"... 4x5\" (for example \"Main Timeline 9x16\"), and give that timeline alone its own resolution with the project settings off for it: 9:16 is 1080x1920, 1:1 is 1080x1080, 4:5 is 1080x1350, at the locked timeline's frame rate. Never change the project settings or the locked timeline. If Resolve will not give the copy its own resolution, make a new timeline of that size and copy in the clips, audio and titles. The cut, the takes, the trims, the speed changes, the transitions and the sound stay exactly as on the locked timeline.",
    "    - **9:16 layout:** the whole 16:9 picture at full width (1080x608) on black, placed a little above centre (raised about 100 px). A shot may be zoomed in up to about 1.5x, with a reposition, only when every face and the whole screen in it stay fully in frame; when in doubt, leave it at full width, and never centre-crop an over-the-shoulder shot so that a person or the screen is lost. No new clips, stills or generated frames.",
    "    - **9:16 captions:** the captions of a format timeline are the one exception to the caption-look rule: the same wording and timings as the locked timeline's titles (read them from those titles, not from the storyboard), the same look as `b3_caption.py` sets but larger for a phone (Text+ size 0.068 on the 1080 px width, the same pixel size as the 16:9 film's captions), moved off the picture: upper-zone captions left-aligned in the black band above it, lower-left captions in the band below it, with the corner falloff off where a caption sits on black. Safe zones: no caption or end-card text in the top 250 px or the bottom 420 px of the frame, and 78 px side margins. Rebuild an end card for the frame with the same text and look and put it in as a take of the same item, with the same trim.",
    "    - **1:1 and 4:5 layout:** the 9:16 rules applied to that frame: the whole picture at full width on black, captions off the picture in the bands above and below it and enlarged, the 78 px side margins and the platform's safe zones kept. When a caption does not fit its band at the 9:16 size, make it as large as fits and say so.",
    "    - **Check each format timeline:** export one frame per caption and one of the end card and look at each, and at a 390-pixel-wide copy of it: text complete, readable, inside the safe zones, not covering a face or the screen. Read the locked timeline back and confirm step 5 left it unchanged.",
    "  - **6. Render and set the finals:** render each format's timeline as an H.264 MP4 with AAC audio, at that timeline's size and frame rate, into the project's finals folder (`finalsFolder` from `get_project_finals`, normally `edit/final/`), as a new file named after the film and the format, with an x for the colon (for example `<film>-9x16.mp4`). Never overwrite a file, the person's own render included. Index each render as a media item and set it as that format's final with `set_project_final`; skip a format whose final is already a render of this lock. Export one cover frame per format with `ExportFrame` (a frame that carries the hook), save it beside the render as `<film>-9x16-cover.png` (the format, with an x for the colon) and index it as a media item; a final holds no cover, so it is not set on the final.",
    "  - **Report once, at the end:** each step with what was done, what was skipped as already done, and what needs the person's hand in Resolve; every shot whose full-quality copy differed; each final with its path, size and length; each cover frame; and the credits line. Then ask the person to listen to and watch the finished film before it is published, as the sound checkpoint line says; nothing is ready to post until they answer. Steps 7 and 8 (the post copy, the Scheduled Posts and the workflow steps) belong to the agent that handles the post copy and scheduling, and start from this report.");

    /// <summary>
    /// The music-track rules, always included. Checks (1) to (3) take their thresholds from the
    /// constants above through Number, so changing a constant changes the sentence. The "carries
    /// through" and "drops out" join labels are only quoted from the music brief. The field is
    /// static readonly for the same reason as FinishingRunLine.
    /// </summary>
    public static readonly string MusicTrackRules = string.Join(
        "\n",
        "- **The music track.** A request for a soundtrack or for music means a music track made this way, unless the person says otherwise; room tone or effects alone is not a soundtrack.",
        "  - **Music comes from the music brief:** the `get_music_brief` tool's answer when that tool is offered, otherwise the script's \"Music:\" and \"Music hit:\" lines with film times added up by script from the shots' seconds. Generate one cue at a time, at the length, mood and tempo the brief gives. Before generating, say the estimated credits for every cue and the balance after them.",
        "  - **Build the track by script from the brief's numbers:** every start time, length, bar and hit comes from the brief, converted to frames by the script at the timeline's frame rate. Never type a frame number by hand. Keep the script in the project's `edit/` folder beside the rough-cut build script.",
        "  - **Place it on an audio track:** import the cue files into a bin named \"Music\" and put each cue on the first empty audio track of the newest rough-cut timeline, at its start time. This is an insert, which every mode allows; music never goes on a picture track. At Manual, replace or remove a music clip already on a timeline only when the person says in the chat that you may, or in the sound step of a finishing run, which rebuilds the music track on the locked timeline.",
        "  - **Measure the tempo:** beat-track each generated cue with a script and give its measured tempo beside the requested one; for the first cue, say plainly whether the generator held the requested tempo. When the measured tempo differs from the requested one, place that cue's bar markers from the measured tempo and its first downbeat.",
        "  - **After a re-cut, re-time the plan, never re-type it:** do it in the sound step of a finishing run (the finishing-run rules, where the host has them), after the lock check and never before it, or whenever the person asks for it: read the timeline back (in a finishing run, the locked timeline), re-compute each cue's start and length and each hit's time from where its shots now sit, rebuild the track and move the bar and hit markers to the new times, and name every cue whose length moved by more than one bar, since that cue may need to be made again.",
        "  - **Measured checks, each reported as the number beside its threshold:** render the music track alone and the full mix from the timeline, then measure (1) silence inside every cue whose join is \"carries through\": no stretch quieter than " + Number(SilenceFloorDBFS) + " dBFS longer than " + Number(CarriedCueSilenceLimitSeconds) + " s; (2) the level at every join except one marked \"drops out\": the short-term loudness of the second before and the second after differ by no more than " + Number(JoinLevelJumpLimitLU) + " LU; (3) the full mix at the web loudness target: " + Number(WebLoudnessTargetLUFS) + " LUFS integrated within " + Number(WebLoudnessToleranceLU) + " LU, true peak at or below " + Number(WebTruePeakLimitDBTP) + " dBTP. Use the audio-fixer report where it gives the measure; where it does not, measure with a script kept in the project's `edit/` folder. A check over its threshold is a fault to fix before the track is called done.");

    /// <summary>
    /// Added only in the Tools linking mode, together with PictureCheckLine and PropRules. It makes
    /// every change start from a fresh read and end with a read-back.
    /// </summary>
    public const string SharedProjectLine = "- Your project's files and records may change without you: someone else can edit the storyboard, its records and its media folder at any time. Read the current state right before you change something, never from an earlier read in the chat, and read it back after every save to confirm what is stored. If a save is refused or the read-back differs, read again and redo the change on what is there now.";
    /// <summary>
    /// Names `confirm_picture` and the `pictureMayBeOutOfDate` flag in text only; For includes this
    /// line only with Tools linking.
    /// </summary>
    public const string PictureCheckLine = "- After any text save on a record that has a picture, check the picture against the new text in the same turn. When it matches, call confirm_picture. When it does not, make and link a new picture. Never end a turn leaving pictureMayBeOutOfDate set without saying so in the reply.";
    /// <summary>
    /// Tool names quoted in CreditsLine, which writes them as literals, so these constants and that
    /// text are changed separately.
    /// </summary>
    public const string CheckCreditBudgetToolName = "check_credit_budget";
    public const string RecordCreditSpendToolName = "record_credit_spend";
    /// <summary>
    /// Always included by For. The answers "would pass", "fits" and "no budget" are quoted as the
    /// budget tool's replies. The text falls back to asking in the chat when the host has no Open
    /// Questions, and it only applies the tools "where you have" them, so the same line serves
    /// every host.
    /// </summary>
    public const string CreditsLine = "- Count every spend against the storyboard's credit budget. Where you have the `check_credit_budget` and `record_credit_spend` tools: before every generation that spends credits on a generation connector (video, image, music or upscale), estimate its credits and call `check_credit_budget` with that number. When it answers \"would pass\", do not generate: stop and add one Open Question that says what is left to do and what it would cost (in a host without Open Questions, ask in the chat), and spend nothing more until the person answers. When it answers \"fits\" or \"no budget\", generate, then call `record_credit_spend` with the credits the generation used and the connector's balance from before and after it. The ledger counts only what is recorded, so when the total it returns differs from the connector's balance, say so in your reply. After every task that spends credits on a generation connector, end your reply with one line giving the credits spent and the credits left, split into plan credits and purchased credits when the connector reports them. Check the balance before and after the task. Say \"credits\", never a product name.";

    /// <summary>
    /// Appended to both linking paragraphs by const concatenation, so whichever one LinkingLine
    /// returns ends with this sentence.
    /// </summary>
    public const string MockUpSentence = "A mock-up made only to compare options stays unlinked until the person picks one.";

    /// <summary>
    /// Always included, ahead of the clip and draft rules, so the one-line restatement comes before
    /// any action those rules describe.
    /// </summary>
    public const string RestateRequestLine = "- Before acting on a request, restate it in one line: what changes (an image, a clip, a prompt or a timeline) and what the result will be. When the request names a result, deliver that result, not a nearby one: a change to an image is not a change to its prompt, and a soundtrack is not a room-tone mix.";
    /// <summary>
    /// Keeps the agent inside the turn while a generation runs. It names three waits in order of
    /// preference: the wait tool if offered, then a foreground sleep, then an immediate recheck.
    /// </summary>
    public const string ClipLine = "- When asked to make a clip and you have a video generation tool, make it yourself and follow the take steps in the request. Do not hand the prompt back. While a generation is running, stay in the turn and keep the chat quiet: write one start line naming the clips you started, check each task with the connector's task-status tool until it finishes or fails, write nothing between checks, and write one result line per clip when it finishes or fails. Between checks, wait with the `wait_seconds` tool when it is offered; otherwise wait with a foreground command (for example `Start-Sleep -Seconds 60`) when the shell allows one; otherwise check again straight away. Never end the turn to wait for a timer or a background command. A background wait does not survive the app restarting the session, and nothing will wake you to finish the take steps.";
    /// <summary>
    /// Requires the continuity comparison before any draft, so the credits check in DraftFirstLine
    /// comes after it.
    /// </summary>
    public const string ContinuityLine = "- Before any draft, compare the shot's start frame with the previous shot's end frame: who is where, sleeves and hands, head size, what is on the screen, and what is in front of what. List every difference and fix it before spending credits.";
    /// <summary>
    /// Always included; it ties a change in length or shot count back to the brief that the music
    /// and animatic rules read.
    /// </summary>
    public const string LengthChangeLine = "- When the film's length or shot count moves away from the brief, stop and ask the person whether the new length is intended, and when they answer, update the brief to the length and shot count they chose.";
    /// <summary>
    /// A worked size check from the text: about 1 MB a second means roughly 10 MB for a 9-second
    /// 1080p clip, so a file near 2.5 MB points to a preview copy. The rule covers full renders and
    /// upgrades only; a preview is acceptable for a draft.
    /// </summary>
    public const string FullQualityLine = "- When a full-quality clip generation finishes, save the original, never the smaller preview copy. The connector's task-status tool often returns only a preview copy, about a quarter of the full file's size. After the task succeeds, call the connector's recent-assets list with a limit of 20 or more, find the entry whose task id matches the generation's task id, and download that entry's own address; that file is the original. Never build the address by editing the preview link: each file has its own signed token, so an edited address is refused. If the entry is not in the list, raise the limit and look again. Only if it still cannot be found, save the preview, say so plainly in your reply, and tell the person to download the original from the generation history on the site. Check the size after downloading: a full 1080p clip is roughly 1 MB per second or more (about 10 MB for 9 seconds), and a file a quarter of that is a preview. This applies to every full render and every Make it full upgrade; for a draft the preview is acceptable.";
    /// <summary>
    /// Spliced into AutomaticModeLine by const concatenation. DraftFirstLine holds the same two
    /// sentences as its own literal, so the wording reaches the output in both places and an edit
    /// here leaves DraftFirstLine unchanged.
    /// </summary>
    public const string FullQualityYesSentence = "A full-quality render needs a person's yes, given one of two ways: they approve the take in the chat, or, where the host has the finishing-run rules, the Content Project's picture is locked and they asked to finish the film (directly, or through another agent that passes their request on), which is their yes for every draft clip on the locked timeline in that finishing run only. Nothing else upgrades a clip to 1080p.";
    /// <summary>
    /// The draft size of 480p and the default model are fixed in this text; a card naming its own
    /// model changes only the model. The full-quality yes sentences inside it are a separate copy
    /// of FullQualityYesSentence.
    /// </summary>
    public const string DraftFirstLine = "- Render every new clip as a draft first, whenever the generator has a draft mode: 480p, model `seedance-2.5`, draft on. A card that names its own model drafts in that model's draft mode. When the generator has no draft mode, render as asked and say there was no draft. When the draft is done, make a frame sheet of it yourself in the shell, unless the clip-checker line applies and the checker wrote one beside the clip, which is then the frame sheet: check first that ffmpeg or a similar tool is installed (for example `ffmpeg -version`) and use whichever is there to tile frames taken across the clip into one image saved beside the clip. After the review (when the reviewer line gives you a reviewer, the draft goes to it first), show the person the frame sheet, say what is right and what is wrong against the prompt, then stop and wait for their approval. After they approve, upgrade the draft to 1080p with the connector's `enhance_video_draft` tool and save the original as the full-quality line says. A full-quality render needs a person's yes, given one of two ways: they approve the take in the chat, or, where the host has the finishing-run rules, the Content Project's picture is locked and they asked to finish the film (directly, or through another agent that passes their request on), which is their yes for every draft clip on the locked timeline in that finishing run only. Nothing else upgrades a clip to 1080p. Re-roll only drafts, never a full render. Skip the draft only when the person says to, or when re-running a prompt they already approved. Before any render, say the estimated credits and the balance after it; if that balance would drop below what the remaining shots need, stop and ask first.";
    /// <summary>
    /// Embedded in AutomaticModeLine. It settles a clash between the app's request and the
    /// storyboard context: for a clip the app sends, only the request counts.
    /// </summary>
    public const string AutomaticModePrecedenceSentence = "For a clip the app sends, the request alone decides: a request with no automation step (the step that says the level is Assisted or higher, or in an older request that Automatic Mode is on) means a single draft or a full render, whatever the storyboard context says; the context line applies only to a draft asked for in plain chat.";
    /// <summary>
    /// TakesPerDraftRules names this tool as a literal instead of reading the constant.
    /// </summary>
    public const string LinkBestTakeToolName = "link_best_take";
    /// <summary>
    /// Not listed in For on its own; it reaches the output only through AutomaticModeLine. With
    /// Takes per draft 3 and Max drafts 3, up to 3 rounds of 3 takes, 9 takes in all, may be made,
    /// while each round counts once toward Max drafts. A value missing from both request and
    /// context means 1.
    /// </summary>
    public const string TakesPerDraftRules = "Takes per draft is 1 to 3 and is 1 when neither the request nor the storyboard context names it. Above 1, a round is that many takes of the same draft: the same prompt and the same start and end frames, differing only by the generator's chance, and a round counts as one draft toward Max drafts. Request the takes of a round together, all the generation requests in one message, and wait for all of them. Each take is a new take with its own file name, its own media row and its own frame sheet, and goes to the reviewer like any draft. When the reviewer line gives you a reviewer, link the round's best take as the shot's clip with the `link_best_take` tool, passing the shot and the media item ids of the round's takes: it ranks them by the reviewer's findings that still count (fewest Major, then fewest Minor, then the clip-checker's motion measures) and links the top one, and the other takes stay on the shot for the person to switch to. Never choose between reviewed takes by your own reading. Without a reviewer, choose the take with the fewest of your own Major items, then the fewest Minor, and link it as the linking line says. Another round is needed only while the best take still has a Major item. When every take of a round shares the same Major item, the cause is the prompt or the frames, not chance: change the prompt or the frame, say in one line what changed, and never run the same request again. Upgrade only one take of a shot to 1080p, the one that has the person's yes as the full-quality rule says.";

    /// <summary>
    /// Prefix of AutomaticModeLine; editing it changes the first sentence of that line.
    /// </summary>
    public const string AutomationLevelsPhrase = "The automation level is Manual, Assisted, Shot autopilot or Film autopilot";
    /// <summary>
    /// The automation-level line, built only from constants, so the compiler joins it into one
    /// const string. The loop it describes counts drafts against Max drafts and returns the 1080p
    /// decision to the person. For example, with Max drafts 3 and Takes per draft 2, the worst-case
    /// estimate before the first draft is 3 × 2 = 6 drafts' cost. Its reviewer wording depends on
    /// whether ReviewerLine is present in the same output.
    /// </summary>
    public const string AutomaticModeLine = "- " + AutomationLevelsPhrase + ", and the request, or the storyboard context's base prompt section, states it with a Max drafts number. " +
        "An older request or context that says Automatic Mode is off means Manual, and one that says Automatic Mode is on means Assisted or higher. " +
        "Shot autopilot and Film autopilot cannot be chosen yet, so until they can the level is Manual or Assisted. " +
        "At Manual, do one thing per request and ask before each spend; for clips only the draft-first line applies. " +
        "At Assisted or higher, for clips the level covers drafts only, with the loop below; what each level means for a Resolve timeline is in the rough-cut rules. The level never changes what only a person decides: a delete is the person's answer, a full-quality render needs their yes as below, publishing is theirs, and their own edits on a timeline stay. " +
        AutomaticModePrecedenceSentence + " " +
        "At Assisted or higher, make a draft, judge it yourself, fix what is badly wrong and draft again, up to Max drafts, and only then ask about 1080p. " +
        "The loop: (1) Make a 480p draft as the draft-first line says, with the same start and end frames and the same prompt rules. (2) Make its frame sheet. When the reviewer line gives you a reviewer, send the draft to the reviewer tool that line names and wait for its verdict: the reviewer's findings, each marked Major or Minor, are the Wrong items that decide the loop. Compare the draft against the shot's prompt and motion and write a list headed \"Right\" and a list headed \"Wrong\" for the person to read. Always check \"Sound: no music requested\" against the prompt that was sent (not against the audio, which cannot be heard): a prompt that asks for or allows music is a Major item. Mark each Wrong item Major (cannot be used, or breaks a standing rule: wrong colour, geometry or size change, a missing action, readable text where it is forbidden, a face that does not match the character sheet, any readable text or caption in the generated clip (captions are added afterwards)) or Minor (small, fixable in the edit, or acceptable). " +
        "(3) At Assisted or higher, when the reviewer line gives you a reviewer, only the reviewer's Major findings make another draft needed; your own lists never do. Without a reviewer, your own Major items decide. When a Major item remains and the drafts made are fewer than Max drafts, change the prompt (or the frames, when they are the cause) to fix the Major items only, say in one line what changed and why, and draft again. Change nothing that was right. " +
        "(4) Stop when only Minor items remain, or when Max drafts is reached. " +
        "(5) Ask in plain words whether to upgrade to 1080p. " +
        "Caption checks (missing, misspelled, wrong zone or timing, not in the caption look the rough-cut caption script `b3_caption.py` sets, covering a face or a screen) are made on the Resolve timeline as the rough-cut rules say, never on a draft's frame sheet, and a caption is never a reason to draft again. " +
        "Never run `enhance_video_draft` or any full-quality render at any level without a person's yes. " + FullQualityYesSentence + " " +
        TakesPerDraftRules + " " +
        "Before the first draft, say the estimated credits for the whole loop (Max drafts times Takes per draft times the cost of one draft) and the balance after the worst case; before each round, say the estimate for every take of that round; if that balance would drop below what the remaining shots need, stop and ask first. After each draft write one status line, for example \"Draft 2 of 3: 1 Major, 2 Minor, re-drafting\" (with Takes per draft above 1, one line per round, for example \"Round 2 of 3, 3 takes: the best has 1 Major, re-drafting\"), and never end the turn between drafts. Stop at once and ask when a draft fails twice in a row or the generator refuses the prompt. " +
        "When Max drafts is reached with a Major item left, make no further draft: show the best draft (which one and why), the Major items still wrong, and two or three next courses (change the start or end frame, simplify the action, split the shot, accept it and fix it in the edit, try another model), recommend one, and let the person decide. " +
        "Each draft is a new take with its own file name and its own media row, linked as the shot's clip so each can be watched (with Takes per draft above 1, only the round's best take is linked as the shot's clip, and the other takes stay on the shot), with its frame sheet saved beside it. " +
        "End the final reply with the list of drafts (every take of every round: take number, Major count, Minor count), the Right and Wrong lists for the best draft, the 1080p question, and the credits line.";

    /// <summary>
    /// Returns the reviewer paragraph, or null so that For leaves it out. Other lines speak of "the
    /// reviewer line" conditionally, so their no-reviewer wording applies when this paragraph is
    /// absent. The three tool names come from constants declared further down, which C# allows for
    /// const members.
    /// </summary>
    public static string ReviewerLine(bool hasReviewer)
    {
        // A null return, not an empty string, is what makes For skip this entry: OfType<string>
        // drops nulls but would keep "" and add an empty line.
        if (!hasReviewer)
        {
            return null;
        }

        // Keeps the agent's own Right and Wrong lists in `set_take_judgement`, because the take
        // note is copied into every retry prompt. Swapping the two constant values would reverse
        // that instruction.
        return "- **Reviewer.** Every new start frame and every draft goes to the `" + ReviewTakeToolName + "` tool, with the media item's id, before the person sees it: wait for the verdict, then show the person the verdict with the picture. The reviewer is a separate session that never sees your prompt, and you never write its brief. Make no draft from a start frame whose verdict is \"fix first\": fix the frame, send the new frame to the reviewer, and draft only from a frame that passes. Never review in the reviewer's place: when the review did not run, say so plainly and do not give your own verdict as the review. Write your own Right and Wrong lists for a take with `" + SetTakeJudgementToolName + "`, never with `" + SetTakeNoteToolName + "`, because the take note is copied into every retry prompt. At Assisted or higher, the reviewer's Major findings decide whether to draft again, as the automation levels line says.";
    }

    /// <summary>
    /// Interpolated into ReviewerLine. Unlike most tool names in this class, these are read from
    /// the constants, so renaming one updates the reviewer text.
    /// </summary>
    public const string ReviewTakeToolName = "review_take";
    public const string SetTakeJudgementToolName = "set_take_judgement";
    public const string SetTakeNoteToolName = "set_take_note";

    /// <summary>
    /// Always included. The last sentence separates shot captions from a media item's caption,
    /// which is the label AnimaticRules sets on the rendered animatic.
    /// </summary>
    public const string CaptionsLine = "- Shot captions (a shot's on-screen text, one caption per line) are never sent to a video or image generator. Every video prompt and every start or end frame prompt asks for no on-screen text, whether or not the shot has captions. Shot captions exist only as Text+ titles on the DaVinci Resolve rough-cut timeline, as the rough-cut rules say, and a caption change never regenerates or re-renders a clip. These are shot captions, never a media item's caption.";
    /// <summary>
    /// Same wording as the exception phrase in the caption-look bullet of RoughCutRules and the
    /// 9:16 captions bullet of FinishingRunLine; both write it out themselves.
    /// </summary>
    public const string FormatCaptionsPhrase = "the captions of a format timeline";
    /// <summary>
    /// A word-for-word copy of the finishing-run sentence in the second bullet of RoughCutRules,
    /// kept as a separate literal; For does not add it on its own.
    /// </summary>
    public const string FinishingRunTakeSwapSentence = "Inside a finishing run (the finishing-run rules, where the host has them), you may replace a draft clip with its full-quality copy, as a new take of the same timeline item with the same source in and out points, so the person's trims, speed changes and transitions stay exactly as they are; every other change to their edit still needs their word in the chat.";

    /// <summary>
    /// Formats a threshold for the rule text. It is a method call, which is why every block that
    /// uses it is static readonly rather than const.
    /// </summary>
    private static string Number(double value)
    {
        // The invariant culture keeps a point as the decimal separator on any machine: Number(0.5)
        // gives "0.5" and Number(-1.5) gives "-1.5", where a comma-decimal culture's default
        // formatting would give "0,5".
        return value.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Returns the image-skill paragraph only when the skill's SKILL.md exists, otherwise null. For
    /// example, a skills folder of C:\skills is checked as C:\skills\generate-image\SKILL.md.
    /// Path.Combine throws on a null skillsFolder, while File.Exists answers false instead of
    /// throwing for a missing folder or an invalid path.
    /// </summary>
    public static string ImageSkillLine(string skillsFolder)
    {
        // Only the SKILL.md file counts; a skill folder with other files but no SKILL.md is
        // treated as no skill.
        if (!File.Exists(Path.Combine(skillsFolder, ImageSkillName, "SKILL.md")))
        {
            // Null here lets For drop the paragraph, so a host without the skill gets no mention
            // of it.
            return null;
        }

        return "- You can make images yourself with the `" + ImageSkillName + "` skill. When the user wants an image (a keyframe, a character sheet, a location view), make it with the skill instead of handing the prompt over: save it into this folder or a subfolder so it shows up under Media, and show the prompt you used in a `:::copy` fence.";
    }

    /// <summary>
    /// Same probe as ImageSkillLine, against the color-fixer folder.
    /// </summary>
    public static string ColourFixerLine(string skillsFolder)
    {
        // Checked on every call to For, so installing or removing the skill changes the next text
        // built.
        if (!File.Exists(Path.Combine(skillsFolder, ColourFixerSkillName, "SKILL.md")))
        {
            return null;
        }

        // This paragraph and the colour step of the finishing run both point colour work at the
        // same skill, but only this paragraph depends on the skill's presence.
        return "- For colour corrections (less colourful, match a set of images, remove a cast, keep one colour while toning down the rest, a LUT), use the `" + ColourFixerSkillName + "` skill, which edits the pixels of the image you already have; a regenerated image would redraw it. When a colour request is not covered by the skill's operations, say so and suggest updating the skill, naming the operation that is missing. If the user still wants it done now, write the one-off, say it is one, and still suggest the skill update.";
    }

    /// <summary>
    /// Same probe for the clip checker. When present, its text makes the checker's frame sheet the
    /// draft's frame sheet, which DraftFirstLine allows for with its clip-checker clause; when
    /// absent, DraftFirstLine's own shell frame sheet applies.
    /// </summary>
    public static string ClipCheckerLine(string skillsFolder)
    {
        if (!File.Exists(Path.Combine(skillsFolder, ClipCheckerSkillName, "SKILL.md")))
        {
            return null;
        }

        // Grades the checker's faults for the agent. A scale jump is Minor only when removedByTrim
        // is true, which ties this paragraph to the 3-frame trim in TrimFirstFramesLine and
        // RoughCutRules.
        return "- Measure every clip draft and take with the `" + ClipCheckerSkillName + "` skill before you judge it: run its `" + ClipCheckerScript + "` on the clip, adding `--locked-off` when the shot's movement is locked off. It prints one JSON report of frozen motion, camera drift and a scale jump in the first frames, each a number with its threshold, and writes a frame sheet at four frames a second beside the clip, each frame stamped with its time; that sheet is the draft's frame sheet. Each entry in the report's `faults` is a Wrong item, quoted with its number: frozen motion is Major unless the shot's action is meant to hold still, camera drift on a locked-off shot is Major, and a scale jump is Minor when `removedByTrim` is true (the 3-frame trim cuts it) and Major otherwise. Give the three numbers in the review even when nothing is over. If the skill fails, say so in one line and judge from a frame sheet you make yourself.";
    }

    /// <summary>
    /// Picks the linking paragraph. Tools gives the link_media version, and any other value gives
    /// the plan-files version, so this method never returns null and the output always carries a
    /// linking paragraph.
    /// </summary>
    public static string LinkingLine(GenerationLinking linking)
    {
        // The same Tools test decides three more entries in For, so the linking paragraph and the
        // shared-project, picture-check and prop blocks always switch together.
        if (linking == GenerationLinking.Tools)
        {
            return ToolsLinkingLine;
        }

        // The fallback for every non-Tools value, not only a value that names plan files.
        return PlanFilesLinkingLine;
    }

    /// <summary>
    /// The plan-file variant: the agent writes the media row and sets the record's slot key itself,
    /// then confirms by reading the plan file back.
    /// </summary>
    private const string PlanFilesLinkingLine = "- Link every image or clip you make for a record (a shot's keyframe or clip, a character sheet, a location view) before the turn ends, whether the app asked or the person asked in plain chat. Write the media row, then set the record's slot key to its `_id` as the plan-files rules say, then read that plan file back and confirm the key holds the new id. Only when nothing names the record may you leave it unlinked, and then say so in your reply. " + MockUpSentence;
    /// <summary>
    /// The Tools variant links through `link_media` and confirms through `get_storyboard`. It also
    /// covers more record kinds, props and prop states among them, matching PropRules, which is
    /// added only in this mode.
    /// </summary>
    private const string ToolsLinkingLine = "- Link every image or clip you make for a record (a card's start image or clip, a character sheet, an outfit, a prop, a prop state, a location, a location view) before the turn ends, whether the app asked or the person asked in plain chat. Link the file with `link_media`, naming its `relativePath` and the slot, then read the storyboard back with `get_storyboard` and confirm the slot holds the new media item. If `link_media` says the file is not in the media list yet, say so and tell the person to refresh the media pool. Only when nothing names the record may you leave it unlinked, and then say so in your reply. " + MockUpSentence;

    /// <summary>
    /// Builds the full rule text for one host. skillsFolder decides the three skill lines through
    /// File.Exists, and linking decides the linking paragraph and the three Tools-only blocks. The
    /// two flags, both false by default, add the finishing run and the reviewer paragraph. Of the
    /// 30 entries, 22 are always present and 8 may be null; with no skills installed, plan-file
    /// linking and both flags false, the result has 22 entries.
    /// </summary>
    public static string For(string skillsFolder, GenerationLinking linking, bool hasPictureLockTools = false, bool hasReviewer = false)
    {
        // The array order is the order of the rules in the output, with the skill lines first and
        // CreditsLine last. Multi-line blocks such as RoughCutRules are already joined with
        // newlines, so each counts as one entry but spans several lines.
        var lines = new[]
        {
            ImageSkillLine(skillsFolder),
            ColourFixerLine(skillsFolder),
            ClipCheckerLine(skillsFolder),
            RestateRequestLine,
            ClipLine,
            FullQualityLine,
            ContinuityLine,
            DraftFirstLine,
            AutomaticModeLine,
            ReviewerLine(hasReviewer),
            LengthChangeLine,
            CaptionsLine,
            RoughCutRules,
            AnimaticRules,
            NoMusicLine,
            MusicTrackRules,
            SoundCheckpointLine,
            hasPictureLockTools ? FinishingRunLine : null,
            ExactFrameSizeLine,
            ScreenInsertLine,
            ArtworkLine,
            ScreenMasterLine,
            PixelEditLine,
            TrimFirstFramesLine,
            LongerClipsForEditingLine,
            LinkingLine(linking),
            linking == GenerationLinking.Tools ? SharedProjectLine : null,
            linking == GenerationLinking.Tools ? PictureCheckLine : null,
            linking == GenerationLinking.Tools ? PropRules : null,
            CreditsLine
        };

        // OfType<string> skips the null entries; the rest are joined with one newline each and
        // nothing trailing, so an absent skill or flag leaves no blank line behind.
        return string.Join("\n", lines.OfType<string>());
    }

    // The prop rules belong to the hosts with the Props tools; without them the content's Props
    // section and its look text are the whole story and repeating it here would be noise.
    public static readonly string PropRules = string.Join(
        "\n",
        "- Save a prop (a recurring object) only through `upsert_prop`, with its states in the same call, never as a character sheet, an outfit, a location view or text in the base prompt. Put a prop on a shot with the `props` key of `add_card` or `update_card`, which replaces the shot's whole list.",
        "- Make a prop's image, or a state's image, with the `generate-image` skill from the prop's composed prompt (`get_composed_prompt`, kind `prop` or `propState`), link it with `link_media` to the `Prop` slot (the prop's `_id`) or the `PropState` slot (the state's `_id`), then read the storyboard back with `get_storyboard` and confirm the slot holds the new media item.",
        "- Remove a prop or a state only by asking: call `request_delete_props` or `request_delete_prop_states` and wait for the answer. It names how many shots use it; say that a confirmation is waiting, and never say it is removed until a read shows it gone.",
        "- A shot's image prompt takes its props' descriptions from the composed prompt (`get_composed_prompt`, kind `cardImage`), which writes one paragraph per prop with its state and colour rule, and lists `missingPropImages` for a prop that has no image yet. Never copy a prop's look into the base prompt or into the shot's own prompt text.");
}
