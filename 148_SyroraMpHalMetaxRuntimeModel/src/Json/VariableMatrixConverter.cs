/*
 * Writes a three-level nested variable value to JSON in the same way the list converter handles a
 * one-dimensional one, using the base class matrix helpers so every level becomes a nested JSON
 * array; reading throws. Simple format yields a single named array of tables. Other formats yield
 * an object with PrimVal and either EnumVal or ConvVal, and EnrichedQueryable adds Val as well.
 */
namespace Syrora.MpHal.MetaxRuntimeModel.Json {

    using System.Collections.Generic;
    using System.Text.Json;
    using System.Text.Json.Serialization;

    internal class VariableMatrixConverter :
        VariableBaseConverter<List<List<List<double?>>>>
    {
        public VariableMatrixConverter(
            ExportValueFormat valueFormat,
            Converter.VariableConverter converter,
            string definitionName) 
            : base(valueFormat, converter, definitionName) {

        }

        public override List<List<List<double?>>> Read(
            ref Utf8JsonReader reader,
            System.Type typeToConvert,
            JsonSerializerOptions options)
        {
            throw new System.NotSupportedException();
        }

        public override void Write(
            Utf8JsonWriter writer,
            List<List<List<double?>>> value,
            JsonSerializerOptions options)
        {
            if (this.valueFormat == ExportValueFormat.Simple) {
                WriteMatrix(
                    writer,
                    value,
                    definitionName);
                return;
            }
            writer.WriteStartObject(this.definitionName);
            WriteMatrix(
                writer,
                value,
                "PrimVal");

            
            // EnumVal needs an enum name for every element of every row, and any empty row or
            // table fails it. Otherwise conversion is tried with the same all-or-nothing rule.
            var isEnum = TryGenerateMatrixEnumValues(
                  value,
                  out var enumValues);
            List<List<List<double?>>> convertedValues = null;
            var isConv = !isEnum && TryGenerateMatrixConvValues(
                value,
                out convertedValues);
            if (isConv) {
                WriteMatrix(
                    writer,
                    convertedValues,
                    "ConvVal");
            }

            if (isEnum) {
                WriteMatrix(
                    writer,
                    enumValues,
                    "EnumVal");
            }

            // Formats other than EnrichedQueryable close the object here, so Val is only added for
            // EnrichedQueryable.
            if (this.valueFormat != ExportValueFormat.EnrichedQueryable) {
                writer.WriteEndObject();
                return;
            }
            // Val falls back from enum names to converted values to raw values. Because the
            // generators are all-or-nothing, whichever is written has the same nesting as PrimVal.
            if (isEnum) {
                WriteMatrix(
                    writer,
                    enumValues,
                    "Val");
            }
            else {
                if (isConv) {
                    WriteMatrix(
                        writer,
                        convertedValues,
                        "Val");
                }
                else {
                    WriteMatrix(
                        writer,
                        value,
                        "Val");
                }
            }
            writer.WriteEndObject();
        }
    }
}
