/*
 * Turns a keyframe's resolved lighting and mood into text lines that name where each value came
 * from. Values inherited from the base prompt, and values that are missing altogether, are left
 * out.
 */
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

public static class KeyframeLookText
{
    public static IReadOnlyList<string> Fields(Storyboard storyboard, Keyframe keyframe)
    {
        KeyframeLook look = KeyframeLook.Of(storyboard, keyframe);

        return new[]
            {
                (Name: "lighting", Value: look.Lighting),
                (Name: "mood", Value: look.Mood)
            }
            .Where(field => field.Value.Source is LookSource.Location or
                LookSource.LocationView or
                LookSource.Shot)
            .Select(field => $"{field.Name}: {OneLine(field.Value.Text)} (from {SourceName(field.Value.Source)})")
            .ToList();
    }

    /// <summary>
    /// Only Location reaches the default arm, because Fields filters out every other source first.
    /// </summary>
    private static string SourceName(LookSource source) =>
        source switch
        {
            LookSource.LocationView => "location view",
            LookSource.Shot => "shot",
            _ => "location"
        };

    /// <summary>
    /// Splitting on a null separator breaks at any whitespace, so "warm\n  glow" becomes "warm
    /// glow".
    /// </summary>
    private static string OneLine(string value) =>
        string.Join(" ", value.Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries));
}
