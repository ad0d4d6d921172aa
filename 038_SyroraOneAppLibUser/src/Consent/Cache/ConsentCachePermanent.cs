/*
 * Persists the last known status of personal consents to a repository, keeping every consent in
 * one record under a fixed id. Each public operation holds a one-slot semaphore, so reading the
 * whole list, changing one entry and writing the list back never interleave. Non-personal consent
 * definitions are ignored and yield null. A record that fails to deserialize is treated as absent,
 * so the next Set starts a fresh list and overwrites it.
 */
using System.Text.Json;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Lib.User.Consent.Cache
{
    /// <summary>
    /// The implementation of consent cache which stores save information in repository.
    /// This cache stores only personal consents.
    /// </summary>
    internal sealed class ConsentCachePermanent: IConsentCache
    {
        private readonly IRepository<ConsentPermanentCacheStoreable> _repository;
        private readonly IDateTimeProvider _dateTimeProvider;
        /// <summary>
        /// Admits one caller at a time, readers included, so concurrent Set calls cannot overwrite
        /// each other's list.
        /// </summary>
        private readonly SemaphoreSlim _readerWriterLockSlim;
        /// <summary>
        /// Key of the single repository record holding all cached consents; the migration worker
        /// writes under the same id.
        /// </summary>
        private Guid ConsentPermanentCacheId { get; }

        public ConsentCachePermanent(IRepository<ConsentPermanentCacheStoreable> repository, IDateTimeProvider dateTimeProvider)
        {
            _repository = repository;
            _dateTimeProvider = dateTimeProvider;
            _readerWriterLockSlim = new SemaphoreSlim(1, 1);
            ConsentPermanentCacheId = new Guid("c19003ac-9bcd-4ed5-bdb5-da2d93b4d283");
        }

        public async void Clear()
        {
            await _readerWriterLockSlim.WaitAsync();
            try
            {
                // Deletes the whole record, dropping every cached consent at once.
                await _repository.DeleteAsync(ConsentPermanentCacheId);
            }
            finally
            {
                _readerWriterLockSlim.Release();
            }
        }

        public async Task<IConsentCachedData> TryGet(IConsentDefinition consentDefinition)
        {
            if (!ShouldConsentBeCached(consentDefinition))
            {
                return null;
            }

            await _readerWriterLockSlim.WaitAsync();
            ConsentSavedData data;
            try
            {
                (_, data) = await GetDataAsync(consentDefinition);
            }
            finally
            {
                _readerWriterLockSlim.Release();
            }

            // Wrapping happens after the lock is released; null data gives a null result.
            return PrepareResult(data);
        }
        
        public async Task<IConsentCachedData> Set(IConsentDefinition consentDefinition, ConsentStatus consentStatus)
        {
            if (!ShouldConsentBeCached(consentDefinition))
            {
                return null;
            }

            await _readerWriterLockSlim.WaitAsync();
            try
            {
                var (data, consentData) = await GetDataAsync(consentDefinition);

                // A missing or unreadable record starts a new list, and a consent seen for the
                // first time is appended with its id.
                data ??= new List<ConsentSavedData>();
                if (consentData == null)
                {
                    consentData = new ConsentSavedData {ConsentId = consentDefinition.ConsentId};
                    data.Add(consentData);
                }

                consentData.ConsentStatus = consentStatus;
                consentData.KnownValueAt = _dateTimeProvider.GetCurrentUtc();
                // A newly set value has no refresh attempt recorded yet.
                consentData.LastRefreshAt = null;
                // The whole list is written back, replacing the stored record.
                await SaveData(data);

                return PrepareResult(consentData);
            }
            finally
            {
                _readerWriterLockSlim.Release();
            }
        }
        
        public async Task<IConsentCachedData> RestartTimeFromLastRefreshAttempt(IConsentDefinition consentDefinition)
        {
            if (!ShouldConsentBeCached(consentDefinition))
            {
                return null;
            }

            await _readerWriterLockSlim.WaitAsync();
            try
            {
                var (data, consentData) = await GetDataAsync(consentDefinition);
                if (data == null || consentData == null)
                {
                    // Nothing to restart
                    return null;
                }

                // Only the refresh timestamp moves; the status and KnownValueAt stay as they were.
                consentData.LastRefreshAt = _dateTimeProvider.GetCurrentUtc();
                await SaveData(data);

                return PrepareResult(consentData);
            }
            finally
            {
                _readerWriterLockSlim.Release();
            }
        }

        /// <summary>
        /// Only personal consents are persisted; any other definition makes the public methods
        /// return null without taking the lock.
        /// </summary>
        private static bool ShouldConsentBeCached(IConsentDefinition consentDefinition) =>
            consentDefinition is IPersonalConsentDefinition;

        private ConsentCachedPermanentData PrepareResult(ConsentSavedData data)
        {
            return data != null ? new ConsentCachedPermanentData(data.ConsentStatus, data.KnownValueAt, data.LastRefreshAt, _dateTimeProvider) : null;
        }

        /// <summary>
        /// Returns the full stored list and the matching entry, either being null when the record
        /// is absent, has no list, or lacks the consent.
        /// </summary>
        private async Task<(ICollection<ConsentSavedData> AllData, ConsentSavedData TargetData)> GetDataAsync(IConsentDefinition consentDefinition)
        {
            ICollection<ConsentSavedData> data = null;
            try
            {
                var cache = await _repository.GetAsync(ConsentPermanentCacheId);
                data = cache?.ConsentData;
            }
            catch (JsonException)
            {
                data = null;
            }
            catch (AggregateException exception) when (exception.Flatten().InnerExceptions.Any(inner => inner is JsonException))
            {
                data = null;
            }

            // With duplicate ids the first entry wins.
            var searchedData = data?.FirstOrDefault(d => d.ConsentId == consentDefinition.ConsentId);
            return (data, searchedData);
        }

        private Task SaveData(ICollection<ConsentSavedData> data) =>
            _repository.PutAsync(new ConsentPermanentCacheStoreable(ConsentPermanentCacheId, data));
    }
}
