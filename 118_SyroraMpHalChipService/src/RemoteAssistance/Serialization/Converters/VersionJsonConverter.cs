/*
 * Writes Version as a tagged string and parses it back from the text after the last colon. An
 * empty or null string throws JsonException.
 */
using System;
using System.Linq;
using System.Text.Json;

namespace Syrora.MpHal.ChipService.RemoteAssistance.Serialization.Converters
{
    public class VersionJsonConverter : BaseJsonConverter<Version>
    {
        public override Version Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
        {
            var jsonStringValue = reader.GetString();
            if (string.IsNullOrEmpty(jsonStringValue))
            {
                throw new JsonException("Empty version data.");
            }
            return new Version(jsonStringValue.Split(':').Last());
        }

        public override void Write(Utf8JsonWriter writer, Version value, JsonSerializerOptions options)
        {
            // Build and revision appear only when set. Version(1,2,3) gives
            // "$type:System.Version:1.2.3", and Version(1,2) gives "$type:System.Version:1.2".
            if (value.Build > -1)
            {
                writer.WriteStringValue(value.Revision > -1 ?
                    $"$type:{value.GetType()}:{value.Major}.{value.Minor}.{value.Build}.{value.Revision}" :
                    $"$type:{value.GetType()}:{value.Major}.{value.Minor}.{value.Build}");
            }
            else
            {
                writer.WriteStringValue($"$type:{value.GetType()}:{value.Major}.{value.Minor}");
            }
        }
    }
}
