/*
 * Async contract for storing and reading the full collection of daily wear-time goal changes.
 * Unlike the other repositories, it takes no cancellation token.
 */
namespace Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Goals;

using System.Collections.Generic;
using System.Threading.Tasks;

public interface IWearTimeDailyGoalsRepository
{
    public Task SetAllAsync(IEnumerable<WearTimeDailyGoalChange> goals);

    public Task<IEnumerable<WearTimeDailyGoalChange>> GetAllAsync();
}
