/*
 * Shared base for the write-only variable converters. It holds the export format, the variable's
 * value converter and the definition name, and provides helpers that turn nested lists into JSON
 * arrays and that try to map raw values to converted numbers or enum strings. The Write helpers
 * nest by depth, matrix → table → array: only the outermost call names its array, and inner calls
 * pass an empty name so they write unnamed elements. The TryGenerate helpers follow the same
 * nesting and are all-or-nothing, so a level succeeds only if every element below it succeeds.
 */
namespace Syrora.MpHal.MetaxRuntimeModel.Json {

    using System;
    using System.Collections.Generic;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    using Syrora.MpHal.MetaxRuntimeModel.Converter;

    internal abstract class VariableBaseConverter<T> : JsonConverter<T> {
        protected readonly ExportValueFormat valueFormat;
        protected readonly VariableConverter variableConverter;
        protected readonly string definitionName;

        protected VariableBaseConverter(
            ExportValueFormat valueFormat,
            VariableConverter converter,
            string definitionName) {
            this.valueFormat = valueFormat;
            this.variableConverter = converter;
            this.definitionName = definitionName;
        }

        /// <summary>
        /// Matrix helpers must be called where a property name is allowed, because they always open
        /// a named array; each table inside is written unnamed.
        /// </summary>
        protected void WriteMatrix(
            Utf8JsonWriter writer,
            List<List<List<double?>>> value,
            string matrixName) {
            writer.WriteStartArray(matrixName);
            foreach (var table in value) {
                WriteTable(writer, table, string.Empty);
            }
            writer.WriteEndArray();
        }

        protected void WriteMatrix(
            Utf8JsonWriter writer,
            List<List<List<string>>> value,
            string matrixName) {
            writer.WriteStartArray(matrixName);
            foreach (var table in value) {
                WriteTable(writer, table, string.Empty);
            }
            writer.WriteEndArray();
        }

        protected void WriteTable(
            Utf8JsonWriter writer,
            List<List<double?>> value,
            string tableName) {
            // An empty or null name means the array is an element of an enclosing array; a
            // non-empty name writes it as a property of the current object.
            if (string.IsNullOrEmpty(tableName)) {
                writer.WriteStartArray();
            }
            else {
                writer.WriteStartArray(tableName);
            }
            foreach (var list in value) {
                WriteArray(writer, list, string.Empty);
            }
            writer.WriteEndArray();
        }

        protected void WriteTable(
            Utf8JsonWriter writer,
            List<List<string>> value,
            string tableName) {

            if (string.IsNullOrEmpty(tableName)) {
                writer.WriteStartArray();
            }
            else {
                writer.WriteStartArray(tableName);
            }
            foreach (var list in value) {
                WriteArray(writer, list, string.Empty);
            }
            writer.WriteEndArray();
        }

        protected void WriteArray(
            Utf8JsonWriter writer,
            List<double?> value,
            string arrayName)
        {
            if (string.IsNullOrEmpty(arrayName)) {
                writer.WriteStartArray();
            }
            else {
                writer.WriteStartArray(arrayName);
            }
            // Null entries become JSON null. Values go through decimal, so NaN, infinity or
            // magnitudes beyond decimal's range make Convert.ToDecimal throw OverflowException.
            foreach (var item in value) {
                if (item.HasValue) {
                    writer.WriteNumberValue(Convert.ToDecimal(item));
                }
                else {
                    writer.WriteNullValue();
                }
            }
            writer.WriteEndArray();
        }

        protected void WriteArray(
            Utf8JsonWriter writer,
            List<string> value,
            string name) {
            if (string.IsNullOrEmpty(name)) {
                writer.WriteStartArray();
            }
            else {
                writer.WriteStartArray(name);
            }
            foreach (var item in value) {
                writer.WriteStringValue(item);
            }
            writer.WriteEndArray();
        }

