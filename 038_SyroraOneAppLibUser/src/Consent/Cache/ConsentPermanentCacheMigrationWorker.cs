/*
 * Moves the consent cache from a legacy string store into the repository, as one record under the
 * same fixed id the permanent consent cache reads. Missing or blank legacy data means nothing to
 * migrate and reports success. Otherwise the JSON list is deserialized and stored. Success means
 * the repository returned a non-null result; invalid JSON throws from the deserializer.
 */
using System.Text.Json;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Lib.Storage.Contracts.Migration;

namespace Syrora.OneApp.Lib.User.Consent.Cache
{
    internal sealed class ConsentPermanentCacheMigrationWorker : IMigrationWorker
    {
        private readonly ILegacyDataManager _dataManager;
        private readonly IRepository<ConsentPermanentCacheStoreable> _repository;

        private const string LegacyKey = "ConsentPermanentCacheData";
        private readonly Guid _consentPermanentCacheId;

        public ConsentPermanentCacheMigrationWorker(ILegacyDataManager dataManager, IRepository<ConsentPermanentCacheStoreable> repository)
        {
            _dataManager = dataManager;
            _repository = repository;
            _consentPermanentCacheId = new Guid("c19003ac-9bcd-4ed5-bdb5-da2d93b4d283");
        }

        public async Task<bool> Execute()
        {
            var legacyData = await _dataManager.ReadFromLegacyStorage(LegacyKey);

            if (string.IsNullOrWhiteSpace(legacyData))
            {
                return true;
            }

            var deserialized = JsonSerializer.Deserialize<ICollection<ConsentSavedData>>(legacyData);
            var cacheablePermanentData = new ConsentPermanentCacheStoreable(_consentPermanentCacheId, deserialized);

            return (await _repository.PutAsync(cacheablePermanentData)) != null;
        }
    }
}
