/*
 * Moves one legacy date value into the repository. The value is read from legacy storage under a
 * fixed key, parsed as a JSON DateTime, and written with PutAsync as a single record under a fixed
 * Guid. Execute returns true when there is nothing to migrate; otherwise it returns whether
 * PutAsync returned a result.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Lib.Storage.Contracts.Migration;

namespace Syrora.OneApp.Module.PairingFlow.Core.LogPoints;

internal sealed class EventGroupDateMigrationWorker : IMigrationWorker
{
    private readonly ILegacyDataManager _dataManager;
    private readonly IRepository<EventGroupDateStoreable> _repository;
    private const string LegacyKey = "EventsGroupKeyDate";
    private readonly Guid _eventGroupDateId;

    public EventGroupDateMigrationWorker(ILegacyDataManager dataManager,
    IRepository<EventGroupDateStoreable> repository)
    {
        _dataManager = dataManager;
        _repository = repository;
        // The same hard-coded id is used on every run, so every migration targets one record id.
        _eventGroupDateId = new Guid("5610a80a-0b40-4de2-a9af-f6440a89170c");
    }

    public async Task<bool> Execute()
    {
        var dataInLegacyStorage = await _dataManager.ReadFromLegacyStorage(LegacyKey);

        // A null, empty or whitespace legacy value counts as nothing to migrate and succeeds.
        if (!string.IsNullOrWhiteSpace(dataInLegacyStorage))
        {
            var fromLegacyStorage =
            new EventGroupDateStoreable(
            _eventGroupDateId,
            JsonSerializer.Deserialize<DateTime>(dataInLegacyStorage));

            var res = await _repository.PutAsync(fromLegacyStorage);
            return res is not null;
        }
        return true;
    }
}

public sealed class EventGroupDateStoreable : IStoreable
{
    /// <summary>
    /// System.Text.Json matches constructor parameters to the get-only properties by name, which
    /// lets it rebuild this immutable record.
    /// </summary>
    [JsonConstructor]
    public EventGroupDateStoreable(
    Guid id,
    DateTime eventGroupDate)
    {
        Id = id;
        EventGroupDate = eventGroupDate;
    }

    public Guid Id { get; }
    public DateTime EventGroupDate { get; }
}
