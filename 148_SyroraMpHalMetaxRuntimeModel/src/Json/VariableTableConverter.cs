/*
 * Writes a table of nullable doubles in the same export shapes as the scalar writer, writing each
 * field as a whole table. The format, converter and definition name come from the base class, and
 * reading throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using Syrora.MpHal.MetaxRuntimeModel.Converter;

namespace Syrora.MpHal.MetaxRuntimeModel.Json;

internal class VariableTableConverter : VariableBaseConverter<List<List<double?>>>
{
  public VariableTableConverter(ExportValueFormat valueFormat, VariableConverter? converter, string definitionName) : base(valueFormat, converter, definitionName)
  {
  }

  public override List<List<double?>> Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
  {
    throw new NotSupportedException();
  }

  public override void Write(Utf8JsonWriter writer, List<List<double?>> value, JsonSerializerOptions options)
  {
    if (valueFormat == ExportValueFormat.Simple)
    {
      WriteTable(writer, value, definitionName);
      return;
    }

    writer.WriteStartObject(definitionName);
    WriteTable(writer, value, "PrimVal");
    bool hasEnumValue = TryGenerateTableEnumValues(value, out List<List<string?>>? enumValues);
    List<List<double?>>? converted = null;
    // The && short-circuit skips conversion when enum generation reports true, so a table carries
    // ConvVal or EnumVal but never both.
    bool hasConvertedValue = !hasEnumValue && TryGenerateTableConvValues(value, out converted);
    if (hasConvertedValue)
    {
      WriteTable(writer, converted, "ConvVal");
    }

    if (hasEnumValue)
    {
      WriteTable(writer, enumValues, "EnumVal");
    }

    // Unlike the scalar writer, Val is added only when the format equals EnrichedQueryable. It
    // prefers the enum table, then the converted table, then the raw table.
    if (valueFormat != ExportValueFormat.EnrichedQueryable)
    {
      writer.WriteEndObject();
      return;
    }

    if (hasEnumValue)
    {
      WriteTable(writer, enumValues, "Val");
    }
    else if (hasConvertedValue)
    {
      WriteTable(writer, converted, "Val");
    }
    else
    {
      WriteTable(writer, value, "Val");
    }

    writer.WriteEndObject();
  }
}
