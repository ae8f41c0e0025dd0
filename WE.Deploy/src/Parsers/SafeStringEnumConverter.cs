/*
 * Reads enum T from JSON strings by case-insensitive name or numeric text through Enum.TryParse.
 * For unknown text or any non-string token it returns default(T) instead of throwing. Writing
 * emits the value's ToString form.
 */
using Newtonsoft.Json;

namespace WE.Deploy.Parsers;

public class SafeStringEnumConverter<T> : JsonConverter where T : struct, Enum
{
    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(T);
    }

    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
    {
        writer.WriteValue(value.ToString());
    }

    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.String && reader.Value != null)
        {
            if (Enum.TryParse<T>(reader.Value.ToString(), true, out var parsed))
            {
                return parsed;
            }
        }

        // fallback, default val
        return default(T);
    }
}
