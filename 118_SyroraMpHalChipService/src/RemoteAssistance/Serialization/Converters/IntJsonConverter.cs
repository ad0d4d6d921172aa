/*
 * Reads and writes int as a tagged string such as "$type:System.Int32:42", and also accepts plain
 * JSON numbers when reading.
 */
namespace Syrora.MpHal.ChipService.RemoteAssistance.Serialization.Converters
{
    using System;
    using System.Linq;
    using System.Text.Json;

    public class IntJsonConverter : BaseJsonConverter<int>
    {
        public override int Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.String)
            {
                var vil = reader.GetString();
                if (vil != null)
                {
                    // Takes the text after the last colon and swaps the Unicode minus sign for
                    // ASCII, so "$type:System.Int32:−7" parses to -7. A string with no colon is
                    // parsed whole.
                    return int.Parse(vil.Split(':').Last().Replace('−', '-'), System.Globalization.CultureInfo.InvariantCulture);
                }
            }

            return reader.GetInt32();
        }

        public override void Write(Utf8JsonWriter writer, int value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(FormattableString.Invariant($"$type:{value.GetType()}:{value}"));
        }
    }
}
