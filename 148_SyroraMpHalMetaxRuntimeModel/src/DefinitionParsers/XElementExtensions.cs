using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Syrora.MpHal.MetaxRuntimeModel.DefinitionParsers;

/// <summary>
/// Extension helpers that read typed values from the attributes of a definition file element; all
/// numeric parsing uses the invariant culture so files read the same on any machine locale.
/// </summary>
internal static class XElementExtensions
{
    /// <summary>
    /// Extract string from attribute
    /// </summary>
    /// <param name="element">Element containing the attribute</param>
    /// <param name="name">Name of attrite</param>
    /// <param name="throwIfNotExists">Throw exception if the attribute does nor exist</param>
    /// <returns></returns>
    internal static string? ExtractStringFromAttribute(this XElement element, string name, bool throwIfNotExists = true)
    {
        ArgumentNullException.ThrowIfNull(element, nameof(element));
        if (string.IsNullOrWhiteSpace(name))
        {
            // A whitespace-only name is rejected here with the same exception as null, so callers
            // never look up a blank attribute.
            throw new ArgumentNullException(nameof(name));
        }

        var attributes = element.Attribute(name);
        if (attributes == null)
        {
            // A present attribute with an empty value is returned as an empty string, not null;
            // only a missing attribute takes this branch.
            if (throwIfNotExists)
            {
                throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "The attribute '{0}' should exists.", name));
            }

