using System.Globalization;
using System.Xml;

namespace Syrora.SoundStudio.Model.Serialization
{
    using Data;

    /// <summary>
    /// Provides conversion of various data models to and from strings.
    /// </summary>
    public static class ModelConvert
    {
        /// <summary>
        /// A string literal defining a value separator in text representations of <see cref="PolarPoint"/> objects.
        /// </summary>
        private const string PolarPointValueSeparator = ";";

        /// <summary>
        /// Converts the specified <see cref="PolarPoint"/> into a string representation.
        /// </summary>
        /// <param name="point">The value to convert.</param>
        /// <returns>A string containing the point in the format "Angle;Distance".</returns>
        public static string ToString(PolarPoint point)
        {
            // Returns null so an optional attribute is omitted rather than written empty.
            if (point == null)
            {
                return null;
            }

            // XmlConvert uses invariant formatting, e.g. angle 45 and distance 1.5 become
            // "45;1.5".
            return XmlConvert.ToString(point.Angle) + PolarPointValueSeparator + XmlConvert.ToString(point.Distance);
        }

        /// <summary>
        /// Converts the specified string representation to a <see cref="PolarPoint"/> value.
        /// </summary>
        /// <param name="text">The series of characters to convert to a <see cref="PolarPoint"/> value.</param>
        /// <returns>The <see cref="PolarPoint"/> value from the specified string.</returns>
        public static PolarPoint ToPolarPoint(string text)
        {
            // A null, empty or whitespace-only string stands for no point.
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }

            // Only the first ";" splits the text; any further ";" stays in the distance part and
            // makes its parse fail.
            var split = text.IndexOf(PolarPointValueSeparator, System.StringComparison.InvariantCulture);
            if (split == -1)
            {
                // Text without a separator cannot be split into two values, so it is rejected
                // instead of returning null.
                throw new System.Exception(string.Format("Cannot find PolarPoint value separator in text '{0}'", text));
            }

            // Invariant culture matches the XmlConvert output, so "1.5" still parses where the
            // system culture uses a comma decimal separator.
            var angle = double.Parse(text.Substring(0, split).Trim(), CultureInfo.InvariantCulture);
            var distance = double.Parse(text.Substring(split + 1).Trim(), CultureInfo.InvariantCulture);

            // The text holds the angle first, but the constructor is called with distance first.
            return new PolarPoint(distance, angle);
        }
    }
}
