/*
 * Tracks which market variant of the UI is in use. Discovery reuses the base class scan of
 * resource files, keyed by the market part of each parsed file name, and always puts a "default"
 * entry first. Initialize takes the market name from the app configuration. If no discovered entry
 * matches, it adds a placeholder for that name, so the configured market is still current.
 */
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI.Shell;

    [Export(typeof(IUiMarketManager), IsSingleton = true)]
    public class UiMarketManager : UiAppearanceManagerBase, IUiMarketManager
    {
        /// <summary>
        /// Id of the entry that discovery always inserts at the head of the list.
        /// </summary>
        private const string DefaultMarketId = "default";

        private readonly Lazy<IAppConfiguration> _appConfiguration;

        [ImportingConstructor]
        public UiMarketManager(
            Lazy<IResourceDictionaryFactory> resourceDictionaryFactory, 
            Lazy<ICommandCatalog> commandCatalog,
            Lazy<IPreferenceManager> preferenceManager, 
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IQueryFeatureTogglesConfiguration> queryFeatureTogglesConfiguration,
            Lazy<IAppConfiguration> appConfiguration)
            : base(resourceDictionaryFactory, commandCatalog, preferenceManager, eventAggregator, queryFeatureTogglesConfiguration)
        {
            _appConfiguration = appConfiguration;
        }

        #region IMarketManager

        public UiResourceInfo CurrentMarket { get; private set; }

        #endregion IMarketManager

        ///<inheritdoc/>
        public void Initialize(IReadOnlyList<string> resourceFiles)
        {
            string desiredMarket = _appConfiguration.Value.MarketName;

            // Goes through the override below, so the list always starts with the default entry.
            AvailableMarkets = DiscoverAvailableResources(resourceFiles);
            
            CurrentMarket = AvailableMarkets.FirstOrDefault(c => c.Id == desiredMarket);

            if (CurrentMarket == null)
            {
                // Other theme market is desired, but it is not currently discovered resource file
                if (!string.IsNullOrEmpty(desiredMarket))
                {
                    // The placeholder has no resource file, and its display name is the id in
                    // parentheses, e.g. "(X)" for market X.
                    var desiredMarketInfo = new UiResourceInfo(desiredMarket, $"({desiredMarket})", string.Empty, false);
                    AvailableMarkets.Insert(0, desiredMarketInfo);
                    CurrentMarket = desiredMarketInfo;
                }
                else
                {
                    // Default market has to be somewhere
                    CurrentMarket = AvailableMarkets.FirstOrDefault(c => !string.IsNullOrEmpty(c.Id)) 
                                    ?? (AvailableMarkets.Count > 0 ? AvailableMarkets[0] : null);
                }
            }
        }

        public override string GetResourceId(string dllName)
        {
            UiResourceQualifier qualifier = new UiResourceQualifier(ParseDllName(dllName));
            // Markets are keyed by the market part of the parsed file name rather than the locale.
            return qualifier.Market;
        }
        
        public override IList<UiResourceInfo> DiscoverAvailableResources(IReadOnlyList<string> dllNames)
        {
            var result = base.DiscoverAvailableResources(dllNames);

            var defaultMarketInfo = new UiResourceInfo(DefaultMarketId, "(default)", string.Empty, true);
            // Inserted at index 0 after the base scan, so it precedes every discovered market.
            result.Insert(0, defaultMarketInfo);

            return result;
        }

        /// <summary>
        /// Filled by Initialize and null before that.
        /// </summary>
        private IList<UiResourceInfo> AvailableMarkets { get; set; }
    }
