using System;
using System.Collections.Generic;
using System.Linq;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

public static class NextStepMarks
{
	/// <summary>The current mark for a storyboard-level slot, or null. Spent marks are skipped.</summary>
	public static NextStepMark Find(Storyboard storyboard, TakeTarget target) =>
		storyboard.NextStepMarks.FirstOrDefault(mark => mark.Target == target && !IsSpent(storyboard, mark));

	/// <summary>The mark for a slot, with the file name its next take is expected under filled in once it
	/// can be worked out. Spent marks for the slot are discarded first.</summary>
	public static NextStepMark Expect(Storyboard storyboard, TakeTarget target, IEnumerable<MediaItem> rows, Func<string, bool> fileExists)
	{
		NextStepMark mark = Ensure(storyboard, target);
		// An empty name means it has not been worked out yet. When Name returns null the name
		// stays empty, so a later call tries again.
		if (mark.ExpectedFileName.Length == 0)
		{
			string name = ExpectedTakeFile.Name(storyboard, target, rows, fileExists);
			if (name != null)
				mark.ExpectedFileName = name;
		}
		return mark;
	}

	/// <summary>Records when the prompt for a slot was copied and which attachments went with it.</summary>
	public static NextStepMark Copied(Storyboard storyboard, TakeTarget target, DateTimeOffset now,
	                                  IReadOnlyList<TakeSource> attachments)
	{
		NextStepMark mark = Ensure(storyboard, target);
		mark.PromptCopiedAt = now;
		mark.CopiedWith = attachments.ToList();
		return mark;
	}

	/// <summary>Sets a slot's mark aside or back. Creates the mark only when setting aside; returns the mark,
	/// or null when there was none to clear.</summary>
	public static NextStepMark SetAside(Storyboard storyboard, TakeTarget target, bool isSetAside)
	{
		// Clearing never creates a mark, so a slot without one is left alone.
		NextStepMark mark = isSetAside ? Ensure(storyboard, target) : Find(storyboard, target);
		if (mark is not null)
			mark.IsSetAside = isSetAside;
		return mark;
	}

	/// <summary>Removes every spent mark; true when any was removed.</summary>
	public static bool Prune(Storyboard storyboard) => storyboard.NextStepMarks.RemoveAll(mark => IsSpent(storyboard, mark)) > 0;

	/// <summary>Spent: the slot no longer exists, or it holds a take other than the one the mark was set
	/// against.</summary>
	private static bool IsSpent(Storyboard storyboard, NextStepMark mark) =>
		!TakeTargets.Exists(storyboard, mark.Target) || TakeTargets.LinkedMediaID(storyboard, mark.Target) is { } linked &&
		mark.ForReplacingMediaItemID != linked;

	/// <summary>The mark to write to: a live one if there is one, else a new one seeded with what the slot
	/// holds this instant, so the next landed take can be told apart from it.</summary>
	private static NextStepMark Ensure(Storyboard storyboard, TakeTarget target)
	{
		// Only this slot's spent marks are dropped here. Otherwise a stale mark would stay in the
		// list beside the new one created below.
		storyboard.NextStepMarks.RemoveAll(mark => mark.Target == target && IsSpent(storyboard, mark));
		NextStepMark mark = Find(storyboard, target);
		if (mark is not null)
			return mark;
		// Seeded with the take linked now, or null for an empty slot. Once the slot links any
		// other take, including a first one, IsSpent treats the mark as spent.
		mark = new NextStepMark { _id = Guid.NewGuid(), Target = target, ForReplacingMediaItemID = TakeTargets.LinkedMediaID(storyboard, target) };
		storyboard.NextStepMarks.Add(mark);
		return mark;
	}
}
