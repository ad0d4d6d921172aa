using System.Xml.Linq;

namespace Syrora.MpConfig.ConstantsModel;

internal static class ValueExtractor
{
    private const string FormatAttribute = "Format";
    private const string SerializedType = "Serialized";

    /// <summary>
    /// An explicit format wins over the element's Format attribute.
    /// </summary>
    public static T ExtractValue<T>(XElement valueElement, string typeName, string format = null)
    {
        // If a format is not given and cannot be determined from the element, assume an empty format and continue with extraction
        format ??= valueElement?.Attribute(FormatAttribute)?.Value;

        // Only the exact value "Serialized" selects binary decoding; a null or any other format
        // falls back to raw text parsing.
        switch (format)
        {
            case SerializedType:
                return SerializedValueExtractor.ExtractSerializedValue<T>(valueElement, typeName);
            default: // If the value is not serialized, it is treated as a raw string.
                return RawValueExtractor.ExtractRawValue<T>(valueElement, typeName);
        }
    }
}
