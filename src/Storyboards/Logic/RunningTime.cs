using System;
using System.Globalization;
using System.Linq;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>Where each keyframe sits in the cut, and how close the whole cut runs to a storyboard's target running time: a total, the footer's words about it, and lengths written out in minutes and seconds.</summary>
public static class RunningTime
{
	/* How far off the target, as a share of it, a cut may run before the footer points it out. */
	private const double TargetTolerance = 0.1;

	/// <summary>Where a keyframe sits in the cut: the running total of every keyframe before it, in sequence order. Zero when it is not found.</summary>
	public static double StartOf(Storyboard storyboard, Keyframe keyframe)
	{
		var start = 0d;

		foreach (var card in storyboard.Keyframes.OrderBy(card => card.Sequence))
		{
			// Matches the same instance, or the same ID when the keyframe has one. An empty ID
			// matches only by reference.
			if (ReferenceEquals(card, keyframe) || (keyframe._id != Guid.Empty && card._id == keyframe._id))
			{
				return start;
			}

			start += card.DurationSeconds;
		}

		// An unknown keyframe reads as 0, the same as the first one.
		return 0;
	}

	/// <summary>The full running time of the cut: the sum of the keyframes' durations.</summary>
	public static double Total(Storyboard storyboard) => storyboard.Keyframes.Sum(card => card.DurationSeconds);

	/// <summary>A length as minutes and seconds, with tenths when it is not a whole second. A negative length is its magnitude with a leading minus, so a difference from a target may be passed straight in.</summary>
	public static string Format(double seconds)
	{
		// Rounding to tenths before splitting carries cleanly: 59.96 becomes 600 tenths, printed
		// "1:00". Likewise 62.5 gives "1:02.5".
		var tenths = (long)Math.Round(Math.Abs(seconds) * 10, MidpointRounding.AwayFromZero);
		var whole = tenths / 10;
		var body = $"{whole / 60}:{whole % 60:00}{(tenths % 10 == 0 ? "" : $".{tenths % 10}")}";

		// The minus is shown only when the rounded length is nonzero, so -0.04 prints "0:00".
		return seconds < 0 && tenths > 0 ? "-" + body : body;
	}

	/// <summary>A target written where a duration is written, whole or tenths: 5:30, 330, 1:02.5. False when what is typed is not a positive length: zero is how a storyboard says it has no target.</summary>
	public static bool TryParse(string? text, out double seconds)
	{
		seconds = 0;

		if (string.IsNullOrWhiteSpace(text))
		{
			return false;
		}

		var parts = text.Trim().Split(':');

		if (parts.Length > 3)
		{
			return false;
		}

		var value = 0d;

		for (var index = 0; index < parts.Length; index++)
		{
			// Only the last part may carry a decimal point. No part may have a sign or spaces, so
			// "-1:30" and "1: 30" fail.
			var style = index == parts.Length - 1 ? NumberStyles.AllowDecimalPoint : NumberStyles.None;

			// An overlong digit string parses to infinity and is refused.
			if (!double.TryParse(parts[index], style, CultureInfo.InvariantCulture, out var number) || double.IsInfinity(number))
			{
				return false;
			}

			/* Only the first part may reach 60. */
			if (parts.Length > 1 && index > 0 && number >= 60)
			{
				return false;
			}

			// Each part multiplies what came before by 60: "1:02.5" is 62.5 and "1:00:00" is 3600.
			value = (value * (index == 0 ? 1 : 60)) + number;
		}

		seconds = value;
		return value > 0;
	}

	/// <summary>The footer's words: the running time and where it stands against the target when there is one, and whether it is far enough off the target to draw attention to it.</summary>
	public static RunningTimeFoot Foot(double total, double? target)
	{
		// A null, zero, negative or NaN target means no target. The negated test also catches NaN.
		if (target is not { } aim || !(aim > 0))
		{
			return new RunningTimeFoot($"Running time {Format(total)}", null);
		}

		var difference = total - aim;
		// Under 0.05 off would print as 0:00 anyway, so it counts as on target.
		var position = Math.Abs(difference) < 0.05 ? "on target" : $"{(difference > 0 ? "+" : "-")}{Format(Math.Abs(difference))}";
		// The 1e-9 absorbs float error at exactly a tenth off. With a 300 target, 330 is not
		// flagged but 330.1 is.
		var drift = Math.Abs(difference) > (aim * TargetTolerance) + 1e-9 ? difference > 0 ? "more than a tenth over" : "more than a tenth under" : null;

		return new RunningTimeFoot($"Running time {Format(total)} of {Format(aim)} target ({position})", drift);
	}
}
