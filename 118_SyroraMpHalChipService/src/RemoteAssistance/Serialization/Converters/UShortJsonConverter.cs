/*
 * Writes ushort values as tagged strings like "$type:System.UInt16:5" and reads back either that
 * form or a bare JSON number.
 */
using System;
using System.Linq;
using System.Text.Json;

namespace Syrora.MpHal.ChipService.RemoteAssistance.Serialization.Converters
{
    public class UShortJsonConverter : BaseJsonConverter<UInt16>
    {
        public override UInt16 Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.String)
            {
                // Only the text after the last colon is converted, so "$type:System.UInt16:5"
                // gives 5.
                var value = reader.GetString()?.Split(':').Last();
                return Convert.ToUInt16(value);
            }
            return reader.GetUInt16();
        }
        public override void Write(Utf8JsonWriter writer, UInt16 value, JsonSerializerOptions options)
        {
            writer.WriteStringValue($"$type:{value.GetType()}:{value}");
        }
    }
}
