using System;
using System.Buffers;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Syrora.MpHal.ChipService.RemoteAssistance.Serialization.Converters
{
    /// <summary>
    /// Read-only dictionaries are read by the registered writable dictionary converter, so both
    /// forms follow the same type-marker rules.
    /// </summary>
    public class ReadOnlyDictionaryConverter : BaseJsonConverter<IReadOnlyDictionary<string, object>>
    {
        /// <inheritdoc />
        public override IReadOnlyDictionary<string, object> Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // Throws unless exactly one DictionaryJsonConverter is registered in the options.
            return (IReadOnlyDictionary<string, object>)((DictionaryJsonConverter)options.Converters.Single(c => c.GetType() == typeof(DictionaryJsonConverter))).Read(ref reader, typeToConvert, options);
        }

        /// <inheritdoc />
        public override void Write(Utf8JsonWriter writer, IReadOnlyDictionary<string, object> value, JsonSerializerOptions options)
        {
            // The cast succeeds only when the runtime object also implements IDictionary.
            JsonSerializer.Serialize<IDictionary<string, object>>(writer, (IDictionary<string, object>)value, PreventConverterCallingItSelf(options));
        }
    }
}
