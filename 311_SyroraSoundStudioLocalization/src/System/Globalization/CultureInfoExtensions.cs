/*
 * Lists a culture and its parent chain, ending with the invariant culture, e.g. fr-CA, fr,
 * invariant; the invariant culture yields only itself.
 */
using System.Collections.Generic;
using System.Globalization;

namespace System.Globalization
{
    public static class CultureInfoExtensions
    {
        public static IEnumerable<CultureInfo> FallBackCultures(this CultureInfo culture)
        {
            while (!culture.Equals(CultureInfo.InvariantCulture))
            {
                yield return culture;
                culture = culture.Parent;
            }
            yield return CultureInfo.InvariantCulture;
        }
    }
}
