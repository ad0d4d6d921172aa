/*
 * Reads a JSON object into a string-keyed dictionary whose value types are chosen partly by
 * property name, and writes such a dictionary back as a JSON object. Read walks the properties one
 * at a time, and ReadValue picks a type for each token, using helpers for numbers and strings.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Infrastructure.Cache;

public sealed class RawHiidDataConverter : JsonConverter<IReadOnlyDictionary<string, object>>
{
    public override IReadOnlyDictionary<string, object>? Read(
        ref Utf8JsonReader reader,
        Type typeToConvert,
        JsonSerializerOptions options)
    {
        // The reader must sit on the object's opening brace; anything else throws JsonException.
        if (reader.TokenType != JsonTokenType.StartObject)
            throw new JsonException("Expected StartObject token");

        var result = new Dictionary<string, object>();

        while (reader.Read())
        {
            if (reader.TokenType == JsonTokenType.EndObject)
                break;
            if (reader.TokenType != JsonTokenType.PropertyName)
                throw new JsonException("Expected PropertyName token");
            var propertyName = reader.GetString()!;
            // Moves from the property name to its value token; the indexer below keeps the last
            // value when a name repeats.
            reader.Read();
            var value = ReadValue(ref reader, propertyName, options);
            result[propertyName] = value;
        }

        return result;
    }

    /// <summary>
    /// Only top-level properties get the name-based rules; nested objects and arrays go back
    /// through the serializer with options.
    /// </summary>
    private static object? ReadValue(ref Utf8JsonReader reader, string propertyName, JsonSerializerOptions options)
    {
        return reader.TokenType switch
        {
            JsonTokenType.String => ReadStringValue(reader.GetString()!, ref propertyName),
            JsonTokenType.Number => ReadNumberValue(ref reader, ref propertyName),
            JsonTokenType.True => true,
            JsonTokenType.False => false,
            JsonTokenType.Null => null,
            JsonTokenType.StartObject => JsonSerializer.Deserialize<Dictionary<string, object>>(ref reader, options),
            JsonTokenType.StartArray => JsonSerializer.Deserialize<object[]>(ref reader, options),
            _ => JsonDocument.ParseValue(ref reader).RootElement.Clone()
        };
    }

    /// <summary>
    /// Names ending in GainReduction or ShellColor try int first, so -6 stays an int. Any other
    /// name, or a value above int range such as 3000000000, goes to GetUInt32, which throws
    /// FormatException on negative or fractional numbers.
    /// </summary>
    private static object ReadNumberValue(ref Utf8JsonReader reader, ref string propertyName)
    {
        if (IsSpecialNumberProperty(ref propertyName) && reader.TryGetInt32(out int intValue))
        {
            return intValue;
        }

        return reader.GetUInt32();
    }

    private static bool IsSpecialNumberProperty(ref string propertyName)
    {
        return propertyName.EndsWith("GainReduction", StringComparison.OrdinalIgnoreCase) ||
               propertyName.EndsWith("ShellColor", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// The suffix checks ignore case. FirmwareVersion "1.2.3" becomes a Version, any name ending in
    /// date (even Update) is tried with DateTime.TryParse, and a failed parse keeps the string.
    /// </summary>
    private static object ReadStringValue(string value, ref string propertyName)
    {
        if (propertyName.EndsWith("version", StringComparison.OrdinalIgnoreCase) &&
            Version.TryParse(value, out var version))
        {
            return version;
        }

        if (propertyName.EndsWith("date", StringComparison.OrdinalIgnoreCase) &&
            DateTime.TryParse(value, out var dateTime))
        {
            return dateTime;
        }

        return value;
    }

    /// <summary>
    /// A null dictionary throws; null entries become JSON null, and other values go through the
    /// serializer with the caller's options.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, IReadOnlyDictionary<string, object> value,
        JsonSerializerOptions options)
    {
        if (value is null)
            throw new InvalidOperationException("The provided RawHiidData is null");

        writer.WriteStartObject();

        foreach (var kvp in value)
        {
            writer.WritePropertyName(kvp.Key);

            if (kvp.Value is null)
            {
                writer.WriteNullValue();
            }
            else
            {
                JsonSerializer.Serialize(writer, kvp.Value, options);
            }
        }

        writer.WriteEndObject();
    }
}
