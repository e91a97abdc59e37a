/*
 * Sets the producer's JSON rules: camelCase property names, case-insensitive reading, and enums as
 * camelCase strings with numbers rejected. Options is one shared instance built through Apply.
 */
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TELTATRO.VideoProducerContext.Core.Http;

public static class VideoProducerHttpJson
{
    /// <summary>The producer's serialiser settings, applied to the options given and handed back.</summary>
    public static JsonSerializerOptions Apply(JsonSerializerOptions options)
    {
        options.PropertyNamingPolicy = JsonNamingPolicy.CamelCase;
        options.PropertyNameCaseInsensitive = true;

        // Any string-enum converter already present is kept, so repeated Apply calls add no second
        // one.
        if (!options.Converters.OfType<JsonStringEnumConverter>().Any())
            options.Converters.Add(new JsonStringEnumConverter(JsonNamingPolicy.CamelCase, allowIntegerValues: false));

        return options;
    }

    public static readonly JsonSerializerOptions Options = Apply(new JsonSerializerOptions());
}
