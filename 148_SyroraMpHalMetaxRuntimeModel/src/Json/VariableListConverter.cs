/*
 * Writes a one-dimensional variable's raw values to JSON, optionally enriched with converted or
 * enum forms; reading throws. In Simple format it emits just an array named after the definition.
 * Otherwise it writes an object of that name holding PrimVal. Next comes EnumVal when every value
 * maps to an enum name, or else ConvVal when every value converts. For EnrichedQueryable a final
 * Val carries the best of these.
 */
namespace Syrora.MpHal.MetaxRuntimeModel.Json {

    using System.Collections.Generic;
    using System.Text.Json;
    using System.Text.Json.Serialization;

    internal class VariableListConverter :
        VariableBaseConverter<List<double?>>
    {

        public VariableListConverter(
            ExportValueFormat valueFormat,
            Converter.VariableConverter variableConverter,
            string definitionName) 
            : base(valueFormat, variableConverter, definitionName) {
        }

        public override List<double?> Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options) {
            throw new System.NotSupportedException();
        }

        public override void Write(Utf8JsonWriter writer, List<double?> value, JsonSerializerOptions options) {
            if (this.valueFormat == ExportValueFormat.Simple) {
                WriteArray(
                    writer,
                    value,
                    this.definitionName);
                return;
            }
            writer.WriteStartObject(this.definitionName);
            WriteArray(
                writer,
                value,
                "PrimVal");

            // Enum mapping is tried first, and when it succeeds conversion is skipped, so at most
            // one of EnumVal and ConvVal appears.
            var isEnum = TryGenerateListEnumValues(
                value,
                out var enumValues);
            List<double?> convertedValues = null;
            var isConv = !isEnum && TryGenerateListConvValues(
                value,
                out convertedValues);
            if (isConv) {
                WriteArray(
                    writer,
                    convertedValues,
                    "ConvVal");
            }

            if (isEnum) {
                WriteArray(
                    writer,
                    enumValues,
                    "EnumVal");
            }

            if (this.valueFormat != ExportValueFormat.EnrichedQueryable) {
                writer.WriteEndObject();
                return;
            }
            // Val prefers enum names, then converted numbers, then the raw values. For [1, 2] with
            // conversions 0.5 and 1.5 and no enum names, the object is
            // {"PrimVal":[1,2],"ConvVal":[0.5,1.5],"Val":[0.5,1.5]}.
            if (isEnum) {
                WriteArray(
                    writer,
                    enumValues,
                    "Val");
            }
            else {
                if (isConv) {
                    WriteArray(
                        writer,
                        convertedValues,
                        "Val");
                }
                else {
                    WriteArray(
                        writer,
                        value,
                        "Val");
                }
            }
            writer.WriteEndObject();
        }
    }
}
