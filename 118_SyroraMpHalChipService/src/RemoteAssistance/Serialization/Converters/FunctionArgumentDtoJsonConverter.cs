namespace Syrora.MpHal.ChipService.RemoteAssistance.Serialization.Converters
{
    using System;
    using System.Reflection;
    using System.Text.Json;
    using Syrora.MpHal.ChipService.RemoteAssistance.DTO.FunctionArguments;

    /// <summary>
    /// Round-trips function argument transfer objects through JSON: the concrete argument type is
    /// written under "$type" before its Value, and read back to pick the type to deserialize.
    /// </summary>
    public class FunctionArgumentDtoJsonConverter : BaseJsonConverter<FunctionArgumentDTOv1>
    {
        public override FunctionArgumentDTOv1 Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            var types = ExtractTypeInformationInsideJsonObject(ref reader);
            return (FunctionArgumentDTOv1)JsonSerializer.Deserialize(ref reader, types[0], PreventConverterCallingItSelf(options));
        }

        public override void Write(Utf8JsonWriter writer, FunctionArgumentDTOv1 value, JsonSerializerOptions options)
        {
            writer.WriteStartObject();
            writer.WriteString("$type", value.GetType().FullName);
            var valueProperty = value.GetType().GetProperty("Value", BindingFlags.Public | BindingFlags.Instance);
            if (valueProperty != null)
            {
                writer.WritePropertyName(valueProperty.Name);
                JsonSerializer.Serialize(writer, valueProperty.GetValue(value), valueProperty.PropertyType, options);
            }

            writer.WriteEndObject();
        }
    }
}
