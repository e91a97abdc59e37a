using System.Linq;
using System.Collections.Generic;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// The corrections from earlier tries, written into the next one's prompt.
/// </summary>
public static class TakeLessons
{
    public const string Lead = "Fix from earlier tries:";

    public static string Append(string prompt, IEnumerable<MediaItem> earlierTakes)
    {
        // Only rows with a take count, ordered by take number so fixes read in the order they were
        // tried. Blank notes are dropped, and each note is closed with a period: "too dark"
        // becomes "too dark.".
        var lessons = earlierTakes
            .Where(row => row.Take is not null)
            .OrderBy(row => row.Take.Number)
            .Select(row => row.Take.WhatWasWrong.Trim())
            .Where(line => line.Length > 0)
            .Select(line => line.EndsWith('.') || line.EndsWith('!') || line.EndsWith('?')
                ? line
                : line + ".")
            .ToList();

        // With no notes the prompt comes back unchanged, with no empty lead line.
        if (lessons.Count == 0)
            return prompt;

        // The base prompt stays whole so the look of the shot hasn't shifted
        // between a first take and the one that fixes it.
        return $"{prompt.TrimEnd()}\n\n{Lead} {string.Join(" ", lessons)}";
    }
}
