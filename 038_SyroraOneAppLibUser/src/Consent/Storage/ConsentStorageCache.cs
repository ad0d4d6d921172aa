/*
 * Caches consent statuses in front of another IConsentStorage. A read returns the cached value
 * while it is valid and recent enough, and otherwise asks the next storage. Every write goes to
 * the next storage, and any valid answer is then cached. Unknown answers are never cached: they
 * only restart the refresh-attempt timer, and callers see Empty instead. The whole cache is
 * cleared each time the authenticated user changes, until Dispose drops that subscription.
 */
using System;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.User.Contracts.Authentication;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using JetBrains.Annotations;
using Syrora.OneApp.Lib.User.Consent.Cache;

namespace Syrora.OneApp.Lib.User.Consent.Storage
{
    internal sealed class ConsentStorageCache : IConsentStorage, IDisposable
    {
        private readonly IConsentCache _consentCache;
        private readonly IConsentStorage _nextStorage;
        private readonly IDisposable _userChangeSubscription;
        /// <summary>
        /// A cached value older than eight hours reads as Empty. Refreshing starts once a value is
        /// four hours old, and retries are spaced in multiples of five minutes.
        /// </summary>
        private static readonly TimeSpan _maxCacheTime = TimeSpan.FromHours(8);
        private static readonly TimeSpan _noRefreshCacheTime = TimeSpan.FromHours(4);
        private static readonly TimeSpan _minRetryCheckTime = TimeSpan.FromMinutes(5);
        private bool _disposedValue;

        public ConsentStorageCache([NotNull] IConsentCache consentCache,
            [NotNull] IConsentStorage nextStorage,
            [NotNull] IAuthenticationManager authenticationManager)
        {
            _consentCache = consentCache;
            _nextStorage = nextStorage;
            _userChangeSubscription = authenticationManager.UserChangeObservable.Subscribe(x => _consentCache.Clear());
        }

        public async Task<ConsentStatus> IsGrantedAsync(IConsentDefinition consent)
        {
            var cachedData = await _consentCache.TryGet(consent);

            if (cachedData == null)
                return await SetValueAsync(consent, _nextStorage.IsGrantedAsync(consent));

            // A cached Unknown always causes a new fetch.
            if (IsValid(cachedData.LastKnownValue) && !ShouldRefresh(cachedData)) return CalculateConsentStatus(cachedData);

            var result = await _nextStorage.IsGrantedAsync(consent);

            var cachedValue = IsValid(result)
                ? await _consentCache.Set(consent, result)
                : await _consentCache.RestartTimeFromLastRefreshAttempt(consent);

            // If the cache call returns null, the earlier snapshot is used, so its age still
            // decides whether the caller sees Empty.
            return CalculateConsentStatus(cachedValue ?? cachedData);
        }

        public Task<ConsentStatus> GrantAsync(IConsentDefinition consent) =>
            SetValueAsync(consent, _nextStorage.GrantAsync(consent));

        public Task<ConsentStatus> WithdrawAsync(IConsentDefinition consent) =>
            SetValueAsync(consent, _nextStorage.WithdrawAsync(consent));

        public Task<ConsentStatus> RejectAsync(IConsentDefinition consent) =>
            SetValueAsync(consent, _nextStorage.RejectAsync(consent));

        public void Dispose()
        {
            Dispose(true);
        }

        private static bool IsValid(ConsentStatus consentStatus) => consentStatus != ConsentStatus.Unknown;

        private static ConsentStatus CalculateProperResult(ConsentStatus consentStatus) =>
            IsValid(consentStatus) ? consentStatus : ConsentStatus.Empty;

        /// <summary>
        /// The gap between retries shrinks as the value ages and uses the hours part of its age. At
        /// 5h30m the gap is (8-5)*5 = 15 minutes; at 7h it is 5 minutes; from 8h on it stays at the
        /// floor of one 5-minute step.
        /// </summary>
        private static bool ShouldRefresh(IConsentCachedData consentCachedValue) => consentCachedValue.TimeFromKnownValue >= _noRefreshCacheTime &&
                                                                               consentCachedValue.TimeFromLastRefreshAttempt >
                                                                               Math.Max(_maxCacheTime.Hours - consentCachedValue.TimeFromKnownValue.Hours, 1) * _minRetryCheckTime;

        private static ConsentStatus CalculateConsentStatus(IConsentCachedData cachedData) =>
            cachedData != null && cachedData.TimeFromKnownValue <= _maxCacheTime
                ? CalculateProperResult(cachedData.LastKnownValue)
                : ConsentStatus.Empty;

        /// <summary>
        /// The storage call has already started when its task is passed in; this method only awaits
        /// it. A valid result overwrites the cache. An Unknown result keeps the old value and
        /// restarts the attempt timer.
        /// </summary>
        private async Task<ConsentStatus> SetValueAsync(IConsentDefinition consent, Task<ConsentStatus> consentStatusTask)
        {
            var result = await consentStatusTask;

            if (!IsValid(result))
                await _consentCache.RestartTimeFromLastRefreshAttempt(consent);
            else
                await _consentCache.Set(consent, result);

            return CalculateProperResult(result);
        }

        private void Dispose(bool disposing)
        {
            // Calls to Dispose after the first do nothing.
            if (_disposedValue) return;

            if (disposing)
            {
                _userChangeSubscription.Dispose();
            }

            _disposedValue = true;
        }
    }
}
