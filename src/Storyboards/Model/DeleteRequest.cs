/*
 * Builds and reads the JSON answer a deleting tool gives instead of deleting. For fills in the
 * kind, the storyboard and a copied list of items, and ToJson writes it with the shared options.
 * TryRead turns a tool result back into a request, but only if the marker flag is true, Kind is
 * set and at least one item is listed; anything else comes back false. Both directions use the
 * single _options instance, so the names written are the names read back.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using TELTATRO.VideoProducerContext.Core.Http;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

/// <summary>
/// What a deleting tool gives back instead of deleting: the kind of thing, the storyboard it
/// is from, and the named things about to go.
/// </summary>
public sealed class DeleteRequest
{
    public const string ToolNamePrefix = "request_delete_";

    public const string Waiting =
        "The person has been asked to confirm; nothing is deleted yet. Tell them a confirmation is waiting, and say nothing was deleted until get_storyboard shows it gone.";

    /// <summary>
    /// Written as "deleteRequest". A JSON text that leaves it out keeps the initializer's true, so
    /// TryRead rejects only an explicit false.
    /// </summary>
    [JsonPropertyName("deleteRequest")]
    public bool IsDeleteRequest { get; set; } = true;

    public string Kind { get; set; } = "";
    public Guid StoryboardID { get; set; }
    public List<DeleteRequestItem> Items { get; set; } = [];
    public string Message { get; set; } =
        "The person has been asked to confirm; nothing is deleted yet. Tell them a confirmation is waiting, and say nothing was deleted until get_storyboard shows it gone.";

    public string ToJson() => JsonSerializer.Serialize(this, _options);

    /// <summary>
    /// Items is copied into a new list when For is called, so later changes to the caller's
    /// collection do not reach the request.
    /// </summary>
    public static DeleteRequest For(string kind, Guid storyboardID, IEnumerable<DeleteRequestItem> items) =>
        new()
        {
            Kind = kind,
            StoryboardID = storyboardID,
            Items = [.. items],
        };

    public static bool TryRead(string toolResult, out DeleteRequest request)
    {
        // The out value is set before anything can fail, so a caller gets a non-null, empty
        // request whenever the result is false.
        request = new DeleteRequest();
        try
        {
            DeleteRequest? parsed = JsonSerializer.Deserialize<DeleteRequest>(toolResult, _options);
            // For example, "{}" parses but leaves Kind empty, so it is refused.
            if (parsed is null || !parsed.IsDeleteRequest || string.IsNullOrEmpty(parsed.Kind) ||
                parsed.Items is null || parsed.Items.Count == 0)
                return false;

            request = parsed;
            return true;
        }
        catch (JsonException)
        {
            return false;
        }
    }

    private static JsonSerializerOptions Build()
    {
        // The null-skipping rule is added on top of the shared HTTP settings, so ToJson leaves out
        // an item's OwnerID when it is null.
        var options = VideoProducerHttpJson.Apply(new JsonSerializerOptions());
        options.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull;
        return options;
    }

    private static readonly JsonSerializerOptions _options = Build();
}

/// <summary>
/// One thing about to be deleted: its id, a label to show, and an optional owner id.
/// </summary>
public sealed class DeleteRequestItem
{
    public Guid ID { get; set; }
    public string Label { get; set; } = "";
    public Guid? OwnerID { get; set; }
}
