/*
 * Discovers customer resource assemblies and selects the current customer. Discovery adds a
 * "(none)" default entry in front of whatever the base finds. Initialize then matches the
 * configured customer name case-insensitively against the ids and falls back as described there.
 * Initialize must run before CurrentCustomer is read; until then it is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.CommonUI.Shell
{
    [Export(typeof(IUiCustomerManager), IsSingleton = true)]
    public class UiCustomerManager : UiAppearanceManagerBase, IUiCustomerManager
    {
        private readonly Lazy<IAppConfiguration> appConfiguration;

        [ImportingConstructor]
        public UiCustomerManager(Lazy<IResourceDictionaryFactory> resourceDictionaryFactory,
                                 Lazy<ICommandCatalog> commandCatalog,
                                 Lazy<IPreferenceManager> preferenceManager,
                                 Lazy<IEventAggregator> eventAggregator,
                                 Lazy<IQueryFeatureTogglesConfiguration> queryFeatureTogglesConfiguration,
                                 Lazy<IAppConfiguration> appConfiguration)
            : base(resourceDictionaryFactory, commandCatalog, preferenceManager, eventAggregator, queryFeatureTogglesConfiguration)
        {
            this.appConfiguration = appConfiguration;
        }

        private IList<UiResourceInfo> AvailableCustomers { get; set; }

        public UiResourceInfo CurrentCustomer { get; private set; }

        public void Initialize(IReadOnlyList<string> resourceFiles)
        {
            AvailableCustomers = DiscoverAvailableResources(resourceFiles);

            // Apply the customer configuration (i.e. the Customer name chosen when the application was first launched); That name 
            // is contained in the AppConfiguration object. If its value is null or empty, or if it doesn't match any of the
            // available customers, go with the first available option.

            var desiredCustomer = appConfiguration.Value.Customer;

            // Example with ids ["none", "Acme"]: a configured "acme" selects Acme. A null or
            // unknown name selects "none", because that entry is first and its id is not empty.
            CurrentCustomer = AvailableCustomers.FirstOrDefault(c => string.Equals(c.Id, desiredCustomer, StringComparison.OrdinalIgnoreCase)) ??
                              AvailableCustomers.FirstOrDefault(c => !string.IsNullOrEmpty(c.Id)) ??
                              (AvailableCustomers.Count > 0 ? AvailableCustomers[0] : null);
        }

        /// <summary>
        /// A null Customer value makes the base discovery skip the DLL, so only files that carry a
        /// customer part are listed.
        /// </summary>
        public override string GetResourceId(string dllName)
        {
            var resourceQualifier = new UiResourceQualifier(ParseDllName(dllName));

            return resourceQualifier.Customer;
        }

        public override IList<UiResourceInfo> DiscoverAvailableResources(IReadOnlyList<string> dllNames)
        {
            var discoveredResources = base.DiscoverAvailableResources(dllNames);

            // Add (none)
            var none = new UiResourceInfo("none", "(none)", "", isDefault: true);
            // Inserting at index 0 puts "(none)" first, so the list always has at least one entry
            // even when no DLLs are given. Its DLL name is empty.
            discoveredResources.Insert(0, none);

            return discoveredResources;
        }
    }
}
