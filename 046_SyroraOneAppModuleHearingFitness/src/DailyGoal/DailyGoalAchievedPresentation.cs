/*
 * Keeps, in memory only, the clock time of the last daily-goal presentation and reports whether
 * its calendar date matches today's date from the injected clock.
 */
using System;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
// using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Dnd;

namespace Syrora.OneApp.Module.HearingFitness.Core.DailyGoal;

public class DailyGoalAchievedPresentation : IDailyGoalAchievedPresentation
{
    private readonly IDateTimeProvider _dateTimeProvider;
    private DateTime? _lastPlayed;

    public DailyGoalAchievedPresentation(IDateTimeProvider dateTimeProvider)
    {
        _dateTimeProvider = dateTimeProvider;
    }

    public bool DidPlayToday
    {
        get
        {
            // Until MarkAsPlayedToday runs, this date is null, and null never equals today's date,
            // so the property returns false.
            var lastPlayedDate = _lastPlayed?.Date;
            return lastPlayedDate == _dateTimeProvider.GetCurrent().Date;
        }
    }

    public void MarkAsPlayedToday()
    {
        _lastPlayed = _dateTimeProvider.GetCurrent();
    }
}
