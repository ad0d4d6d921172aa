/*
 * Keeps one stored activity record for the hearing fitness feature. From it, the class derives a
 * user category, the first daily goal date, and whether the feature was shown often in the last
 * week. HearingFitnessShown logs at most one entry per day, DailyGoalSet records the first goal
 * time once, and both rerun Initialize so the exposed properties follow the stored record. The
 * constructor starts Initialize without awaiting it, so the properties hold default values until
 * that first load finishes.
 */
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using System.Reactive.Linq;

namespace Syrora.OneApp.Module.HearingFitness.Core.Services;

public sealed class HearingFitnessUserActivityTracker : IHearingFitnessUserActivityTracker
{
    /// <summary>
    /// A single record is read and written under this constant key.
    /// </summary>
    private Guid HearingFitnessUserActivityId { get; } = new("599e8707-2212-41a4-99bd-e367518c6011");
    private const int MinHfEntriesInLastWeek = 3;

    /// <summary>
    /// A thirty-day window, inclusive. It decides both whether a user still counts as new after the
    /// first goal and whether they count as active after the last dashboard view.
    /// </summary>
    private readonly TimeSpan _newOrActiveUserThreshold = TimeSpan.FromDays(30);

    private readonly IRepository<HearingFitnessUserActivityStoreable>
        _repository;

    private readonly IDateTimeProvider _dateTimeProvider;

    public HearingFitnessUserActivityTracker(
        IRepository<HearingFitnessUserActivityStoreable> repository,
        IDateTimeProvider dateTimeProvider)
    {
        _repository = repository;
        _dateTimeProvider = dateTimeProvider;
        Observable.FromAsync(Initialize)
            .Subscribe();
    }

    public HearingFitnessUserType UserType { get; private set; }
    public bool WasInHfThreeTimesInLastWeek { get; private set; }
    public DateTime? FirstDailyGoalDate { get; private set; }

    public async Task HearingFitnessShown()
    {
        var activity = await GetHearingFitnessUserActivityStoreable();
        var hfEntries = activity.HfEntries.ToList();
        // Only the first call on a given calendar day writes. Later calls that day change nothing
        // and skip Initialize.
        if (hfEntries.All(dateTime => dateTime.Date != _dateTimeProvider.GetCurrent().Date))
        {
            hfEntries.Sort();
            // Entries dated before seven days ago are dropped. With one entry per day, the stored
            // list holds at most eight calendar days, today included.
            hfEntries.RemoveAll(dateTime => dateTime.Date < _dateTimeProvider.GetCurrent().Date.AddDays(-7));
            hfEntries.Add(_dateTimeProvider.GetCurrent().Date);

            await _repository.PutAsync(activity with
            {
                LastDashboardShown = _dateTimeProvider.GetCurrent(),
                HfEntries = hfEntries
            });
            await Initialize();
        }
    }

    public async Task DailyGoalSet()
    {
        var activity = await GetHearingFitnessUserActivityStoreable();
        // MinValue means no goal has been set yet, so only the first call stores a time and later
        // calls keep it.
        if (activity.FirstDailyGoalSet == DateTime.MinValue)
        {
            await _repository.PutAsync(activity with { FirstDailyGoalSet = _dateTimeProvider.GetCurrent() });
        }

        await Initialize();
    }

    private async Task Initialize()
    {
        var activity = await GetHearingFitnessUserActivityStoreable();
        // A missing record reads back with MinValue here, which gives NonHfUser.
        if (activity.FirstDailyGoalSet == DateTime.MinValue)
        {
            UserType = HearingFitnessUserType.NonHfUser;
        }
        else
        {
            FirstDailyGoalDate = activity.FirstDailyGoalSet;
            // Counts stored days no older than a week before today, today included, rather than
            // distinct days in a strict seven-day window.
            WasInHfThreeTimesInLastWeek = activity.HfEntries
                .Count(dateTime => dateTime.Date >= _dateTimeProvider.GetCurrent().Date.AddDays(-7))
                >= MinHfEntriesInLastWeek;

            // For example, a first goal set 10 days ago gives NewHfUser. A first goal set 40 days
            // ago gives ActiveHfUser if the dashboard was last shown 12 days ago, and
            // InactiveHfUser if it was never shown or was last shown 31 days ago.
            if (_dateTimeProvider.GetCurrent() - activity.FirstDailyGoalSet
                <= _newOrActiveUserThreshold)
            {
                UserType = HearingFitnessUserType.NewHfUser;
            }
            else
            {
                UserType =
                    activity.LastDashboardShown != DateTime.MinValue &&
                    _dateTimeProvider.GetCurrent() - activity.LastDashboardShown <= _newOrActiveUserThreshold ?
                        HearingFitnessUserType.ActiveHfUser :
                        HearingFitnessUserType.InactiveHfUser;
            }
        }
    }

    private async Task<HearingFitnessUserActivityStoreable>
        GetHearingFitnessUserActivityStoreable()
    {
        // When no record exists, a default is returned but not written, and the first PutAsync
        // creates the record.
        var activity = await _repository.GetAsync(HearingFitnessUserActivityId);
        return activity ?? new HearingFitnessUserActivityStoreable(
            HearingFitnessUserActivityId, DateTime.MinValue, DateTime.MinValue, Array.Empty<DateTime>());
    }
}
