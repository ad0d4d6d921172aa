/*
 * Gives object-typed JSON values concrete .NET types on read and writes each value by its runtime
 * type.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Infrastructure.Cache;

public sealed class HiidObjectToTypeConverter : JsonConverter<object>
{
    public override object? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // Numbers try uint first, so 7 reads as uint 7 and -7 as int -7, while a fraction such as
        // 1.5 makes GetInt32 throw. Strings that parse as a date become DateTime, and objects and
        // arrays become a cloned JsonElement.
        return reader.TokenType switch
        {
            JsonTokenType.Null => null,
            JsonTokenType.True => true,
            JsonTokenType.False => false,
            JsonTokenType.Number => reader.TryGetUInt32(out uint u) ? u : reader.GetInt32(),
            JsonTokenType.String => reader.TryGetDateTime(out DateTime t) ? t : reader.GetString(),
            _ => JsonDocument.ParseValue(ref reader).RootElement.Clone()
        };
    }

    public override void Write(Utf8JsonWriter writer, object value, JsonSerializerOptions options)
    {
        if (value is null)
        {
            writer.WriteNullValue();
            return;
        }

        // Passing value.GetType() instead of object makes the serializer use the contract or
        // converter of the actual type.
        JsonSerializer.Serialize(writer, value, value.GetType(), options);
    }
}
