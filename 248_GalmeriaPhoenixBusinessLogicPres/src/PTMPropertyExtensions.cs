/*
 * Compares and parses PTM property enum values given as dotted strings by keeping only the text
 * after the last dot.
 */
using System;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    internal static class PTMPropertyExtensions
    {
        /// <summary>
        /// For "A.B.FollowP1" this yields "FollowP1", and a string with no dot is returned whole.
        /// </summary>
        internal static string FormatPTMProperty(string value) => value.Split('.').LastOrDefault();

        internal static bool IsEqual(this PTMProperty property, string value) =>
            string.Equals(FormatPTMProperty(value), property.ToString());

        internal static bool IsEqual(this PTMProperty property, PTMProperty value) =>
            string.Equals(value.ToString(), property.ToString());

        internal static PTMProperty GetProperty(this string value)
        {
            // Names that do not parse become PTMProperty.None instead of throwing.
            return Enum.TryParse(FormatPTMProperty(value), out PTMProperty enumValue)
                ? enumValue
                : PTMProperty.None;
        }
    }
}
