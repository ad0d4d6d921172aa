/*
 * Sorts items by a label, which defaults to ToString, using the current culture's comparison and
 * optionally ignoring case. OrderBy is stable, so items with equal labels keep their input order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.CommonUI.Support
{
    internal class AlphabeticalStrategy : ISortingStrategy
    {
        public IEnumerable<T> Sort<T>(IEnumerable<T> items, Func<T, string> idResolver, Func<T, string> labelResolver, bool ignoreCase)
        {
            // Null input yields null rather than an empty sequence.
            if (items == null)
                return null;

            if (labelResolver == null)
                labelResolver = arg => arg.ToString();

            var comparer = ignoreCase ? StringComparer.CurrentCultureIgnoreCase : StringComparer.CurrentCulture;

            return items.OrderBy(labelResolver, comparer).ToList();
        }
    }
}
