/*
 * Reads and writes polymorphic command objects as JSON objects whose first property, "$type",
 * names the concrete type. Write emits the runtime type's full name followed by every public
 * property. Read resolves that name through the base class and then deserializes the object as the
 * resolved type.
 */
using System;
using System.Text.Json;
using System.Linq;
using System.Reflection;

namespace Syrora.MpHal.ChipService.RemoteAssistance.Serialization.Converters
{
    /// <inheritdoc />
    public class ChipCommandJsonConverter<T> : BaseJsonConverter<T>
    {
        /// <inheritdoc />
        public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            var types = ExtractTypeInformationInsideJsonObject(ref reader);
            // Single needs exactly one type. If the first nested object also declares "$type", the
            // list holds two and this throws InvalidOperationException. The reader is still at the
            // object start, because the base method worked on a copy.
            var result = JsonSerializer.Deserialize(ref reader, types.Single(), options);
            return (T)result;
        }

        /// <inheritdoc />
        public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
        {
            writer.WriteStartObject();
            var fullName = value.GetType().FullName;
            // Written as plain text; on read, decryption fails and ReadType falls back to
            // resolving the name directly.
            writer.WriteString("$type", fullName);
            foreach (var property in value.GetType().GetProperties())
            {
                var propertyValue = property.GetValue(value);
                if (propertyValue == null)
                {
                    writer.WriteNull(property.Name);
                    continue;
                }

                writer.WritePropertyName(property.Name);
                // The value's runtime type is used, so members declared on derived types are
                // written too.
                JsonSerializer.Serialize(writer, propertyValue, propertyValue.GetType(), options);
            }
            writer.WriteEndObject();
        }
        
    }
}
