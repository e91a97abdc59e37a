/*
 * Turns a NextStep into the words shown to the user: a NextStepText with label, heading, reason
 * and what the step unlocks, plus one-line prompts, reuse notes and waiting lines. Of sends guide
 * steps to Guide, which finds the step in the presentation's step list and names the next open
 * one. Drawn-shot linking gets fixed wording. Every other step goes through Requirement, which
 * splits reference images, described across all shots that use them, from single-card
 * requirements. SubjectName, TitleSubject and Possessive build names such as a character with its
 * outfit or a location with its view, and the requirement paths expect step.Action to be set.
 */
using TELTATRO.FilesContext.Core.Keys;
using TELTATRO.VideoProducerContext.Core.Domain.Presentations.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Presentations.Logic;

public static class NextStepWords
{
    /// <summary>
    /// CardRequirement uses this as the reason for a clip step while the scratch read is open, in
    /// place of the card's own reason.
    /// </summary>
    public const string ClipTimingEstimate = "Seconds are an estimate until the scratch timing read.";

    //Guide steps keep their own sentence.
    public static NextStepText Of(NextStep step, Presentation presentation, Storyboard storyboard)
    {
        // Guide steps are handled here because the other overload throws for them; step.Step is
        // expected to be set for this kind.
        if (step.Kind == NextStepKind.GuideStep) return Guide(step.Step!, presentation);

        // The scratch-read state is worked out once from the presentation and passed on, so
        // callers without a presentation can call the other overload directly.
        return Of(step, storyboard, VideoProjectSteps.IsScratchReadOpen(presentation));
    }

    public static NextStepText Of(NextStep step, Storyboard storyboard, bool isScratchReadOpen)
    {
        // Any kind other than guide and drawn-shot linking is treated as a requirement, which
        // dereferences step.Action.
        return step.Kind switch
        {
            NextStepKind.GuideStep => throw new ArgumentException("A guide step's words need the presentation.", nameof(step)),
            NextStepKind.LinkDrawnShots => LinkDrawnShots(step),
            _ => Requirement(step, storyboard, isScratchReadOpen)
        };
    }

    //Join a list of shot names.
    public static string JoinShots(IEnumerable<string> shotNames)
    {
        // Materialised once so that the count and the last element come from the same sequence.
        var names = shotNames.ToList();
        // No names gives an empty string; one name is returned alone.
        if (names.Count <= 1) return string.Join(", ", names);
        // Example: A, B, C gives "A, B and C"; A, B gives "A and B".
        return string.Join(", ", names.Take(names.Count - 1)) + " and " + names[^1];
    }

    //Names the attachments a step reuses, or null when it reuses none.
    public static string ReuseNote(NextStep step, Storyboard storyboard)
    {
        // Null when the step does not reuse attachments or has no target to look up sources for.
        if (!step.ReusesCurrentAttachments || step.Target is not { } target) return null;

        // Each take source's subject is named, and subjects that match nothing are dropped;
        // Distinct makes a character used by several sources appear once.
        var names = TakeSources.Of(storyboard, target).Select(source =>
                AttachmentName(storyboard, source.SubjectID))
            .Where(name => name is not null)
            .Distinct()
            .ToList();

        // Example: names Anna and Park give "same Anna and Park"; if no subject resolves, the note
        // still says "same attachments" rather than returning null.
        return names.Count == 0 ? "same attachments" : "same " + string.Join(" and ", names);
    }

    //The name of the character or location a source image belongs to.
    private static string AttachmentName(Storyboard storyboard, Guid subjectID)
    {
        // Lookup order is character sheet id, then outfit variant id named after its owning sheet,
        // then location id; null when nothing matches.
        if (storyboard.CharacterSheets.FirstOrDefault(sheet => sheet._id == subjectID) is { } sheet)
            return sheet.Name.Trim();

        if (TakeTargets.FindVariant(storyboard, subjectID) is { } variant)
            return storyboard.CharacterSheets.First(owner => owner.Variants.Contains(variant)).Name.Trim();

        return storyboard.Locations.FirstOrDefault(location => location._id == subjectID)?.Name.Trim();
    }

