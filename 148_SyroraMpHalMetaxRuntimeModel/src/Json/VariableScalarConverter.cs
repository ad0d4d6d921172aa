/*
 * Writes one nullable double as a JSON property named after the definition, in a shape chosen by
 * the export format. Reading throws NotSupportedException. In Simple format the property is the
 * bare number or null. Otherwise it is an object whose PrimVal holds the raw value, with enum text
 * or a converted number added as the format level rises.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using Syrora.MpHal.MetaxRuntimeModel.Converter;

namespace Syrora.MpHal.MetaxRuntimeModel.Json;

internal class VariableScalarConverter : JsonConverter<double?>
{
  private readonly ExportValueFormat valueFormat;
  private readonly VariableConverter? variableConverter;
  private readonly string definitionName;

  public VariableScalarConverter(ExportValueFormat valueFormat, VariableConverter? variableConverter, string definitionName)
  {
    this.valueFormat = valueFormat;
    this.variableConverter = variableConverter;
    this.definitionName = definitionName;
  }

  public override double? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
  {
    throw new NotSupportedException();
  }

  public override void Write(Utf8JsonWriter writer, double? value, JsonSerializerOptions options)
  {
    if (value.HasValue)
    {
      double v = value.Value;
      double? converted = null;
      string? enumValue = null;
      if (valueFormat == ExportValueFormat.Simple)
      {
        writer.WriteNumber(definitionName, v);
        return;
      }

      writer.WriteStartObject(definitionName);
      writer.WriteNumber("PrimVal", v);
      // The enum lookup comes first, and the numeric conversion runs only when that lookup returns
      // null or empty text. As a result, at most one of ConvVal and EnumVal is written.
      if (variableConverter != null)
      {
        enumValue = variableConverter.TryPrimToEnum(v);
        converted = string.IsNullOrEmpty(enumValue) ? variableConverter.TryPrimToConv(v) : null;
      }

      // Format levels are compared by enum order, so any level above Simple adds ConvVal or
      // EnumVal, and any level above Enriched also adds Val.
      if (valueFormat > ExportValueFormat.Simple)
      {
        if (converted.HasValue)
        {
          writer.WriteNumber("ConvVal", converted.Value);
        }

        if (!string.IsNullOrEmpty(enumValue))
        {
          writer.WriteString("EnumVal", enumValue);
        }
      }

      // Val gives one field to query, preferring enum text, then the converted number, then the
      // raw value. For example, raw 3 with no enum text and a conversion to 1.5 writes Val 1.5.
      if (valueFormat > ExportValueFormat.Enriched)
      {
        if (!string.IsNullOrEmpty(enumValue))
        {
          writer.WriteString("Val", enumValue);
        }
        else if (converted.HasValue)
        {
          writer.WriteNumber("Val", converted.Value);
        }
        else
        {
          writer.WriteNumber("Val", v);
        }
      }

      writer.WriteEndObject();
    }
    else if (valueFormat == ExportValueFormat.Simple)
    {
      writer.WriteNull(definitionName);
    }
    else
    {
      writer.WriteStartObject(definitionName);
      writer.WriteNull("PrimVal");
      writer.WriteEndObject();
    }
  }
}
