/*
 * Serves a fixed set of feature toggles from an in-code dictionary, with no outside source. Both
 * query methods first call ConfigureCompositeFeatureToggles, which only sets a flag once under a
 * lock and changes nothing else, then answer from the dictionary.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.Configuration.FeatureTogglesService.HardcodedSource
{
    using Microsoft.Extensions.Logging;

    using Galmeria.Phoenix.Configuration.FeatureToggles;

    public class HardcodedFeatureTogglesImplementation : IFeatureTogglesImplementation<FeatureName>
    {
        private readonly ILoggerFactory? loggerFactory;

        private ILogger? logger;
        private ILogger? Logger => logger ??= loggerFactory?.CreateLogger<HardcodedFeatureTogglesImplementation>();

        /// <summary>
        /// All seven listed features are enabled, so for every feature IsEnabled and IsDefined give
        /// the same answer.
        /// </summary>
        private readonly Dictionary<FeatureName, bool> featureToggles = new()
        {
            [FeatureName.Locator] = true,
            [FeatureName.Tinnitus] = true,
            [FeatureName.FirmwareUpdate] = true,
            [FeatureName.Compatibility] = true,
            [FeatureName.VideoViewer] = true,
            [FeatureName.PhoenixFit] = true,
            [FeatureName.BatteryInfo] = true,
        };

        private readonly IQueryFeatureTogglesConfiguration featureTogglesConfiguration;
        private bool compositeFeatureTogglesConfigured;
        private object compositeFeatureTogglesConfiguredLock = new();

        public HardcodedFeatureTogglesImplementation(ILoggerFactory? loggerFactory , IQueryFeatureTogglesConfiguration featureTogglesConfiguration)
        {
            this.loggerFactory = loggerFactory;
            this.featureTogglesConfiguration = featureTogglesConfiguration;
        }
        
        public bool IsEnabled(FeatureName featureName)
        {
            this.ConfigureCompositeFeatureToggles();

            // A feature absent from the dictionary reports false, for example any FeatureName
            // member other than the seven listed above.
            return this.featureToggles.TryGetValue(featureName, out var enabled) ? enabled : false;
        }

        public bool IsDefined(FeatureName featureName)
        {
            this.ConfigureCompositeFeatureToggles();

            // Checks membership only; the stored value is not read.
            return this.featureToggles.ContainsKey(featureName);
        }

        private void ConfigureCompositeFeatureToggles()
        {
            // The unlocked check skips the lock once the flag is set, and the second check inside
            // the lock keeps two threads from both doing the setup.
            if(this.compositeFeatureTogglesConfigured) 
                return;
            
            lock (this.compositeFeatureTogglesConfiguredLock)
            {
                if(this.compositeFeatureTogglesConfigured) 
                    return;

                this.compositeFeatureTogglesConfigured = true;
            }
        }
    }
}
