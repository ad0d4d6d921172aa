/*
 * Converts a Hotspot to and from "x,y" text, such as a XAML attribute value. ConvertFrom splits
 * the text at its single comma and parses both numbers with the invariant culture, so the decimal
 * point is always '.', whatever the UI culture.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Galmeria.Phoenix.CommonUI;

/// <summary>
/// Reads a <see cref="Hotspot"/> from XAML text "x,y" (invariant numbers); empty text is the empty hotspot.
/// </summary>
public class HotspotTypeConverter : TypeConverter
{
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
        return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
    }

    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
        return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        if (value is not string text)
        {
            return base.ConvertFrom(context, culture, value);
        }

        // Blank or whitespace-only text gives Hotspot.Empty rather than a parse error.
        if (string.IsNullOrWhiteSpace(text))
        {
            return Hotspot.Empty;
        }

        var parts = text.Split(',');
        // Text such as "5" or "1,2,3" splits into 1 or 3 parts and throws.
        if (parts.Length != 2)
        {
            throw new FormatException($"'{text}' is not a hotspot; expected \"x,y\".");
        }

        // NumberStyles.Float accepts surrounding whitespace and exponents, so " 3 , 4e1" gives (3,
        // 40); text that is not a number makes double.Parse throw FormatException.
        return new Hotspot(double.Parse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture),
                           double.Parse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture));
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
        if (destinationType == typeof(string) && value is Hotspot hotspot)
        {
            // An empty hotspot is written as empty text, which ConvertFrom reads back as
            // Hotspot.Empty.
            return hotspot.IsEmpty ? string.Empty : string.Format(CultureInfo.InvariantCulture, "{0},{1}", hotspot.X, hotspot.Y);
        }

        return base.ConvertTo(context, culture, value, destinationType);
    }
}
