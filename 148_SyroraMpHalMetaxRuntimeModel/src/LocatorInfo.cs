/*
 * Collects locators for a node in insertion order and serves them as a provider. Lookups use
 * SingleOrDefault, so two locators matching the same query make it throw
 * InvalidOperationException, and AddLocator does no duplicate check.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpHal.MetaxRuntimeModel
{
    internal class LocatorInfo : Node, IEnumerable<Locator>, ILocatorProvider
    {
        private readonly List<Locator> locators = new();

        public void AddLocator(Locator locator)
        {
            locators.Add(locator);
        }

        /// <summary>
        /// A non-empty entry matches by Link and nothing else. Without one, a File locator wins,
        /// then a Diet locator, then the NoC locator with that fixed link; null if none exist.
        /// </summary>
        public Locator GetLocator(string entry = null, bool activate = false)
        {
            if (!string.IsNullOrEmpty(entry))
            {
                return locators.SingleOrDefault(l => l.Link == entry);
            }
            // Return File or Diet locator, else the firmware NoC locator
            return locators.SingleOrDefault(l => l.Kind == LocatorType.File)
                   ?? locators.SingleOrDefault(l => l.Kind == LocatorType.Diet)
                   ?? locators.SingleOrDefault(l => l.Link == "#audsp_pif_fw" && l.Kind == LocatorType.NoC);
        }

        /// <summary>
        /// Returns null when no locator has the kind, and throws when several do.
        /// </summary>
        public Locator GetLocator(LocatorType locator)
        {
            return locators.SingleOrDefault(l => l.Kind == locator);
        }

        public IEnumerator<Locator> GetEnumerator() => locators.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
