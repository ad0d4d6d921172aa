/*
 * Keeps consent statuses in memory, keyed by consent id, in front of another IConsentCache. On a
 * miss, reads fall through to the next level and copy its result into memory with time measures
 * resumed from the stored ages. Writes and refresh restarts update memory and pass through to the
 * next level.
 */
using System.Collections.Concurrent;
using Syrora.OneApp.Lib.User.Consent.Cache.TimeMeasure;
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Lib.User.Consent.Cache
{
    internal sealed class ConsentCacheVolatile : IConsentCache
    {
        private readonly ConcurrentDictionary<Guid, ConsentCachedVolatileData> _cache;

        private readonly IConsentCache _nextLevelCache;
        private readonly ITimeMeasureFactory _timeMeasureFactory;

        public ConsentCacheVolatile(IConsentCache nextLevelCache, ITimeMeasureFactory timeMeasureFactory)
        {
            _nextLevelCache = nextLevelCache;
            _timeMeasureFactory = timeMeasureFactory;
            _cache = new ConcurrentDictionary<Guid, ConsentCachedVolatileData>();
        }

        public void Clear()
        {
            _cache.Clear();
            _nextLevelCache.Clear();
        }

        public async Task<IConsentCachedData> TryGet(IConsentDefinition consentDefinition)
        {
            if (_cache.TryGetValue(consentDefinition.ConsentId, out var result))
            {
                return result;
            }

            // A null here means the consent is unknown at both levels.
            var fetchedData = await _nextLevelCache.TryGet(consentDefinition);
            if (fetchedData == null)
            {
                return null;
            }

            // Measures resume at the reported ages: a value known 3 minutes ago reads 3 minutes
            // and keeps counting.
            var cachedData = new ConsentCachedVolatileData(fetchedData.LastKnownValue, _timeMeasureFactory,
                _timeMeasureFactory.StartNewAt(fetchedData.TimeFromKnownValue),
                _timeMeasureFactory.StartNewAt(fetchedData.TimeFromLastRefreshAttempt));

            // If another caller added the same id meanwhile, TryAdd fails and this call returns
            // null instead of the existing entry.
            return _cache.TryAdd(consentDefinition.ConsentId, cachedData) ? cachedData : null;
        }

        public Task<IConsentCachedData> Set(IConsentDefinition consentDefinition, ConsentStatus consentStatus)
        {
            var result = _cache.AddOrUpdate(consentDefinition.ConsentId,
                _ => new ConsentCachedVolatileData(consentStatus, _timeMeasureFactory, _timeMeasureFactory.StartNew()), (_, value) =>
                {
                    value.UpdateKnownValue(consentStatus);
                    return value;
                });
            
            // The next level's task is not awaited; the returned value comes from memory.
            _nextLevelCache.Set(consentDefinition, consentStatus);
            
            return Task.FromResult((IConsentCachedData)result);
        }
        
        public Task<IConsentCachedData> RestartTimeFromLastRefreshAttempt(IConsentDefinition consentDefinition)
        {
            _nextLevelCache.RestartTimeFromLastRefreshAttempt(consentDefinition);
            
            if (!_cache.TryGetValue(consentDefinition.ConsentId, out var result))
            {
                return Task.FromResult((IConsentCachedData) null);
            }

            result.RestartTimeFromLastRefreshAttempt();
            return Task.FromResult((IConsentCachedData) result);
        }
    }
}
