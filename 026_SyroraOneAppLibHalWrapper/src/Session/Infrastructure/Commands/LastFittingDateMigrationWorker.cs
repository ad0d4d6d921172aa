/*
 * Copies the last fitting date from legacy storage into the repository under the key
 * HiChangeDetector reads, so fitting detection continues from the legacy value instead of
 * reseeding.
 */
using System.Text.Json;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Lib.Storage.Contracts.Migration;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.Commands;

internal sealed class LastFittingDateMigrationWorker : IMigrationWorker
{
    private readonly ILegacyDataManager _dataManager;
    private readonly IRepository<LastFittingDateStoreable> _repository;

    private readonly Guid _lastFittingDateId = Guid.Parse("b5bd4e18-9c69-42b5-a2ba-fae39a4fd610");
    private const string LegacyKey = "RemoteControl_LastFittingDateId";

    public LastFittingDateMigrationWorker(ILegacyDataManager dataManager, IRepository<LastFittingDateStoreable> repository)
    {
        _dataManager = dataManager;
        _repository = repository;
    }

    public async Task<bool> Execute()
    {
        var lastFittingDateString = await _dataManager.ReadFromLegacyStorage(LegacyKey);
        // Missing or whitespace-only legacy data means nothing to migrate and counts as success. A
        // present value must be JSON, and a JSON null stores an entry with no date, which fitting
        // detection treats as empty.
        if (!string.IsNullOrWhiteSpace(lastFittingDateString))
        {
            var lastFittingDate = JsonSerializer.Deserialize<DateTime?>(lastFittingDateString);
            LastFittingDateStoreable migration = new(_lastFittingDateId, lastFittingDate);
            // Success depends on PutAsync returning a non-null result.
            var result = await _repository.PutAsync(migration);
            return result is not null;
        }

        return true;
    }
}