    //One missing requirement in plain words, for the quick prompt. Null when there is nothing to write.
    public static string QuickPrompt(NextStep step, Storyboard storyboard)
    {
        // One fixed instruction, whatever the number of shots.
        if (step.Kind == NextStepKind.LinkDrawnShots)
            return "Plan every shot that has no characters or location yet: fill in characters, outfit, location and the start image prompt in its card file.";

        // A step without an action has no requirement to prompt for.
        if (step.Action is not { } action) return null;

        var requirement = action.Requirement;
        // Takes the first keyframe id that resolves to a card; if none resolve, the shot falls
        // back to the requirement's subject name.
        var card = step.KeyframeIDs.Select(id => storyboard.Keyframes.FirstOrDefault(other => other._id == id))
            .FirstOrDefault(other => other is not null);
        var shot = card is null ? requirement.SubjectName : card.ShotName();

        // Location views go through SubjectName so that both the location and the view are named;
        // start image prompt and start image share wording, as do video prompt and clip; unlisted
        // kinds give null.
        return requirement.Kind switch
        {
            KeyframeRequirementKind.LocationViewReferenceImage => "Write the reference image prompt for " + SubjectName(storyboard, step),
            KeyframeRequirementKind.CharacterReferenceImage or KeyframeRequirementKind.LocationReferenceImage
                => "Write the reference image prompt for " + requirement.SubjectName,
            KeyframeRequirementKind.StartImagePrompt or KeyframeRequirementKind.StartImage => "Write the start image prompt for shot " + shot,
            KeyframeRequirementKind.VideoPrompt or KeyframeRequirementKind.Clip => "Write motion, camera movement and transition for shot " + shot,
            KeyframeRequirementKind.Narration => "Write the narration for shot " + shot,
            _ => null
        };
    }

    //What to do while a step is waiting for its image.
    public static string WaitingLine(NextStep step, Storyboard storyboard)
    {
        // Only a step with a target has something to wait for.
        if (step.Target is not { } target) return null;

        // The target's SubjectID is looked up as a keyframe id; when it is not a card, the wording
        // falls back to "the shot".
        var card = storyboard.Keyframes.FirstOrDefault(other => other._id == target.SubjectID);
        var shot = card is null ? "the shot" : "shot " + card.ShotName();

        // Start image and clip targets name the shot; any other target on a step with an action
        // names its subject possessively, for example "James' image".
        var image = target.Kind switch
        {
            TakeTargetKind.StartImage => shot + "'s start image",
            TakeTargetKind.Clip => shot + "'s clip",
            _ when step.Action is not null => TitleSubject(storyboard, step, SubjectName(storyboard, step)) + " image",
            _ => "the image"
        };

        return "Waiting for " + image + ".";
    }

    /// <summary>
    /// The label counts from one: index 2 of 5 steps gives "Guide step 3 · 5 steps". Only later
    /// steps that are not done count as next, so earlier open steps are ignored.
    /// </summary>
    private static NextStepText Guide(PresentationStep step, PresentationStep[] steps, int index)
    {
        var label = $"Guide step {index + 1} · {steps.Length} steps";
        var heading = step.Title;
        var why = step.Purpose;
        var nextStep = steps.Skip(index + 1).FirstOrDefault(other => !other.IsDone);
        var unlocks = nextStep is not null ? "Then: " + nextStep.Title + "." : "This is the last open step.";
        return new NextStepText(label, heading, why, unlocks);
    }

    private static NextStepText Guide(PresentationStep step, Presentation presentation)
    {
        var steps = VideoProjectSteps.For(presentation).ToArray();

        // The step is matched by id first, then by title; if neither matches, index 0 is used and
        // the label reads as step 1.
        var index = Array.FindIndex(steps, other => other._id == step._id);
        
        if (index < 0)
            index = Array.FindIndex(steps, other => other.Title == step.Title);

        return Guide(step, steps, Math.Max(index, 0));
    }

    private static NextStepText LinkDrawnShots(NextStep step)
    {
        // Singular wording only for exactly one shot; any other count, zero included, is written
        // out.
        var count = step.KeyframeIDs.Count;
        var shots = count == 1 ? "Say who and where in the drawn shot" : $"Say who and where in the {count} drawn shots";
        return new NextStepText(
            "Drawn shots",
            shots,
            "Nothing links these shots to their characters and places yet, so the order of the steps after this one is a guess.",
            "Every character and place then shows how many shots it holds up.");
    }

