/*
 * Turns a frequency in hertz into display text and a unit for graph labels, switching to kilohertz
 * from 1000 upward; the number formats and unit names come from localized string resources and are
 * applied in the current culture.
 */
using System;
using System.Globalization;

namespace Galmeria.Phoenix.CommonUI.Support
{
    public static class FrequencyExtensions
    {
        public static FrequencyString GetFrequencyString(this double frequency)
        {
            string value;
            string unit;

            // Exactly 1000 already switches to kHz; 2340 is divided and rounded to one decimal,
            // giving 2.3 before formatting, while 850 stays in Hz.
            if (frequency >= 1000)
            {
                value = Math.Round(frequency / 1000, 1).ToString(PhoenixStringExtension.GetBrandedString("String.NumberFormat.0.#.Format(Value)"), CultureInfo.CurrentCulture);
                unit = PhoenixStringExtension.GetString("String.Common.Graph.Axis.KHz");
            }
            else
            {
                value = frequency.ToString(PhoenixStringExtension.GetBrandedString("String.NumberFormat.N0.Format(Value)"), CultureInfo.CurrentCulture);
                unit = PhoenixStringExtension.GetString("String.Common.Graph.Axis.Hz");
            }

            return new FrequencyString(value, unit);
        }
    }

    /// <summary>
    /// Immutable pair of the formatted number and its unit text.
    /// </summary>
    public class FrequencyString
    {
        public string Value { get; }
        public string Unit { get; }

        public FrequencyString(string value, string unit)
        {
            Value = value;
            Unit = unit;
        }
    }
}
