/*
 * Answers feature toggle queries for an enum type by mapping each enum member to a named
 * variability model entry and an expected value. On the first query, EnsureConfigurationLoaded
 * builds the member-to-mapping dictionary from the mapping source's XML. Each later lookup asks
 * the lazily created variability model for the entry's current variant and caches whether it
 * equals the expected value. IsDefined and IsEnabled both fill and read the same cache, so once a
 * feature's result is cached it stays fixed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpConfig;
using Microsoft.Extensions.Logging;
using System.Xml.Linq;

namespace Galmeria.Phoenix.Configuration.FeatureTogglesService.FsvmSource
{
    using Microsoft.Extensions.Logging;

    using Galmeria.Phoenix.Configuration.FeatureToggles;
    using Galmeria.Phoenix.Configuration.FeatureTogglesService.XmlSource;

    public class FeatureToggleFsvmImplementation<TEnum> : IFeatureTogglesImplementation<TEnum> where TEnum : struct, IConvertible
    {
        private readonly IFsvmNameMappingSource fsvmNameMappingSource;
        /// <summary>
        /// Wrapped in Lazy so the model is only created when a mapped feature is first looked up.
        /// </summary>
        private readonly Lazy<IQueryVariabilityModel> queryVariabilityModel;
        private readonly ILoggerFactory? loggerFactory;
        
        private ILogger? logger;
        private ILogger? Logger => logger ??= loggerFactory?.CreateLogger<FeatureTogglesXmlImplementation<TEnum>>();

        private Dictionary<TEnum, FsvmNameMapping>? featureToggleFsvmMapping;
        private object lockObject = new object();
        /// <summary>
        /// Holds the resolved enabled flag for each feature; a present key also means the feature
        /// counts as defined.
        /// </summary>
        private readonly ConcurrentDictionary<TEnum, bool> cache = new();

        public FeatureToggleFsvmImplementation(Lazy<IQueryVariabilityModel> queryVariabilityModel, IFsvmNameMappingSource fsvmNameMappingSource, ILoggerFactory? loggerFactory)
        {
            this.queryVariabilityModel = queryVariabilityModel;
            this.fsvmNameMappingSource = fsvmNameMappingSource;
            this.loggerFactory = loggerFactory;
        }

        public bool IsDefined(TEnum featureName)
        {
            this.Logger?.LogDebug($"{nameof(IsDefined)} method called with {nameof(featureName)} = '{featureName}'.");

            this.EnsureConfigurationLoaded();

            // Any cached result counts as defined, including a false that IsEnabled stored for a
            // null variant.
            if (this.cache.TryGetValue(featureName, out bool _))
                return true;

            if (this.featureToggleFsvmMapping!.TryGetValue(featureName, out var mapping))
            {
                var fsvmFeatureActualValue = this.queryVariabilityModel.Value.GetVariant(mapping.FsvmName);
                // A mapped entry whose variant is null counts as undefined and is not cached, so
                // the model is asked again on the next call.
                if (fsvmFeatureActualValue == null)
                {
                    return false;
                }

                var enabled = fsvmFeatureActualValue == mapping.FsvmEnabledValue;
                this.cache.TryAdd(featureName, enabled);
                
                return true;
            }
            return false;
        }

        public bool IsEnabled(TEnum featureName)
        {
            this.Logger?.LogDebug($"{nameof(IsEnabled)} method called with {nameof(featureName)} = '{featureName}'.");

            this.EnsureConfigurationLoaded();

            if (this.cache.TryGetValue(featureName, out bool enabledFromFile))
            {
                this.Logger?.LogDebug($"{featureName} Enabled: {enabledFromFile}");
                return enabledFromFile;
            }
            else if(this.featureToggleFsvmMapping!.TryGetValue(featureName, out var mapping))
            {
                // Unlike IsDefined, this does not single out a null variant: it simply fails the
                // comparison, so false is cached.
                var enabled = this.queryVariabilityModel.Value.GetVariant(mapping.FsvmName) == mapping.FsvmEnabledValue;
                this.cache.TryAdd(featureName, enabled);
                this.Logger?.LogDebug($"{featureName} Enabled: {enabled}");
                return enabled;
            }

            this.Logger?.LogDebug($"{featureName} Enabled: false");
            return false;
        }

        private void EnsureConfigurationLoaded()
        {
            if (this.featureToggleFsvmMapping != null)
                return;

            lock (this.lockObject)
            {
                if (this.featureToggleFsvmMapping != null)
                    return;

                var featureVariabilitySource = this.fsvmNameMappingSource.GetMappingDefinition();

                // Only direct FeatureToggle children are read. Enum.Parse here is case-sensitive
                // and throws for a name that is not in TEnum, and a repeated FeatureName makes
                // ToDictionary throw; either way the field stays null, so the next call tries
                // again.
                this.featureToggleFsvmMapping = featureVariabilitySource.Elements("FeatureToggle")
                    .ToDictionary(
                        (el) => (TEnum)Enum.Parse(typeof(TEnum), el.Attribute("FeatureName").Value),
                        (el) => new FsvmNameMapping(el.Attribute("FsvmName").Value, el.Attribute("FsvmEnabledValue").Value));
            }
        }

        private class FsvmNameMapping
        {
            public FsvmNameMapping(string fsvmName, string fsvmEnabledValue)
            {
                FsvmName = fsvmName;
                FsvmEnabledValue = fsvmEnabledValue;
            }

            public string FsvmName { get; }

            public string FsvmEnabledValue { get; }
        }
    }
}
