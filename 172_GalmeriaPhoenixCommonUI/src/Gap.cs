/*
 * Describes the spacing between a panel's neighbouring children as either a fixed number of pixels
 * or Auto, and lets XAML attribute text set it through GapConverter. The converter turns doubles
 * and ints into pixel gaps, the word Auto into an Auto gap, and other strings read as invariant
 * numbers into pixel gaps; ToString writes the same forms back.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// The space between neighbouring children of a panel: a number of pixels, or Auto (resolved from the gap
    /// resources of the two children).
    /// </summary>
    [TypeConverter(typeof(GapConverter))]
    public class Gap
    {
        /// <summary>
        /// An Auto gap keeps Value at 0; only the pixel constructor sets it.
        /// </summary>
        public Gap(GapUnitType unitType)
        {
            UnitType = unitType;
        }

        public Gap(double value)
        {
            UnitType = GapUnitType.Pixel;
            Value = value;
        }

        public GapUnitType UnitType { get; }

        public double Value { get; }

        public bool IsAuto => UnitType == GapUnitType.Auto;

        public bool IsAbsolute => UnitType == GapUnitType.Pixel;

        public override string ToString()
        {
            return IsAuto ? "Auto" : Value.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Converts "Auto" or a number (XAML attribute text) to a <see cref="Gap"/>.
    /// </summary>
    public class GapConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || sourceType == typeof(double) || sourceType == typeof(int) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            switch (value)
            {
                case Gap gap:
                    return gap;
                case double number:
                    return new Gap(number);
                case int number:
                    return new Gap(number);
                // The match ignores case and surrounding spaces, so " auto " also gives an Auto
                // gap.
                case string text when string.Equals(text.Trim(), "Auto", StringComparison.OrdinalIgnoreCase):
                    return new Gap(GapUnitType.Auto);
                // The invariant culture makes "4.5" mean 4.5 pixels in any locale; text that is
                // neither Auto nor a number goes to the base converter.
                case string text when double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var pixels):
                    return new Gap(pixels);
                default:
                    return base.ConvertFrom(context, culture, value);
            }
        }
    }
}
