/*
 * Formats a property dictionary as text, one "key : value" line per entry, joined with the
 * platform newline. For example, {"Gain", 1.5} gives "Gain : 1.5" under every culture.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Syrora.MpHal.HardwareAbstractionInterfaces
{
    public static class Extensions
    {
        public static string ToReadableString(this IReadOnlyDictionary<string, object> properties)
        {
            // A null dictionary throws ArgumentNullException; an empty one yields an empty string.
            System.ArgumentNullException.ThrowIfNull(properties);

            return string.Join(System.Environment.NewLine, properties.Select(x => x.ToReadableString()));
        }

        private static string ToReadableString(this KeyValuePair<string, object> pair)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} : {1}", pair.Key, pair.Value);
        }
    }
}