    private static NextStepText Requirement(NextStep step, Storyboard storyboard, bool isScratchReadOpen)
    {
        // Action is expected to be set; Of routes only non-guide, non-linking kinds here.
        var requirement = step.Action!.Requirement;
        // Keyframe ids that do not resolve are dropped, and the order of the rest is kept.
        var cards = step.KeyframeIDs.Select(id => storyboard.Keyframes.FirstOrDefault(card => card._id == id))
            .Where(card => card is not null)
            .ToList();

        //Reference images speak of every shot that uses them; everything else is about one card.
        return requirement.Kind switch
        {
            KeyframeRequirementKind.CharacterReferenceImage or KeyframeRequirementKind.LocationReferenceImage
                or KeyframeRequirementKind.LocationViewReferenceImage => ReferenceImage(step, storyboard, cards),
            _ => CardRequirement(step, storyboard, isScratchReadOpen, cards.FirstOrDefault())
        };
    }

    //Missing a reference image. The detail names the shots using it.
    private static NextStepText ReferenceImage(NextStep step, Storyboard storyboard, List<Keyframe> cards)
    {
        var requirement = step.Action!.Requirement;
        // Both location kinds count as locations; a character-variant target gets the Outfit
        // label.
        var isLocation = requirement.Kind is KeyframeRequirementKind.LocationViewReferenceImage
            or KeyframeRequirementKind.LocationReferenceImage;
        var subject = SubjectName(storyboard, step);
        var action = "Make " + TitleSubject(storyboard, step, subject) + " reference image";

        var shots = JoinShots(cards.Select(card => card.ShotName()));
        var shotsWord = cards.Count == 1 ? "shot" : "shots";
        var label = isLocation ? "Reference image · Location" :
            step.Target?.Kind == TakeTargetKind.CharacterVariant ? "Reference image · Outfit" : "Reference image · Character";
        // Only character reasons add the ordering hint about characters coming first.
        var why = isLocation
            ? $"{subject} is in {shotsWord} {shots}."
            : $"{subject} is in {shotsWord} {shots}. Characters come before places.";

        // Cards whose only missing reference is this one, so making it completes their references.
        var alreadyReady = cards.Where(card => OnlyMissingReference(storyboard, card, requirement)).ToList();
        // Example: cards 4 and 7 give "Shots 4 and 7 have every reference they need."; with none
        // ready, all using shots are listed, as in "Anna is ready in 3 shots: 1, 2 and 5."
        var unlocks = alreadyReady.Count > 0
            ? alreadyReady.Count == 1
                ? "Shot " + alreadyReady[0].ShotName() + " has every reference it needs."
                : "Shots " + JoinShots(alreadyReady.Select(card => card.ShotName())) + " have every reference they need."
            : $"{subject} is ready in {cards.Count} {shotsWord}: {shots}.";

        return new NextStepText(label, action, why, unlocks);
    }

    //Not a reference image. One card's entry: an image prompt, a finished image, a video prompt, a file.
    private static NextStepText CardRequirement(
        NextStep step, Storyboard storyboard, bool isScratchReadOpen, Keyframe card)
    {
        var requirement = step.Action!.Requirement;
        // Without a card, the subject is the requirement's subject name and no readiness count is
        // shown.
        var subject = card is null ? requirement.SubjectName : card.ShotName();
        var readiness = card is null ? null : KeyframeRequirements.Of(storyboard, card);
        // Example: 3 of 5 requirements met gives "Shot 12 · 3 of 5 ready".
        var shot = readiness is null
            ? "Shot " + subject
            : $"Shot {subject} · {readiness.MetCount} of {readiness.Requirements.Count} ready";

        // Kinds not listed fall to "Files", worded as a recording when the card's source is a
        // screen recording.
        var (label, action) = requirement.Kind switch
        {
            KeyframeRequirementKind.StartImagePrompt => ("Start image prompt", "Write the start image prompt for shot " + subject),
            KeyframeRequirementKind.StartImage => ("Start image", "Make shot " + subject + "'s start image"),
            KeyframeRequirementKind.VideoPrompt =>
                ("Video prompt", "Write the motion and camera movement for shot " + subject),
            KeyframeRequirementKind.Clip => ("Clip", "Make shot " + subject + "'s clip"),
            KeyframeRequirementKind.Narration => ("Narration", "Write the narration for shot " + subject),
            _ => ("Files", card?.Source == KeyframeSource.ScreenRecording
                ? "Link the recording for shot " + subject
                : "Link the file for shot " + subject)
        };

        // When exactly one requirement is unmet, the text treats it as this step's and says the
        // step finishes the shot.
        var isLast = readiness is not null && readiness.Requirements.Count(other => !other.IsMet) == 1;
        var unlocks = isLast ? "Finishes shot " + subject + "." : requirement.Kind switch
        {
            KeyframeRequirementKind.StartImagePrompt => "Unlocks shot " + subject + "'s start image.",
            KeyframeRequirementKind.VideoPrompt or KeyframeRequirementKind.Clip
                => "Unlocks shot " + subject + "'s clip.",
            _ => "Moves shot " + subject + " closer to done."
        };

        //A clip's seconds are only an estimate while the scratch timing read is open.
        var why = requirement.Kind == KeyframeRequirementKind.Clip && isScratchReadOpen
            ? ClipTimingEstimate
            : card?.Why.Trim() is { Length: > 0 } line ? line : requirement.ToMeet;
        // The label joins the kind and the shot, for example "Clip · Shot 12 · 3 of 5 ready".
        // Outside the scratch-read clip case, the reason is the card's trimmed Why when it is
        // non-empty, otherwise the requirement's ToMeet.
        return new NextStepText(label + " · " + shot, action, why, unlocks);
    }

