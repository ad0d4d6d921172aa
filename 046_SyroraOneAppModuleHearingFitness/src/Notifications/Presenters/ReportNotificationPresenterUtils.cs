/*
 * Builds the wear-time check used by the week and month report presenters. A date range ending
 * yesterday is split into days, daily averages are queried for those days, and the check passes
 * when the count of precise results reaches the threshold.
 */
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.UI.Core.Enums;
using Syrora.OneApp.Module.HearingFitness.Core.Metrics;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.HearingFitness.Core.Notifications.Presenters
{
    internal static class ReportNotificationPresenterUtils
    {
        internal static Task<bool> CheckIfMonthWearTimeConditionIsMet(DateTimeOffset currentDay,
            IWearTimeQuery wearTimeQuery, int accurateResultThreshold)
        {
            // Runs from the start of the same date one month earlier to the end of yesterday.
            // Example: on the 1st of a month, the range runs from 00:00 on the previous month's
            // 1st through the end of that month's last day.
            var lastMonthPeriod = new Range<DateTimeOffset>(currentDay.AddMonths(-1).StartOfDay(), currentDay.AddDays(-1).EndOfDay());

            return CheckIfWearTimeConditionIsMet(lastMonthPeriod, wearTimeQuery, accurateResultThreshold);
        }

        internal static Task<bool> CheckIfWeekWearTimeConditionIsMet(DateTimeOffset currentDay,
            IWearTimeQuery wearTimeQuery, int accurateResultThreshold)
        {
            // Example: on Monday the 8th, the range runs from Monday the 1st through the end of
            // Sunday the 7th, which is seven days.
            var lastWeekPeriod = new Range<DateTimeOffset>(currentDay.AddDays(-7).StartOfDay(), currentDay.AddDays(-1).EndOfDay());

            return CheckIfWearTimeConditionIsMet(lastWeekPeriod, wearTimeQuery, accurateResultThreshold);
        }

        private static async Task<bool> CheckIfWearTimeConditionIsMet(Range<DateTimeOffset> period,
            IWearTimeQuery wearTimeQuery, int accurateResultThreshold)
        {
            var currentDays = period.TransformPerRangeType(DateRangeType.Day).CurrentPeriods.ToArray();

            var results = await wearTimeQuery.QueryPeriodDistributedDailyAverageAsync(currentDays);

            var accurateResultsCount = results.Count(x => x is PreciseResult<Lib.InternalFramework.Numbers.UnsignedDouble>);

            return accurateResultsCount >= accurateResultThreshold;
        }
    }
}
