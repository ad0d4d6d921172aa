using System.Globalization;
using System.Linq;

namespace ToBeTranslated.Phoenix1.Core
{
    /// <summary>
    /// Reads the number in a Verifit input-level key, e.g. "Soft50" gives 50 and "Avg65" gives 65;
    /// a key without digits ("Mpo") gives 0.
    /// </summary>
    public static class StringExtensions
    {
        public static double ToValue(this string value)
        {
            var digits = new string((value ?? string.Empty).Where(c => char.IsDigit(c) || c == '.').ToArray());
            double result;
            return double.TryParse(digits, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0;
        }
    }
}