    //Whether the card misses no reference image other than the one the step asks for.
    private static bool OnlyMissingReference(Storyboard storyboard, Keyframe card, KeyframeRequirement reference)
    {
        // Only unmet reference-image requirements are checked, and each must match this
        // reference's kind and subject id. All is true when none are unmet.
        return KeyframeRequirements.Of(storyboard, card)
            .Requirements.Where(other => !other.IsMet && other.Kind is KeyframeRequirementKind.CharacterReferenceImage
                or KeyframeRequirementKind.LocationReferenceImage or KeyframeRequirementKind.LocationViewReferenceImage)
            .All(other => other.Kind == reference.Kind && other.SubjectID == reference.SubjectID);
    }

    //The step's subject: a character with its outfit, a location with its view, or the requirement's subject.
    private static string SubjectName(Storyboard storyboard, NextStep step)
    {
        // A variant target gives "Owner, Outfit", for example "Anna, red coat".
        if (step.Target is { Kind: TakeTargetKind.CharacterVariant } target)
            if (TakeTargets.FindVariant(storyboard, target.SubjectID) is { } variant)
                return storyboard.CharacterSheets.First(sheet => sheet.Variants.Contains(variant)).Name.Trim()
                       + ", " + variant.Outfit.Trim();

        // A view target gives "Location, View" only when both the view and its owning location are
        // found.
        if (step.Target is { Kind: TakeTargetKind.LocationView } view)
        {
            var found = TakeTargets.FindView(storyboard, view.SubjectID);
            if (found is not null)
            {
                var owner = TakeTargets.OwnerOfView(storyboard, view.SubjectID);
                if (owner is not null) return owner.Name.Trim() + ", " + found.Name.Trim();
            }
        }

        // Fallback for other targets or failed lookups; Action must be set.
        return step.Action!.Requirement.SubjectName;
    }

    //The heading of a chosen-take step: the subject with an apostrophe and, for an outfit, the outfit.
    private static string TitleSubject(Storyboard storyboard, NextStep step, string subject)
    {
        // Non-variant targets, and variants that cannot be found, just get the possessive of the
        // given subject.
        if (step.Target is not { Kind: TakeTargetKind.CharacterVariant } target
            || TakeTargets.FindVariant(storyboard, target.SubjectID) is not { } variant)
            return Possessive(subject);

        var name = storyboard.CharacterSheets.First(sheet => sheet.Variants.Contains(variant)).Name.Trim();
        // Example: sheet "James" with outfit "suit" gives "James' suit".
        return Possessive(name) + " " + variant.Outfit.Trim();
    }

    /// <summary>
    /// Names ending in s or S take only an apostrophe: "James" gives "James'", and "Anna" gives
    /// "Anna's".
    /// </summary>
    private static string Possessive(string name) => name.EndsWith('s') || name.EndsWith('S') ? name + "'" : name + "'s";
}
