/*
 * Converts literal parameter strings into typed values for the type names that parameter nodes
 * use, including bracketed vectors and matrices parsed with the invariant culture.
 */
namespace Syrora.MpHal.ProdRegsTransformationEngine.Transformation.InputProvider
{
    using System;
    using System.Globalization;
    using System.Linq;

    internal static class ValueParser
    {
        private static readonly string[] splitParameters = { "],[" };

        public static T[] ParseVector<T>(string vector)
        {
            // Whitespace is removed, then all leading and trailing brackets are trimmed and the
            // rest is split on commas, so "[1, 2, 3]" becomes "1,2,3" and yields {1, 2, 3}.
            vector = new string(
                vector.ToCharArray().Where(c => !char.IsWhiteSpace(c)).ToArray());

            return vector.Trim('[', ']').Split(',').Select(
                number => (T)Convert.ChangeType(number, typeof(T), CultureInfo.InvariantCulture.NumberFormat)).ToArray();
        }

        public static T[][] ParseMatrix<T>(string matrix)
        {
            matrix = new string(
                matrix.ToCharArray().Where(c => !char.IsWhiteSpace(c)).ToArray());

            // Rows are split on "],[" after whitespace removal: "[[1,2],[3,4]]" splits into
            // "[[1,2" and "3,4]]", which ParseVector trims to "1,2" and "3,4".
            return matrix.Split(splitParameters, StringSplitOptions.None).Select(ParseVector<T>).ToArray();
        }

        public static object ParseValue(string value, string type)
        {
            switch (type)
            {
                // A null or empty type returns the string unchanged, and Spectrum is parsed
                // exactly like MatrixDouble.
                case "String":
                case "":
                case null:
                    return value;
                case "Boolean":
                    return bool.Parse(value);
                case "Int":
                    return int.Parse(value, CultureInfo.InvariantCulture);
                case "Double":
                    return double.Parse(value, CultureInfo.InvariantCulture);
                case "VectorInt":
                    return ParseVector<int>(value);
                case "VectorDouble":
                    return ParseVector<double>(value);
                case "MatrixInt":
                    return ParseMatrix<int>(value);
                case "MatrixDouble":
                    return ParseMatrix<double>(value);
                case "Spectrum":
                    return ParseMatrix<double>(value);
                default:
                    throw new ArgumentException(FormattableString.Invariant($"Unknown value type={type}"), nameof(type));
            }
        }
    }
}
