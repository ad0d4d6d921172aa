/*
 * Converts version strings in JSON to System.Version and writes them back as strings.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Lib.User.Consent.Api.Converters
{
    internal sealed class VersionConverter : JsonConverter<Version>
    {
        public override Version Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            var value = reader.GetString();
            // TryParse needs two to four numeric parts, e.g. "1.2" gives 1.2, while "1" or a null
            // value gives null instead of an exception.
            if (value != null && System.Version.TryParse(value, out var version))
                return version;
            return null;
        }

        public override void Write(Utf8JsonWriter writer, Version value, JsonSerializerOptions options) => writer.WriteStringValue(value.ToString());
    }
}
