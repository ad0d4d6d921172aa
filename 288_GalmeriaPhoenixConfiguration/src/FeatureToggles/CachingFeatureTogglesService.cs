/*
 * Memoizes another feature toggle service, computing each feature's state once on first request
 * and reusing it for this instance's lifetime, with no expiry.
 */
using System;
using System.Collections.Concurrent;

namespace Galmeria.Phoenix.Configuration.FeatureToggles
{
    public class CachingFeatureTogglesService<TEnum> : IFeatureTogglesService<TEnum>
        where TEnum : struct, IConvertible
    {
        private readonly IFeatureTogglesService<TEnum> featureTogglesService;

        private readonly ConcurrentDictionary<TEnum, Lazy<bool>> enabledCache = new ConcurrentDictionary<TEnum, Lazy<bool>>();

        public CachingFeatureTogglesService(IFeatureTogglesService<TEnum> featureTogglesService)
        {
            this.featureTogglesService = featureTogglesService;
        }

        /// <summary>
        /// Storing a Lazy lets concurrent first callers share one evaluation even if GetOrAdd runs
        /// the factory more than once.
        /// </summary>
        public bool IsEnabled(TEnum featureName) =>
            enabledCache.GetOrAdd(featureName, fn => new Lazy<bool>(() => featureTogglesService.IsEnabled(fn))).Value;
    }
}
