/*
 * Exposes the daily wear-time goal history as domain objects while storing it as a single
 * WearTimeDailyGoalStoreable under a fixed id, the same id the migration worker writes to. Reads
 * map the stored DTOs to WearTimeDailyGoalChange, and writes map the other way, replacing the
 * whole list on each save. Both methods log the start and then either success or failure, and they
 * catch exceptions. Callers therefore get an empty list or a save that was skipped without notice,
 * rather than an error.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Goals;
using System.Text.Json;
using System.Linq;

namespace Syrora.OneApp.Module.HearingFitness.Storage.Goals
{
    public sealed class WearTimeDailyGoalsRepository : IWearTimeDailyGoalsRepository
    {
        private IRepository<WearTimeDailyGoalStoreable> _repository;
        private IAppLogger<WearTimeDailyGoalsRepository> _logger;
        private Guid WearTimeDailyGoalId { get; }

        public WearTimeDailyGoalsRepository(IRepository<WearTimeDailyGoalStoreable> repository, IAppLogger<WearTimeDailyGoalsRepository> logger)
        {
            _repository = repository;
            _logger = logger;
            WearTimeDailyGoalId = new Guid("e6ee9cc4-2c6e-4815-97e5-3d9326bdafc2");
        }

        public async Task<IEnumerable<WearTimeDailyGoalChange>> GetAllAsync()
        {
            _logger.LogOperationStarted(null, nameof(GetAllAsync));

            try
            {
                // A missing record and a null list both end up as an empty sequence. The Select is
                // deferred, so MapToObj runs only when the caller enumerates the result, after
                // this try block has already returned.
                var wearTimeDailyGoals = (await _repository.GetAsync(WearTimeDailyGoalId))?
                    .WearTimeDailyGoalChanges;

                _logger.LogOperationSucceeded(null, nameof(GetAllAsync));

                return wearTimeDailyGoals?
                    .Select(WearTimeDailyGoalChangeMappers.MapToObj)
                    ?? Enumerable.Empty<WearTimeDailyGoalChange>();
            }
            catch (Exception error)
            {
                _logger.LogOperationFailed(error, nameof(GetAllAsync));
                return Enumerable.Empty<WearTimeDailyGoalChange>();
            }
        }

        public async Task SetAllAsync(IEnumerable<WearTimeDailyGoalChange> goals)
        {
            _logger.LogOperationStarted(null, nameof(SetAllAsync));

            try
            {
                // goals.Select is also lazy, so MapToDto runs only when the repository enumerates
                // the changes.
                var wearTimeDailyGoalStoreable = new WearTimeDailyGoalStoreable(
                    WearTimeDailyGoalId,
                    goals.Select(WearTimeDailyGoalChangeMappers.MapToDto));

                await _repository.PutAsync(wearTimeDailyGoalStoreable);

                _logger.LogOperationSucceeded(null, nameof(SetAllAsync));
            }
            catch (Exception error)
            {
                _logger.LogOperationFailed(error, nameof(SetAllAsync));
            }
        }
    }
}
