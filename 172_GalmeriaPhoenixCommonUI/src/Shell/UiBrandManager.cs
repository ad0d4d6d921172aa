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
    /// <summary>
    /// Brand choice is made once in Initialize and kept for the lifetime of the single instance.
    /// </summary>
    [Export(typeof(IUiBrandManager), IsSingleton = true)]
    public class UiBrandManager : UiAppearanceManagerBase, IUiBrandManager
    {
        private readonly Lazy<IAppConfiguration> appConfiguration;

        [ImportingConstructor]
        public UiBrandManager(Lazy<IResourceDictionaryFactory> resourceDictionaryFactory,
                              Lazy<ICommandCatalog> commandCatalog,
                              Lazy<IPreferenceManager> preferenceManager,
                              Lazy<IEventAggregator> eventAggregator,
                              Lazy<IQueryFeatureTogglesConfiguration> queryFeatureTogglesConfiguration,
                              Lazy<IAppConfiguration> appConfiguration)
            : base(resourceDictionaryFactory, commandCatalog, preferenceManager, eventAggregator, queryFeatureTogglesConfiguration)
        {
            this.appConfiguration = appConfiguration;
        }

        private IList<UiResourceInfo> AvailableBrands { get; set; }

        public UiResourceInfo CurrentBrand { get; private set; }

        public void Initialize(IReadOnlyList<string> resourceFiles)
        {
            // Initialize must run before CurrentBrand is read; until then it is null.
            AvailableBrands = DiscoverAvailableResources(resourceFiles);

            // Apply the Brand configuration (i.e. the Brand name chosen when the application was first launched); That name 
            // is contained in the AppConfiguration object. If its value is null or empty, or if it doesn't match any of the
            // available Brands, go with the first available option.

            var desiredBrand = appConfiguration.Value.BrandName;

            // Order matters: the configured brand (case-insensitive), then the first with a
            // non-empty id, then the first entry at all; null only when no brand package was
            // found.
            CurrentBrand = AvailableBrands.FirstOrDefault(b => string.Equals(b.Id, desiredBrand, StringComparison.OrdinalIgnoreCase)) ??
                           AvailableBrands.FirstOrDefault(c => !string.IsNullOrEmpty(c.Id)) ??
                           (AvailableBrands.Count > 0 ? AvailableBrands[0] : null);
        }

        public override string GetResourceId(string dllName)
        {
            var resourceQualifier = new UiResourceQualifier(ParseDllName(dllName));

            return resourceQualifier.Brand;
        }
    }
}
