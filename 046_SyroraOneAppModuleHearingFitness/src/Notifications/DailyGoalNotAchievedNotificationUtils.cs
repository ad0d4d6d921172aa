/*
 * Builds a per-day verdict on whether the wear-time daily goal was met, for the days just before a
 * given date. GetPeriods makes one whole-day range per day, newest first. GetAchievedDailyGoals
 * queries wear time and goals for those ranges, blanks out goals dated before the first goal was
 * set, and then compares goals and wear times day by day, pairing them by position.
 */
using Numbers = Syrora.OneApp.Lib.InternalFramework.Numbers;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Module.HearingFitness.Core.DailyGoal;
// using Syrora.OneApp.Module.HearingFitness.Core.Extensions;
using Syrora.OneApp.Module.HearingFitness.Core.Metrics;

namespace Syrora.OneApp.Module.HearingFitness.Core.Notifications;

internal static class DailyGoalNotAchievedNotificationUtils
{
    /// <summary>
    /// Returns ranges for the given number of days before startingDay, leaving out startingDay
    /// itself, most recent first. For example, 3 days from a Thursday gives Wednesday, Tuesday,
    /// Monday. Zero or negative days gives an empty array.
    /// </summary>
    private static Range<DateTimeOffset>[] GetPeriods(int days, DateTime startingDay)
    {
        var periods = new List<Range<DateTimeOffset>>();

        // The DateTimeOffset constructor takes its offset from the DateTime's Kind: zero for UTC,
        // and the local offset for Local or Unspecified.
        var now = new DateTimeOffset(startingDay);
        for (int i = 1; i <= days; i++)
        {
            var day = now.AddDays(-i);
            var period = new Range<DateTimeOffset>(day.StartOfDay(), day.EndOfDay());
            periods.Add(period);
        }

        return periods.ToArray();
    }

    /// <summary>
    /// Returns one entry per wear-time result, in period order. The entry is true when precise wear
    /// time reached the goal's hours and false when it fell short. It is null when the goal is
    /// unknown, is not a DefinedGoal, or the wear time is not a PreciseResult.
    /// </summary>
    public static async Task<IReadOnlyList<bool?>> GetAchievedDailyGoals(int days,
        DateTime startingDate,
        IWearTimeQuery wearTimeQuery,
        IWearTimeDailyGoalManager wearTimeDailyGoalManager, DateTime? firstDailyGoalDate)
    {
        var periods = GetPeriods(days, startingDate);
        var lastDaysWearTime =
            await wearTimeQuery.QueryTimeAsync(periods);
        var lastDaysWearTimeGoals =
            await wearTimeDailyGoalManager.QueryGoalsAsync(periods.Select(x => x.From.DateTime));
        var wearTimeGoals = lastDaysWearTimeGoals.ToList();

        //Mark all daily goals before the first daily goal as 0 - real goal is unknown
        for (var index = 0; index < wearTimeGoals.Count; index++)
        {
            var wearTimeGoal = wearTimeGoals[index];
            var date = wearTimeGoal.Day.Date;
            // A null firstDailyGoalDate marks every day. The day the first goal was set is kept,
            // because only earlier dates compare less.
            if (!firstDailyGoalDate.HasValue || date < firstDailyGoalDate.Value.Date)
            {
                // A Day of DateTime.MinValue is the marker the result loop checks, so these days
                // yield null.
                wearTimeGoals[index] = new DefinedGoal(Numbers.UnsignedDouble.Zero, DateTime.MinValue);
            }
        }

        var result = new List<bool?>();
        for (var index = 0; index < lastDaysWearTime.Count; index++)
        {
            // Goals and wear times are paired by index, so both queries have to return entries in
            // period order, and the goal list needs at least as many entries as the wear-time
            // list.
            if (wearTimeGoals[index] is DefinedGoal definedGoal && definedGoal.Day != DateTime.MinValue)
            {
                var wearTime = lastDaysWearTime[index].Time;
                if (wearTime is PreciseResult<Numbers.UnsignedDouble> preciseResult)
                {
                    // The comparison is inclusive: 8.0 hours worn against an 8.0-hour goal counts
                    // as achieved.
                    result.Add(preciseResult.Value >= definedGoal.Hours);
                    continue;
                }
            }

            result.Add(null);
        }

        return result;
    }
}
