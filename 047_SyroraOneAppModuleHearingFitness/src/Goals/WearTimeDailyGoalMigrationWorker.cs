/*
 * Moves daily wear-time goal changes from legacy storage into the repository. Execute reads the
 * JSON stored under the WeartimeDailyGoals key, deserializes it as a list of
 * WearTimeDailyGoalChangeDto, and stores it as one record. That record uses the same fixed id that
 * WearTimeDailyGoalsRepository reads from.
 */
using Syrora.OneApp.Lib.Storage.Contracts;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Lib.Storage.Contracts.Migration;
using System.Text.Json;

namespace Syrora.OneApp.Module.HearingFitness.Storage.Goals
{
    internal sealed class WearTimeDailyGoalMigrationWorker : IMigrationWorker
    {
        private ILegacyDataManager _dataManager;
        private IRepository<WearTimeDailyGoalStoreable> _repository;
        private const string LegacyKey = "WeartimeDailyGoals";

        private readonly Guid _wearTimeDailyGoalId;

        public WearTimeDailyGoalMigrationWorker(ILegacyDataManager dataManager, IRepository<WearTimeDailyGoalStoreable> repository)
        {
            _dataManager = dataManager;
            _repository = repository;

            _wearTimeDailyGoalId = new Guid("e6ee9cc4-2c6e-4815-97e5-3d9326bdafc2");
        }

        public async Task<bool> Execute()
        {
            string serializedWearTimeGoalChange = await _dataManager.ReadFromLegacyStorage(LegacyKey);

            // An empty or whitespace legacy value means there is nothing to migrate, and this
            // counts as success. False is returned when PutAsync's result is not a
            // WearTimeDailyGoalStoreable, for example null.
            if (!string.IsNullOrWhiteSpace(serializedWearTimeGoalChange)
                && JsonSerializer.Deserialize<IEnumerable<WearTimeDailyGoalChangeDto>>(serializedWearTimeGoalChange) is var worldTimeGoals)
            {
                var wearTimeDailyGoalStoreable = new WearTimeDailyGoalStoreable(_wearTimeDailyGoalId, worldTimeGoals);
                if (await _repository.PutAsync(wearTimeDailyGoalStoreable) is WearTimeDailyGoalStoreable result)
                {
                    return true;
                }
                return false;
            }
            return true;
        }
    }
}
