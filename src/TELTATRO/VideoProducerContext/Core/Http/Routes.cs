/*
 * Names each video-producer HTTP route once as a string constant and turns templates into request
 * addresses. Fill swaps each brace placeholder, left to right, for an escaped invariant-culture
 * value, and WithQuery appends the non-null query pairs. All reflects over the public literal
 * string constants and takes each route's verb from its name prefix, so a new constant must start
 * with Get, Put, Post or Delete or building All throws.
 */
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;

namespace TELTATRO.VideoProducerContext.Core.Http;

/// <summary>
/// Every route the video producer answers, named once here. A template may carry <c>{id}</c>.
/// </summary>
public static class VideoProducerAPIRoutes
{
    // Storyboards
    public const string GetStoryboards           = "video-producer/storyboards";
    public const string GetStoryboardByBinFolder = "video-producer/storyboards/by-bin-folder";
    /// <summary>
    /// Get, Put and Delete share this template; the verb, taken from each constant's name prefix,
    /// is what tells them apart in All.
    /// </summary>
    public const string GetStoryboard            = "video-producer/storyboards/{id:guid}";
    public const string PutStoryboard            = "video-producer/storyboards/{id:guid}";
    public const string DeleteStoryboard         = "video-producer/storyboards/{id:guid}";

    // Keyframes
    public const string PutKeyframe              = "video-producer/keyframes/{id:guid}";
    public const string PutKeyframePosition      = "video-producer/keyframes/{id:guid}/position";

    // Media items
    public const string GetMediaItems                = "video-producer/media-items";
    public const string GetMediaItemByRelativePath   = "video-producer/media-items/by-relative-path";
    public const string GetMediaItem                 = "video-producer/media-items/{id:guid}";
    public const string PutMediaItem                 = "video-producer/media-items/{id:guid}";
    public const string DeleteMediaItem              = "video-producer/media-items/{id:guid}";
    /// <summary>
    /// Each sub-path here carries the single {id:guid} placeholder, so Fill takes exactly one value
    /// for it.
    /// </summary>
    public const string PutMediaItemUsed             = "video-producer/media-items/{id:guid}/used";
    public const string PutMediaItemCaption          = "video-producer/media-items/{id:guid}/caption";
    public const string PutMediaItemFileState        = "video-producer/media-items/{id:guid}/file-state";
    public const string PutMediaItemStyleStamp       = "video-producer/media-items/{id:guid}/style-stamp";
    public const string PutMediaItemMadeWith         = "video-producer/media-items/{id:guid}/made-with";
    public const string PutMediaItemTake             = "video-producer/media-items/{id:guid}/take";
    public const string PutMediaItemTakeNote         = "video-producer/media-items/{id:guid}/take-note";
    public const string PutMediaItemPath             = "video-producer/media-items/{id:guid}/path";
    public const string PostMediaItemMoveReferences  = "video-producer/media-items/{id:guid}/move-references";
    /// <summary>
    /// These have no placeholder, so Fill must be given no values and hands the template back
    /// unchanged.
    /// </summary>
    public const string PostMediaItemsFolderRebase   = "video-producer/media-items/folder-rebase";
    public const string PostMediaItemsOverlayPass    = "video-producer/media-items/overlay-pass";

    /// <summary>
    /// Matches a brace pair and everything up to the first closing brace, so {id:guid} counts as
    /// one placeholder and is replaced whole, suffix included.
    /// </summary>
    private static readonly Regex Placeholder = new(@"\{[^}]+\}", RegexOptions.Compiled);

    /// <summary>
    /// Writes a template with its placeholders filled, in order; route constraints
    /// such as <c>{id:guid}</c> take the value, not their suffix.
    /// </summary>
    public static string Fill(string template, params object[] values)
    {
        var holes = Placeholder.Matches(template).Count;

        // Counting first turns a mismatch into a clear ArgumentException: too few values would
        // otherwise fail partway through the replace, and too many would be dropped silently.
        if (holes != values.Length)
            throw new ArgumentException(
                $"The route '{template}' has {holes} placeholders but {values.Length} values were given.", nameof(values));

        var next = 0;

        // Regex.Replace calls the evaluator once per match, left to right, so next walks values in
        // step; for example, PutKeyframePosition with a guid g becomes
        // video-producer/keyframes/g/position, and a value "a b" would be written a%20b.
        return Placeholder.Replace(template, _ => Uri.EscapeDataString(Convert.ToString(values[next++], CultureInfo.InvariantCulture) ?? ""));
    }

    /// <summary>The same, with query pairs in the order given; a null value is left out, so a caller may pass its optional filters straight through.</summary>
    public static string WithQuery(string address, params (string Name, object? Value)[] values)
    {
        // Only values are escaped and names are written as given; for example, the pairs
        // ("folder", null) and ("used", true) give ?used=True, because the null pair is skipped
        // and a bool formats as True.
        var pairs = values
            .Where(pair => pair.Value is not null)
            .Select(pair => $"{pair.Name}={Uri.EscapeDataString(Convert.ToString(pair.Value, CultureInfo.InvariantCulture) ?? "")}")
            .ToList();

        // With every value null, the address comes back untouched, with no stray question mark.
        return pairs.Count == 0 ? address : $"{address}?{string.Join('&', pairs)}";
    }

    /// <summary>
    /// Ordinal prefix matching is case-sensitive, so a constant named getX would not count as GET.
    /// </summary>
    private static string VerbOf(string name)
    {
        if (name.StartsWith("Get", StringComparison.Ordinal))
            return "GET";

        if (name.StartsWith("Put", StringComparison.Ordinal))
            return "PUT";

        if (name.StartsWith("Post", StringComparison.Ordinal))
            return "POST";

        if (name.StartsWith("Delete", StringComparison.Ordinal))
            return "DELETE";

        // Thrown while All is being built, so a misnamed constant stops All from building rather
        // than yielding a route with no verb.
        throw new InvalidOperationException($"The route constant {name} does not start with Get, Put, Post or Delete.");
    }

    /// <summary>
    /// Every route, in the order the constants above were written.
    /// </summary>
    public static IReadOnlyList<VideoProducerRoute> All { get; } = typeof(VideoProducerAPIRoutes)
        .GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.DeclaredOnly)
        .Where(field => field is { IsLiteral: true } && field.FieldType == typeof(string))
        .OrderBy(field => field.MetadataToken)
        .Select(field => new VideoProducerRoute(field.Name, VerbOf(field.Name), (string)field.GetRawConstantValue()!))
        .ToList();
}

/// <summary>One route: its constant's name, its verb and its template, placeholders left to the caller to fill.</summary>
public sealed record VideoProducerRoute(string Name, string Verb, string Template);
