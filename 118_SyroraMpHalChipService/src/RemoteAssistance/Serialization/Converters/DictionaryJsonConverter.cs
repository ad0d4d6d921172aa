using System;
using System.Buffers;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Syrora.MpHal.ChipService.RemoteAssistance.Serialization.Converters
{
    public class DictionaryJsonConverter : BaseJsonConverter<IDictionary<string, object>>
    {
        /// <inheritdoc />
        public override IDictionary<string, object> Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // Null or any other non-object token goes to the default handling.
            if (reader.TokenType != JsonTokenType.StartObject)
                return JsonSerializer.Deserialize<IDictionary<string, object>>(ref reader, PreventConverterCallingItSelf(options));

            // If we don't have any type info we just deserialize as usual!
            var firstProperty = reader;
            firstProperty.Read();
            if (firstProperty.TokenType == JsonTokenType.EndObject)
            {
                // An empty json dictionary {}
                reader.Read();
                return new Dictionary<string, object>();
            }
            // A non-empty object without a leading "$type" is deserialized normally from the
            // untouched reader.
            if (firstProperty.GetString() != "$type")
                return JsonSerializer.Deserialize<IDictionary<string, object>>(ref reader, PreventConverterCallingItSelf(options));

            // Steps onto the marker's value, which is then skipped and never stored.
            firstProperty.Read();

            var startDepth = firstProperty.CurrentDepth;
            var dictionary = new Dictionary<string, object>();
            // The depth check stops only at the end of this object, not at nested objects.
            while (firstProperty.Read() && (firstProperty.TokenType != JsonTokenType.EndObject || firstProperty.CurrentDepth > startDepth))
            {
                var name = firstProperty.GetString();
                firstProperty.Read();
                var value = JsonSerializer.Deserialize<object>(ref firstProperty, options);
                // Duplicate keys throw from Add.
                dictionary.Add(name, value);
            }

            // The caller's reader must end on this object's EndObject.
            FastForwardReader(ref firstProperty, ref reader);
            return dictionary;
        }

        /// <inheritdoc />
        public override void Write(Utf8JsonWriter writer, IDictionary<string, object> value, JsonSerializerOptions options)
        {
            JsonSerializer.Serialize(writer, value, PreventConverterCallingItSelf(options));
        }
    }
}
