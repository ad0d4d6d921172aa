/*
 * Moves remembered tinnitus values from legacy key-value storage into the repository. It reads a
 * JSON string, deserializes it into the repository's StorageDto list, and stores it under the
 * fixed id the repository reads. It reports success when there is nothing to migrate or the put
 * returns a non-null result.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Lib.Storage.Contracts.Migration;
using static Syrora.OneApp.Module.RemoteControl.Core.VolumePersistency.AppTinnitusPersistencyRepository;

namespace Syrora.OneApp.Module.RemoteControl.Core.VolumePersistency;

internal sealed class AppTinnitusMigrationWorker : IMigrationWorker
{
    private const string LegacyKey = "RememberedTinnitusValuesKey";
    private readonly ILegacyDataManager _dataManager;
    private readonly IRepository<AppTinnitusStoreable> _repository;
    /// <summary>
    /// Must match AppTinnitusPersistencyRepository.AppTinnitusId, or migrated values land where the
    /// repository never looks.
    /// </summary>
    private readonly System.Guid _appTinnitusId = System.Guid.Parse("24867eba-942b-4d67-bf6a-b5b4a8a2df40");


    public AppTinnitusMigrationWorker(ILegacyDataManager dataManager, IRepository<AppTinnitusStoreable> repository)
    {
        _dataManager = dataManager;
        _repository = repository;
    }

    public async Task<bool> Execute()
    {
        string legacyData = await _dataManager.ReadFromLegacyStorage(LegacyKey);

        // Missing, empty or whitespace-only legacy data counts as a completed migration.
        if (string.IsNullOrWhiteSpace(legacyData))
            return true;

        var values = JsonSerializer.Deserialize<List<StorageDto>>(legacyData);
        var data = new AppTinnitusStoreable(_appTinnitusId, values);
        return await _repository.PutAsync(data) != null;
    }
}