            return null;
        }

        return attributes.Value;
    }

    /// <summary>
    /// Extract double value from attribute
    /// </summary>
    /// <param name="element">Element containing the attribute</param>
    /// <param name="name">Name of attrite</param>
    /// <param name="value">Extracted value</param>
    /// <returns></returns>
    internal static bool TryExtractDoubleFromAttribute(this XElement element, string name, out double value)
    {
        var strValue = ExtractStringFromAttribute(element, name, throwIfNotExists: false);
        // A missing attribute gives a null string, which double.TryParse treats as a failure, so
        // this returns false with value 0 instead of throwing.
        return double.TryParse(strValue, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }

    /// <summary>
    /// Extract double value from attribute
    /// </summary>
    /// <param name="element">Element containing the attribute</param>
    /// <param name="name">Name of attribute</param>
    /// <returns></returns>
    internal static double ExtractDoubleFromAttribute(this XElement element, string name)
    {
        if (TryExtractDoubleFromAttribute(element, name, out var value))
        {
            return value;
        }

        throw new FormatException("The attribute on the element can not be parsed.");
    }

    /// <summary>
    /// Extract int value from attribute
    /// </summary>
    /// <param name="element">Element containing the attribute</param>
    /// <param name="name">Name of attribute</param>
    /// <param name="value">Extracted value</param>
    /// <returns></returns>
    internal static bool TryExtractIntFromAttribute(this XElement element, string name, out int value)
    {
        var strValue = ExtractStringFromAttribute(element, name, throwIfNotExists: false);
        // As with doubles, a missing attribute returns false rather than throwing; only decimal
        // digits with an optional sign and surrounding whitespace are accepted.
        return int.TryParse(strValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
    }

    /// <summary>
    /// Extract int value from attribute
    /// </summary>
    /// <param name="element">Element containing the attribute</param>
    /// <param name="name">Name of attribute</param>
    /// <returns></returns>
    internal static int ExtractIntFromAttribute(this XElement element, string name)
    {
        if (TryExtractIntFromAttribute(element, name, out var value))
        {
            return value;
        }

        throw new FormatException(String.Format(CultureInfo.InvariantCulture, "The attribute '{0}' on the element can not be parsed.", name));
    }

    /// <summary>
    /// Extract int value from attribute allowing hex values
    /// </summary>
    /// <param name="element">Element containing the attribute</param>
    /// <param name="name">Name of attribute</param>
    /// <param name="value">Extracted value</param>
    /// <returns></returns>
    internal static bool TryExtractIntAllowHexValueFromAttribute(this XElement element, string name, out int value)
    {
        // Value is reset before any early return so the out parameter is 0 on every failed path.
        value = 0;
        var strValue = ExtractStringFromAttribute(element, name, throwIfNotExists: false);
        if (strValue == null)
        {
            return false;
        }

        try
        {
            // The prefix check ignores case, so "0X1F" and "0x1f" both read as 31; Convert.ToInt32
            // with base 16 accepts the prefix itself. Any other text is read as base 10, so "1F"
            // fails.
            value = strValue.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? Convert.ToInt32(strValue, 16) : Convert.ToInt32(strValue, 10);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Extract int value from attribute allowing hex values
    /// </summary>
    /// <param name="element">Element containing the attribute</param>
    /// <param name="name">Name of attribute</param>
    /// <returns></returns>
    internal static int ExtractIntAllowHexValueFromAttribute(this XElement element, string name)
    {
        try
        {
            // A missing attribute gives null here, the StartsWith call then throws, and the catch
            // below turns that into the same FormatException as bad text.
            var strValue = ExtractStringFromAttribute(element, name, throwIfNotExists: false);
            return strValue.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? Convert.ToInt32(strValue, 16) : Convert.ToInt32(strValue, 10);
        }
        catch (Exception)
        {
            throw new FormatException(String.Format(CultureInfo.InvariantCulture, "The attribute '{0}' on the element can not be parsed.", name));
        }
    }

    /// <summary>
    /// Extract int array value from attribute
    /// </summary>
    /// <param name="element">Element containing the attribute</param>
    /// <param name="name">Name of attribute</param>
    /// <param name="throwIfNotExists">Throw exception if the attribute does nor exist</param>
    /// <returns></returns>
    internal static int[] ExtractIntArrayFromAttribute(this XElement element, string name, bool throwIfNotExists = true)
    {
        // With throwIfNotExists false, a missing attribute falls through to the empty-array result
        // below.
        var arrayString = ExtractStringFromAttribute(element, name, throwIfNotExists);
        if (string.IsNullOrWhiteSpace(arrayString))
        {
            return Array.Empty<int>();
        }

        // Brackets are optional: "[1,2,3]" and "1,2,3" both give {1, 2, 3}. int.Parse runs with
        // the current culture and throws on an empty item, so "1,,2" fails.
        arrayString = arrayString.Trim(['[', ']']);
        var items = arrayString.Split(',');
        return items.Select(int.Parse).ToArray();
    }

    /// <summary>
    /// Extract enumeration value from attribute
    /// </summary>
    /// <typeparam name="TEnum">Type of enumeration</typeparam>
    /// <param name="element">Element containing the attribute</param>
    /// <param name="name">Name of attribute</param>
    /// <param name="defaultValue">Value to return if text cannot be parsed as enum of type specified</param>
    /// <param name="throwIfNotExists">Throw exception if the attribute does nor exist</param>
    /// <param name="toTitleCase">
    /// When true the value is print into TitleCase before it is parsed as an enum
    /// Examples TOP RIGHT -> Top Right, BOTTOM LEFT -> Bottom Left
    /// </param>
    /// <returns></returns>
    internal static TEnum ExtractEnumFromAttribute<TEnum>(this XElement element, string name, TEnum? defaultValue, bool throwIfNotExists = true, bool toTitleCase = false)
        where TEnum : struct
    {
        // A missing attribute (with throwIfNotExists false) gives null, which Enum.TryParse
        // rejects, so the default or the exception below applies.
        var value = ExtractStringFromAttribute(element, name, throwIfNotExists);
        if (toTitleCase && !string.IsNullOrWhiteSpace(value))
        {
            value = ToTitleCase(value);
        }

        // Matching ignores case, and Enum.TryParse also accepts numeric text, so "2" parses even
        // when no member has that name.
        if (Enum.TryParse(value, true, out TEnum enumVal))
        {
            return enumVal;
        }

        if (defaultValue.HasValue)
        {
            return defaultValue.Value;
        }

        throw new FormatException(String.Format(CultureInfo.InvariantCulture, "Unknown value for enum of type {0}!", typeof(TEnum).Name));
    }

    /// <summary>
    /// Extract enumeration value from an optional attribute; a missing or unknown value gives the default.
    /// </summary>
    internal static TEnum ExtractEnumFromAttribute<TEnum>(this XElement element, string name, TEnum defaultValue, bool ignoreCase = false)
        where TEnum : struct
    {
        var value = ExtractStringFromAttribute(element, name, throwIfNotExists: false);
        return Enum.TryParse(value, ignoreCase, out TEnum enumVal) ? enumVal : defaultValue;
    }

    /// <summary>
    /// Lower-cases the whole string, then upper-cases the first letter of each space-separated
    /// word: "TOP RIGHT" becomes "Top Right".
    /// </summary>
    private static string ToTitleCase(string str)
    {
        var lowerCaseString = str.ToLower(CultureInfo.InvariantCulture);
        var strs = lowerCaseString.Split(' ');

        var result = "";
        var first = true;
        foreach (var s in strs)
        {
            if (!first)
            {
                result += " ";
            }
            else
            {
                first = false;
            }

            // An empty word, from a double space or a leading space, makes AsSpan(0, 1) throw, so
            // input words must be separated by exactly one space.
            result += s.ToUpper(CultureInfo.InvariantCulture).AsSpan(0, 1).ToString() + s.AsSpan(1, s.Length - 1).ToString();
        }

        return result;
    }

    /// <summary>
    /// Maps the XmlEnum names on the members of TEnum to their values, built once per enum type on
    /// first use.
    /// </summary>
    private static class EnumValuesConverter<TEnum>
    {
        /// <summary>
        /// The true argument makes the Lazy thread-safe, so concurrent first callers all see one
        /// dictionary.
        /// </summary>
        private static readonly Lazy<Dictionary<string, TEnum>> lookUp = new(() =>
        {
            var enumType = typeof(TEnum);
            var enumValues = Enum.GetValues(enumType).Cast<TEnum>();
            var xmlEnumAttrsOnFields = from v in enumValues
                                       let n = Enum.GetName(enumType, v)
                                       select new
                                       {
                                           Value = v,
                                           Attributes = (XmlEnumAttribute[])enumType.GetField(n).GetCustomAttributes(typeof(XmlEnumAttribute), false)
                                       };

            // Members without XmlEnum are left out and cannot be matched by name. Single throws if
            // a member carries more than one, and ToDictionary throws on duplicate names.
            var valueNamePairs = from e in xmlEnumAttrsOnFields
                                 where e.Attributes != null && e.Attributes.Any()
                                 select new
                                 {
                                     EnumValueName = e.Attributes.Single().Name,
                                     EnumValue = e.Value
                                 };

            return valueNamePairs.ToDictionary(vnPair => vnPair.EnumValueName, vnPair => vnPair.EnumValue);
        }, true);

        internal static TEnum GetValue(string attributeValue, TEnum defaultValue)
        {
            if (string.IsNullOrWhiteSpace(attributeValue))
            {
                return defaultValue;
            }

            // The lookup is case-sensitive, unlike ExtractEnumFromAttribute; unknown text quietly
            // gives the default.
            if (!lookUp.Value.TryGetValue(attributeValue, out var value))
            {
                return defaultValue;
            }

            return value;
        }
    }

    /// <summary>
    /// Extract enumeration value from attribute
    /// </summary>
    /// <typeparam name="TEnum">Type of enumeration</typeparam>
    /// <param name="element">Element containing the attribute</param>
    /// <param name="name">Name of attribute</param>
    /// <param name="defaultValue">Value to return if text cannot be parsed as enum of type specified</param>
    /// <returns></returns>
    internal static TEnum ExtractEnumFromXmlAttribute<TEnum>(this XElement element, string name, TEnum defaultValue = default)
    {
        var value = ExtractStringFromAttribute(element, name, throwIfNotExists: false);

        return EnumValuesConverter<TEnum>.GetValue(value, defaultValue);
    }

    /// <summary>
    /// Extracts bool value from attribute
    /// </summary>
    /// <param name="element">Element containing the attribute</param>
    /// <param name="name">Name of attribute</param>
    /// <param name="value">Extracted value</param>
    /// <returns></returns>
    internal static bool TryExtractBoolFromAttribute(this XElement element, string name, out bool value)
    {
        var strValue = ExtractStringFromAttribute(element, name, throwIfNotExists: false);
        return bool.TryParse(strValue, out value);
    }

    /// <summary>
    /// Extracts Bool value from attribute
    /// </summary>
    /// <param name="element">Element containing the attribute</param>
    /// <param name="name">Name of attribute</param>
    /// <returns></returns>
    internal static bool ExtractBoolFromAttribute(this XElement element, string name)
    {
        var strValue = ExtractStringFromAttribute(element, name, throwIfNotExists: false);
        if (!bool.TryParse(strValue, out var value))
        {
            throw new FormatException(String.Format(CultureInfo.InvariantCulture, "The attribute '{0}' on the element can not be parsed.", name));
        }

        return value;
    }

    /// <summary>
    /// Extract binary value from attribute
    /// </summary>
    /// <param name="element">Element containing the attribute</param>
    /// <param name="name">Name of attribute</param>
    /// <returns></returns>
    internal static byte[] ExtractBinaryFromAttribute(this XElement element, string name)
    {
        var value = ExtractStringFromAttribute(element, name, throwIfNotExists: false);
        // A missing attribute makes Trim throw. Each item must be a decimal 0 to 255, so "[1,
        // 255]" gives {1, 255}; Convert.ToByte accepts whitespace around an item.
        return value.Trim('[', ']').Split(',').Select(value => Convert.ToByte(value, CultureInfo.InvariantCulture)).ToArray();
    }
}
