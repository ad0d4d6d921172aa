/*
 * Sorts items into a fixed order of ids read from the Item elements of a configuration XML
 * element. Items whose ids are not in that order are appended afterwards in their original order.
 * Ids are matched ordinally, optionally ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Galmeria.Phoenix.CommonUI.Support
{
    internal class ListBasedStrategy : ISortingStrategy
    {
        private IList<string> configuredSortOrder;

        public ListBasedStrategy(XElement sortElement)
        {
            this.InitializeSortOrder(sortElement);
        }

        public IEnumerable<T> Sort<T>(IEnumerable<T> items, Func<T, string> idResolver, Func<T, string> labelResolver, bool ignoreCase)
        {
            if (items == null)
                return null;

            // Without an id resolver, ToString supplies each item's id.
            if (idResolver == null)
                idResolver = item => item.ToString();

            var sourceList = items.ToList();

            var comparer = ignoreCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal;
            var comparision = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;

            // Intersect keeps the configured order and drops duplicates and any ids absent from
            // the items. Example: configured b,a,x with item ids a,c,b gives b,a, and the final
            // list is b,a,c.
            var sortOrder = this.configuredSortOrder
                                .Intersect(sourceList.Select(idResolver), comparer);

            var unsortedItems = sourceList.Where(item => !sortOrder.Contains(idResolver(item), comparer))
                                          .ToList();

            // Every item whose id equals a configured id is emitted, so items sharing an id stay
            // together in source order.
            var returnList = sortOrder.SelectMany(id => sourceList.Where(item => String.Equals(idResolver(item), id, comparision)))
                                      .ToList();

            returnList.AddRange(unsortedItems);

            return returnList;
        }

        private void InitializeSortOrder(XElement sortElement)
        {
            // Each Item element must carry an id attribute, since its Value is read directly.
            this.configuredSortOrder = sortElement.Elements("Item")
                                                  .Select(item => item.Attribute("id").Value)
                                                  .ToList();
        }
    }
}
