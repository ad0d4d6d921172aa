/*
 * Converts System.Version to and from a JSON string, e.g. "1.2.3" is read as Version 1.2.3 and
 * written back as "1.2.3".
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Lib.InternalFramework.Json;

public sealed class VersionSerializationConverter : JsonConverter<Version>
{
    public override Version Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // A JSON null becomes an empty string, which Version.Parse rejects by throwing.
        string? value = reader.GetString() ?? string.Empty;
        return Version.Parse(value);
    }

    public override void Write(Utf8JsonWriter writer, Version value, JsonSerializerOptions options)
    {
        string stringValue = value.ToString();
        writer.WriteStringValue(stringValue);
    }
}
