/*
 * Moves one legacy string value into the repository. The value is read under a fixed key,
 * unwrapped from its JSON string form, and stored with PutAsync as a single record with a fixed
 * Guid. Execute reports true when no legacy value exists, and otherwise whether PutAsync returned
 * a result.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Lib.Storage.Contracts.Migration;

namespace Syrora.OneApp.Module.PairingFlow.Core.LogPoints;

internal sealed class EventGroupMigrationWorker : IMigrationWorker
{
    private readonly ILegacyDataManager _dataManager;
    private readonly IRepository<EventGroupStoreable> _repository;
    private const string LegacyKey = "EventsGroupKey";
    private readonly Guid _eventGroupId;

    public EventGroupMigrationWorker(ILegacyDataManager dataManager,
    IRepository<EventGroupStoreable> repository)
    {
        _dataManager = dataManager;
        _repository = repository;
        _eventGroupId = new Guid("9335d096-436b-455b-8a37-5494a76f91c9");
    }

    public async Task<bool> Execute()
    {
        var dataInLegacyStorage = await _dataManager.ReadFromLegacyStorage(LegacyKey);
        // Whitespace-only or missing legacy text skips the migration and returns true.
        if (!string.IsNullOrWhiteSpace(dataInLegacyStorage))
        {
            var fromLegacyStorage =
            new EventGroupStoreable(
            _eventGroupId,
            JsonSerializer.Deserialize<string>(dataInLegacyStorage));

            var res = await _repository.PutAsync(fromLegacyStorage);
            return res is not null;
        }
        return true;
    }
}

public sealed class EventGroupStoreable : IStoreable
{
    [JsonConstructor]
    public EventGroupStoreable(
    Guid id,
    string eventGroup)
    {
        Id = id;
        EventGroup = eventGroup;
    }

    public Guid Id { get; }
    public string EventGroup { get; }
}
