/*
 * Filters a sequence down to the items whose localized title contains a search string, using
 * CustomStringComparer.Contains built from the given culture. A null or empty search gives an
 * empty list, not every item. Each item is tested twice; for example, " red car" is tried as "red
 * car" and as "redcar".
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Syrora.SoundStudio.Localization;

namespace Syrora.SoundStudio.Logic
{
    public static class SearchFilter
    {
        public static IEnumerable<T> Filter<T>(this IEnumerable<T> source, string searchString, System.Func<T, ILocalized<string>> titleRetrieval, CultureInfo cultureInfo)
        {
            if (string.IsNullOrEmpty(searchString))
            {
                return new List<T>();
            }

            var trimmed = searchString.TrimStart(' ');
            var noSpaces = trimmed.Replace(" ", string.Empty);
            var comparer = new CustomStringComparer(cultureInfo, true, true);

            return source.Where(item =>
                MatchSearchToElement(trimmed, titleRetrieval(item), comparer) ||
                MatchSearchToElement(noSpaces, titleRetrieval(item), comparer));
        }

        static bool MatchSearchToElement(string search, ILocalized<string> data, CustomStringComparer comparer)
        {
            return comparer.Contains(data?.Value, search);
        }
    }
}
