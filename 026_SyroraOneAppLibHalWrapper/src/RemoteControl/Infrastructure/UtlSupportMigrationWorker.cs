/*
 * Moves UTL service versions kept under a legacy storage key into the repository as one
 * UtlSupportStoreable. Execute reads the legacy string, parses it as a service-name-to-Version map
 * using the same Version converter as the repository adapter, and writes it with PutAsync.
 */
using System.Text.Json;
using Syrora.OneApp.Lib.InternalFramework.Json;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Lib.Storage.Contracts.Migration;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;

internal sealed class UtlSupportMigrationWorker : IMigrationWorker
{
    private const string LegacyKey = "HalWrapper_SupportedUtlServices";

    private readonly Guid _utlSupportId;
    private readonly ILegacyDataManager _dataManager;
    private readonly IRepository<UtlSupportStoreable> _repository;
    private readonly JsonSerializerOptions _jsonSerializerOptions;

    public UtlSupportMigrationWorker(ILegacyDataManager dataManager, IRepository<UtlSupportStoreable> repository)
    {
        _dataManager = dataManager;
        _repository = repository;
        // Same Guid as the cache id in UtlSupportController, so migrated data becomes the entry
        // that controller reads at startup.
        _utlSupportId = new Guid("1d8fbb39-3252-4aa5-84a3-17b71436a5b3");
        _jsonSerializerOptions = new JsonSerializerOptions
        {
            Converters = { new VersionSerializationConverter() }
        };
    }

    public async Task<bool> Execute()
    {
        var legacyData = await _dataManager.ReadFromLegacyStorage(LegacyKey);
        if (!string.IsNullOrWhiteSpace(legacyData))
        {
            var legacyModel = JsonSerializer.Deserialize<Dictionary<string, Version>>(legacyData, _jsonSerializerOptions);
            if (legacyModel != null)
            {
                await _repository.PutAsync(new UtlSupportStoreable(_utlSupportId, legacyModel));
            }
        }

        // Returns true in every case, including when no legacy data exists or it parses to null.
        return true;
    }
}
