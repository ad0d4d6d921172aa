/*
 * Moves hearing-fitness user activity from three separate preference keys into a single repository
 * record and then deletes those keys. Execute is the migration entry point, and the
 * first-daily-goal date acts as its gate: when that date was never set, nothing is read, stored or
 * removed, and the run counts as successful. The record always uses one fixed id, so repeated runs
 * target the same entry.
 */
namespace Syrora.OneApp.Module.HearingFitness.Core.Services;

using System.Threading.Tasks;
using Syrora.OneApp.Lib.Storage.Contracts.AppPreferences;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Lib.Storage.Contracts.Migration;

internal sealed class HearingFitnessUserActivityMigrationWorker : IMauiPreferenceMigrationWorker
{
    private const string FirstDailyGoalSetKey = "HearingFitness_FirstDailyGoalDate";
    private const string DashboardShown = "HearingFitness_DashboardShown";
    private const string LastDashboardShownKey = "HearingFitness_LastDashboardShown";

    private readonly IPreferencesWrapper _preferencesWrapper;
    private readonly IRepository<HearingFitnessUserActivityStoreable> _repository;

    private readonly Guid _hearingFitnessUserActivityId;

    public HearingFitnessUserActivityMigrationWorker(IPreferencesWrapper preferencesWrapper,
        IRepository<HearingFitnessUserActivityStoreable> repository
    )
    {
        _preferencesWrapper = preferencesWrapper;
        _repository = repository;
        _hearingFitnessUserActivityId = Guid.Parse("599e8707-2212-41a4-99bd-e367518c6011");
    }

    public async Task<bool> Execute()
    {
        var firstDailyGoalSet = _preferencesWrapper.Get(FirstDailyGoalSetKey, DateTime.MinValue);
        // DateTime.MinValue is the default for an absent key, so a stored MinValue is treated the
        // same as an absent one.
        if (firstDailyGoalSet != DateTime.MinValue)
        {
            var lastDashboardShown = _preferencesWrapper.Get(LastDashboardShownKey, DateTime.MinValue);
            var dashboardShown =_preferencesWrapper.GetIEnumerable(DashboardShown, Enumerable.Empty<DateTime>()).ToList();
            
            var hfUserActivixt = new HearingFitnessUserActivityStoreable(_hearingFitnessUserActivityId, firstDailyGoalSet, lastDashboardShown, dashboardShown);

            var migrated = await _repository.PutAsync(hfUserActivixt);
            
            // The keys are removed whatever PutAsync returned; the return value below only reports
            // whether the put gave a non-default result.
            _preferencesWrapper.RemoveKey(FirstDailyGoalSetKey);
            _preferencesWrapper.RemoveKey(DashboardShown);
            _preferencesWrapper.RemoveKey(LastDashboardShownKey);
            return migrated != default;
        }

        return true;
    }
}

public sealed record HearingFitnessUserActivityStoreable(Guid Id, DateTime FirstDailyGoalSet, DateTime LastDashboardShown, IEnumerable<DateTime> HfEntries) : IStoreable;
