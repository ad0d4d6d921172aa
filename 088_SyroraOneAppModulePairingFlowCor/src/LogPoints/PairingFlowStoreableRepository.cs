/*
 * Keeps one string key and the time it was last set, each in its own repository under a fixed Guid
 * id. AddNewKeys writes both, UpdateKeyDate rewrites only the timestamp, and RemoveKeys deletes
 * both. The getters return null or default(DateTime) when nothing is stored.
 */
using System;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.Storage.Contracts.Database;

namespace Syrora.OneApp.Module.PairingFlow.Core.LogPoints;

public sealed class PairingFlowStoreableRepository : IPairingFlowStoreableRepository
{
    private readonly IRepository<EventGroupStoreable> _eventGroupRepository;
    private readonly IRepository<EventGroupDateStoreable> _eventGroupDateRepository;
    private readonly IDateTimeProvider _dateTimeProvider;

    public PairingFlowStoreableRepository(IRepository<EventGroupStoreable> eventGroupRepository,
        IRepository<EventGroupDateStoreable> eventGroupDateRepository,
        IDateTimeProvider dateTimeProvider)
    {
        _eventGroupRepository = eventGroupRepository;
        _eventGroupDateRepository = eventGroupDateRepository;
        _dateTimeProvider = dateTimeProvider;
        // Both ids are constants, so every instance reads and writes the same two records.
        EventGroupId = new Guid("9335d096-436b-455b-8a37-5494a76f91c9");
        EventGroupDateId = new Guid("5610a80a-0b40-4de2-a9af-f6440a89170c");
    }
    
    private Guid EventGroupId { get; }
    
    private Guid EventGroupDateId { get; }

    public void RemoveKeys()
    {
        _eventGroupRepository.DeleteAsync(EventGroupId);
        _eventGroupDateRepository.DeleteAsync(EventGroupDateId);
    }

    /// <summary>
    /// The key record is left unchanged; only the timestamp moves to the current time from the
    /// provider.
    /// </summary>
    public async Task UpdateKeyDate()
    {
        await _eventGroupDateRepository.PutAsync(
            new EventGroupDateStoreable(EventGroupDateId, _dateTimeProvider.GetCurrent()));
    }
    
    public async Task AddNewKeys(string keyGuid)
    {
        // The key is written before its timestamp, so a failure in the first put leaves the date
        // unchanged.
        await _eventGroupRepository.PutAsync(new EventGroupStoreable(EventGroupId, keyGuid));
        await _eventGroupDateRepository.PutAsync(
            new EventGroupDateStoreable(EventGroupDateId, _dateTimeProvider.GetCurrent()));
    }

    public async Task<string?> GetKeyValue()
    {
        var storeable = await _eventGroupRepository.GetAsync(EventGroupId);
        return storeable?.EventGroup;
    }

    public async Task<DateTime> GetKeyDateValue()
    {
        var storeable = await _eventGroupDateRepository.GetAsync(EventGroupDateId);
        // A missing record yields default(DateTime), which is DateTime.MinValue, and callers
        // cannot tell it apart from a stored MinValue.
        return storeable?.EventGroupDate ?? default;
    }
}
