/*
 * Copies the repetitive disconnections notification frequency from legacy storage into its
 * repository under a fixed id. Execute reads the legacy string and parses it as the enum, ignoring
 * case. It then stores the value and reports success when the put returns a non-null result.
 */
using System;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Lib.Storage.Contracts.Migration;
using Syrora.OneApp.Lib.Storage.Contracts.RepetitiveDisconnectionsNotification;

namespace Syrora.OneApp.Lib.Storage.RepetitiveDisconnectionsNotification;

internal sealed class RepetitiveDisconnectionsNotificationFrequencyMigrationWorker(ILegacyDataManager dataManager, IRepository<RepetitiveDisconnectionsNotificationFrequencyStoreable> repository) : IMigrationWorker
{
    private const string LegacyKey = "RepetitiveDisconnectionsNotificationFrequency";
    /// <summary>
    /// This id matches the one the settings storage reads the frequency from, so a migrated value
    /// is found there.
    /// </summary>
    private readonly Guid _repetitiveDisconnectionsNotificationFrequencyId = new("48fd94d4-d4eb-4ce3-91c8-2f0b50bb0c79");
    
    public async Task<bool> Execute()
    {
        var oldData = await dataManager.ReadFromLegacyStorage(LegacyKey);

        if (!string.IsNullOrWhiteSpace(oldData) && Enum.TryParse<RepetitiveDisconnectionsNotificationFrequency>(oldData, true, out var repetitiveDisconnectionsNotificationFrequency))
        {
            var result = await repository.PutAsync(new RepetitiveDisconnectionsNotificationFrequencyStoreable(
                _repetitiveDisconnectionsNotificationFrequencyId, repetitiveDisconnectionsNotificationFrequency));
            return result != null;
        }

        // Missing, blank or unparseable legacy values leave the repository untouched and still
        // count as success.
        return true;
    }
}
