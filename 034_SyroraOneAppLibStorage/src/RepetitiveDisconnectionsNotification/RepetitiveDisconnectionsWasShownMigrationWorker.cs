/*
 * Moves the legacy "notification was shown" flag into the repository, under the id the settings
 * storage also uses. It reports success when the put returns non-null, or when there was nothing
 * to move.
 */
using System;
using System.Text.Json;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Lib.Storage.Contracts.Migration;

namespace Syrora.OneApp.Lib.Storage.RepetitiveDisconnectionsNotification;

internal sealed class RepetitiveDisconnectionsWasShownMigrationWorker(ILegacyDataManager dataManager, IRepository<RepetitiveDisconnectionsWasShownStoreable> repository) : IMigrationWorker
{
    private const string LegacyKey = "RepetitiveDisconnectionsWasShown";
    private readonly Guid _repetitiveDisconnectionId = new("92caf003-07ab-46f9-813a-41b0f5ca09a7");
    
    public async Task<bool> Execute()
    {
        var oldData = await dataManager.ReadFromLegacyStorage(LegacyKey);

        if (!string.IsNullOrWhiteSpace(oldData))
        {
            // The legacy value is read as JSON, so "true" or "false" become a bool, and any other
            // text makes Deserialize throw.
            var result = await repository.PutAsync(new RepetitiveDisconnectionsWasShownStoreable(_repetitiveDisconnectionId, JsonSerializer.Deserialize<bool>(oldData)));
            return result != null;
        }

        return true;
    }
}