        /// <summary>
        /// Stops at the first table that fails and returns false; convertedValues then holds only
        /// the tables before it and should be ignored. An empty matrix returns false because
        /// isGenerated is never set.
        /// </summary>
        protected bool TryGenerateMatrixConvValues(
            List<List<List<double?>>> values,
            out List<List<List<double?>>> convertedValues) {
            var isGenerated = false;
            convertedValues = new List<List<List<double?>>>();
            foreach (var v in values) {
                isGenerated = TryGenerateTableConvValues(
                    v,
                    out var convertedTable);
                if (!isGenerated) {
                    break;
                }
                convertedValues.Add(convertedTable);
            }
            return isGenerated;
        }

        /// <summary>
        /// Same contract one level down: every row must convert fully. A row that is empty fails,
        /// because the list helper returns false for it, and so does an empty table.
        /// </summary>
        protected bool TryGenerateTableConvValues(
            List<List<double?>> values,
            out List<List<double?>> convertedValues) {
            var isGenerated = false;
            convertedValues = new List<List<double?>>();
            foreach (var v in values) {
                isGenerated = TryGenerateListConvValues(
                    v,
                    out var convertedList);
                if (!isGenerated) {
                    break;
                }
                convertedValues.Add(convertedList);
            }
            return isGenerated;
        }

        /// <summary>
        /// Every element must be non-null and yield a value from TryPrimToConv. The first null
        /// element or failed conversion sets convertedValues to null and returns false. With no
        /// variableConverter the null-conditional call yields null, so the result is false.
        /// Example: [1, 2] where both convert gives true with two values; [1, null] gives false; []
        /// gives false with an empty list.
        /// </summary>
        protected bool TryGenerateListConvValues(
            List<double?> values,
            out List<double?> convertedValues) {
            var isGenerated = false;
            convertedValues = new List<double?>();
            foreach (var value in values) {
                if (value.HasValue) {
                    var temp = variableConverter?.TryPrimToConv(value.Value);
                    if (temp.HasValue) {
                        convertedValues.Add(temp);
                        isGenerated = true;
                        continue;
                    }
                }
                isGenerated = false;
                convertedValues = null;
                break;
            }
            return isGenerated;
        }

        /// <summary>
        /// Mirrors the conversion helpers but maps to enum text, so a matrix succeeds only when
        /// every element of every row has an enum name.
        /// </summary>
        protected bool TryGenerateMatrixEnumValues(
            List<List<List<double?>>> values,
            out List<List<List<string>>> convertedValues) {
            var isGenerated = false;
            convertedValues = new List<List<List<string>>>();
            foreach (var value in values) {
                isGenerated = TryGenerateTableEnumValues(
                    value,
                    out var convertedTable);
                if (!isGenerated) {
                    break;
                }
                convertedValues.Add(convertedTable);
            }
            return isGenerated;
        }

        protected bool TryGenerateTableEnumValues(
            List<List<double?>> values,
            out List<List<string>> convertedValues) {

            var isGenerated = false;
            convertedValues = new List<List<string>>();
            foreach (var v in values) {
                isGenerated = TryGenerateListEnumValues(
                    v,
                    out var convertedList);
                if (!isGenerated) {
                    break;
                }
                convertedValues.Add(convertedList);
            }
            return isGenerated;
        }

        protected bool TryGenerateListEnumValues(
            List<double?> values,
            out List<string> convertedValues) {
            var isGenerated = false;
            convertedValues = new List<string>();
            foreach (var value in values) {
                if (value.HasValue) {
                    // A null or empty enum text counts as no mapping and fails the whole list, as
                    // does a missing variableConverter.
                    var temp = variableConverter?.TryPrimToEnum(value.Value);
                    if (!string.IsNullOrEmpty(temp)) {
                        convertedValues.Add(temp);
                        isGenerated = true;
                        continue;
                    }
                }
                isGenerated = false;
                convertedValues = null;
                break;
            }
            return isGenerated;
        }
    }
}
