/*
 * Reads and writes two notification settings: the frequency and a flag saying the notification was
 * shown. Each is a single record at a fixed id in its own repository. The getters fall back to
 * defaults when no record exists, and the setters put a new record at the same id.
 */
using System;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Lib.Storage.Contracts.RepetitiveDisconnectionsNotification;

namespace Syrora.OneApp.Lib.Storage.RepetitiveDisconnectionsNotification;

public sealed class RepetitiveDisconnectionsNotificationSettingsStorage : IRepetitiveDisconnectionsNotificationSettingsStorage
{
    private readonly IRepository<RepetitiveDisconnectionsNotificationFrequencyStoreable> _repository;
    private readonly IRepository<RepetitiveDisconnectionsWasShownStoreable> _notificationRepository;

    /// <summary>
    /// These ids must equal the ones the migration workers write to; otherwise migrated values
    /// would not be read back.
    /// </summary>
    private Guid RepetitiveDisconnectionsNotificationFrequencyId { get; } = new("48fd94d4-d4eb-4ce3-91c8-2f0b50bb0c79");
    private Guid RepetitiveDisconnectionsWasShownId { get; } = new("92caf003-07ab-46f9-813a-41b0f5ca09a7");

    public RepetitiveDisconnectionsNotificationSettingsStorage(IRepository<RepetitiveDisconnectionsNotificationFrequencyStoreable> repository, IRepository<RepetitiveDisconnectionsWasShownStoreable> notificationRepository)
    {
        _repository = repository;
        _notificationRepository = notificationRepository;
    }

    public async Task<RepetitiveDisconnectionsNotificationFrequency> GetFrequencyOfNotification()
    {
        var result = await _repository.GetAsync(RepetitiveDisconnectionsNotificationFrequencyId);
        // With no stored record, the result is None.
        return result?.RepetitiveDisconnectionsNotificationFrequency ?? RepetitiveDisconnectionsNotificationFrequency.None;
    }

    public Task SetFrequencyOfNotification(RepetitiveDisconnectionsNotificationFrequency frequency)
    {
        return _repository.PutAsync(new RepetitiveDisconnectionsNotificationFrequencyStoreable(RepetitiveDisconnectionsNotificationFrequencyId, frequency));
    }

    public async Task<bool> WasNotificationShownBefore()
    {
        var result = await _notificationRepository.GetAsync(RepetitiveDisconnectionsWasShownId);
        // An absent record reads as not shown yet.
        return result?.RepetitiveDisconnectionsWasShown ?? false;
    }

    public Task SetWasNotificationShownBefore()
    {
        // Only true is ever written here, so nothing in this class clears the flag.
        return _notificationRepository.PutAsync(new RepetitiveDisconnectionsWasShownStoreable(RepetitiveDisconnectionsWasShownId, true));
    }
}
