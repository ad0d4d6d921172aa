/*
 * Moves the stored pairing identification from legacy storage into the repository under the key
 * HiChangeDetector uses. The first connection after migration is then compared with the legacy
 * value, not always reported as a new pairing.
 */
using System.Text.Json;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Lib.Storage.Contracts.Migration;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.Commands;

internal sealed class PairingSessionIdMigrationWorker : IMigrationWorker
{
    private readonly ILegacyDataManager _dataManager;
    private readonly IRepository<PairingSessionIdStoreable> _repository;
    private readonly Guid _pairingSessionId = Guid.Parse("2c8a8258-f217-4eda-b378-ec7c66358086");
    private const string LegacyKey = "RemoteControl_PairingSessionId";

    public PairingSessionIdMigrationWorker(ILegacyDataManager dataManager, IRepository<PairingSessionIdStoreable> repository)
    {
        _dataManager = dataManager;
        _repository = repository;
    }

    public async Task<bool> Execute()
    {
        var pairingIdString = await _dataManager.ReadFromLegacyStorage(LegacyKey);
        // Missing or whitespace-only legacy data means nothing to migrate and counts as success.
        // Otherwise the JSON string is stored, so "\"A1_B2\"" becomes A1_B2, and success depends
        // on PutAsync returning non-null.
        if (!string.IsNullOrWhiteSpace(pairingIdString))
        {
            var pairingId = JsonSerializer.Deserialize<string>(pairingIdString);

            PairingSessionIdStoreable pairingSessionStoreable = new(_pairingSessionId, pairingId!);
            var migratedPairingSessionId = await _repository.PutAsync(pairingSessionStoreable);
            return migratedPairingSessionId is not null;
        }

        return true;
    }
}
