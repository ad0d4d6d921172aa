/*
 * Picks the serialized or raw reader for a value element. An explicit format argument wins over
 * the element's Format attribute, and only the exact text Serialized selects MessagePack; anything
 * else, including no format, reads raw text.
 */
using System.Xml.Linq;

namespace Syrora.MpConfig.ConstantsModel;

internal static class ValueExtractor
{
    private const string FormatAttribute = "Format";
    private const string SerializedType = "Serialized";

    public static T? ExtractValue<T>(XElement? valueElement, string typeName, string? format = null)
    {
        var formatValue = format ?? valueElement?.Attribute(FormatAttribute)?.Value;

        return formatValue == SerializedType
            ? SerializedValueExtractor.ExtractSerializedValue<T>(valueElement!, typeName)
            : RawValueExtractor.ExtractRawValue<T>(valueElement!, typeName);
    }
}
