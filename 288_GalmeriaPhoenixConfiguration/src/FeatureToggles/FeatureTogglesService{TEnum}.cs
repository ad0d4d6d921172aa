/*
 * Resolves a toggle by asking an ordered list of sources: the first one that defines the feature
 * decides its state, and a feature that no source defines is off.
 */
using Syrora.MpConfig.Composition;
using Microsoft.Extensions.Logging;
using System;

namespace Galmeria.Phoenix.Configuration.FeatureToggles
{
    [Export(new[] { typeof(FeatureTogglesService<>) }, IsSingleton = false)]
    public class FeatureTogglesService<TEnum> : IFeatureTogglesService<TEnum>
        where TEnum : struct, IConvertible
    {
        private readonly IFeatureTogglesImplementation<TEnum>[] featureTogglesImplementations;
        private readonly ILoggerFactory loggerFactory;
        private ILogger logger;

        private ILogger Logger => logger ??= loggerFactory?.CreateLogger<FeatureTogglesService<TEnum>>();

        [ImportingConstructor]
        public FeatureTogglesService(
            [Instance(IsOptional = true)] IFeatureTogglesImplementation<TEnum>[] featureTogglesImplementations,
            [Instance(IsOptional = true)] ILoggerFactory loggerFactory)
        {
            this.featureTogglesImplementations = featureTogglesImplementations;
            this.loggerFactory = loggerFactory;
        }

        public bool IsEnabled(TEnum featureName)
        {
            // Both imports are optional, so the array may be null; every feature then reads as
            // disabled.
            if (featureTogglesImplementations == null)
            {
                return false;
            }

            foreach (var implementation in featureTogglesImplementations)
            {
                // Later sources are never consulted once one defines the feature; for example, an
                // XML value of off overrides a hardcoded on.
                if (implementation.IsDefined(featureName))
                {
                    return implementation.IsEnabled(featureName);
                }
            }

            return false;
        }
    }
}
