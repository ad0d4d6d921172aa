/*
 * Serves localized strings for one package's resource list. Entries are grouped by lower-cased
 * name once, and each request returns a RelayLocalized that recomputes its value from the current
 * UI or content culture. Every returned object is registered with the PackageResourceManager so
 * that culture changes can reach it, and lookups that find nothing fall back to the caller's
 * default.
 */
namespace Syrora.SoundStudio.Data.Resources
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Localization;
    using Model.Resources;

    internal class ListResourceProvider : IListResourceProvider
    {
        private readonly PackageResourceManager manager;
        private readonly ICurrentCultureManager cultures;
        private readonly Dictionary<string, List<ResourceModel>> resources;

        public ListResourceProvider(
            PackageResourceManager manager,
            ICurrentCultureManager cultures,
            IEnumerable<ResourceModel> resources)
        {
            this.manager = manager;
            this.cultures = cultures;
            // Lower-casing the key here and again in GetResourceValue makes name lookup
            // case-insensitive; entries whose names differ only in case land in the same group.
            this.resources = resources.GroupBy(r => r.Name.ToLower())
                                      .ToDictionary(g => g.Key, g => g.ToList());
        }

        public ILocalized<string> GetUiLocalization(string resourceName, string defaultValue)
        {
            RelayLocalized<string> localized = new RelayLocalized<string>(() => this.GetResourceValue(resourceName, cultures.UiCulture) ?? defaultValue, defaultValue);
            manager.UiResources.Add(localized);
            return localized;
        }

        public ILocalized<string> GetContentLocalization(string resourceName, string defaultValue)
        {
            RelayLocalized<string> localized =
                new RelayLocalized<string>(
                    () => this.GetResourceValue(resourceName, cultures.ContentCulture) ?? defaultValue, defaultValue);
            manager.ContentResources.Add(localized);
            return localized;
        }

        private string GetResourceValue(string resourceName, CultureInfo culture)
        {
            List<ResourceModel> matchingResources;
            // A null culture or an unknown name yields null, which the relay lambdas replace with
            // defaultValue.
            if (culture == null || !this.resources.TryGetValue(resourceName.ToLower(), out matchingResources))
            {
                return null;
            }

            // Takes the first culture from FallBackCultures for which any entry's Locale matches
            // its name, ignoring case.
            var bestFallBackCulture = culture.FallBackCultures().FirstOrDefault(
                c => matchingResources.Any(r => r.Locale.Equals(c.Name, StringComparison.InvariantCultureIgnoreCase)));
            if (bestFallBackCulture == null)
            {
                return null;
            }

            try
            {
                return matchingResources.Single(r => r.Locale.Equals(bestFallBackCulture.Name, StringComparison.InvariantCultureIgnoreCase)).Value;
            }
            catch (InvalidOperationException e)
            {
                // Single fails when that locale has several entries, and the message lists them:
                // entries de-DE:A and de-DE:B aggregate to ", de-DE : A, de-DE : B", which
                // TrimStart turns into "de-DE : A, de-DE : B".
                throw new Exception(
                    "Duplicate entries found in package for " + bestFallBackCulture.Name + ": [" +
                    matchingResources.Where(
                        r => r.Locale.Equals(
                            bestFallBackCulture.Name,
                            StringComparison.InvariantCultureIgnoreCase)).Aggregate(
                                string.Empty,
                                (a, c) => string.Format("{0}, {1} : {2}", a, c.Locale, c.Value)).TrimStart(',', ' ') +
                    "]",
                    e);
            }
        }
    }
}
