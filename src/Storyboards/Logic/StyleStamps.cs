/*
 * Records which base style a media item was made with, as a short style hash plus a style
 * reference ID, and detects when the storyboard's style has moved on since then. It also keeps and
 * lists the name of the tool each item was made with.
 */
using System.Security.Cryptography;
using System.Text;
using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic
{
    public static class StyleStamps
    {
        public static string HashOf(string style)
        {
            // Null becomes empty, CRLF becomes LF and the edges are trimmed before hashing, so
            // "a\r\nb " and "a\nb" hash alike.
            var bytes = SHA256.HashData(Encoding.UTF8.GetBytes((style ?? "").Replace("\r\n", "\n").Trim()));
            // Only the first 16 lowercase hex characters, which are 8 of the 32 hash bytes, are
            // kept.
            return Convert.ToHexString(bytes).ToLowerInvariant()[..16];
        }

        /// <summary>
        /// A stamp that already has a hash is returned as is; otherwise one is built from the
        /// storyboard's current style, keeping any existing tool name.
        /// </summary>
        public static StyleStamp For(MediaItem media, Storyboard storyboard)
            => media.StyleStamp is { StyleHash: not null } stamp
                ? stamp
                : new StyleStamp(HashOf(storyboard.BasePrompt.Style), storyboard.BasePrompt.StyleReferenceMediaItemID, media.StyleStamp?.MadeWith ?? "");

        /// <summary>
        /// Items with no hash never count as made with an earlier style.
        /// </summary>
        public static bool IsMadeWithEarlierStyle(MediaItem media, Storyboard storyboard)
            => media.StyleStamp is { StyleHash: not null } stamp
                && (stamp.StyleHash != HashOf(storyboard.BasePrompt.Style)
                    || stamp.StyleReferenceMediaItemID != storyboard.BasePrompt.StyleReferenceMediaItemID);

        public static StyleStamp? WithMadeWith(StyleStamp? stamp, string? madeWith)
        {
            var name = (madeWith ?? "").Trim();
            if (stamp is null)
                return name.Length > 0 ? new StyleStamp(null, null, name) : null;
            // A stamp survives only while it carries a hash or a non-blank name, so a hash-less
            // stamp given "  " becomes null.
            return stamp.StyleHash is not null || name.Length > 0 ? stamp with { MadeWith = name } : null;
        }

        /// <summary>
        /// Names are compared case-insensitively and the first spelling seen is kept, so "Foo" then
        /// "foo" yields only "Foo".
        /// </summary>
        public static IReadOnlyList<string> ToolNames(IEnumerable<MediaItem> media)
            => media.Select(item => item.StyleStamp?.MadeWith.Trim() ?? "")
                .Where(name => name.Length > 0)
                .GroupBy(name => name, StringComparer.OrdinalIgnoreCase)
                .Select(group => group.First())
                .Order(StringComparer.OrdinalIgnoreCase)
                .ToList();
    }
}
