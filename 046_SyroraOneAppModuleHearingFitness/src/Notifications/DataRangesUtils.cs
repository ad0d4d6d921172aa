/*
 * Splits a date range into sub-ranges according to DateRangeType, together with one neighbouring
 * range before it and one after it. Week splits into days, month into weekly chunks cut at the
 * next month's start, and year into months. The result bundles the current, previous and next
 * lists.
 */
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.UI.Core.Enums;

namespace Syrora.OneApp.Module.HearingFitness.Core.Notifications;

internal static class DataRangesUtils
{
    /// <summary>
    /// Day keeps the period whole, with empty previous and next lists. Any enum value not handled
    /// here returns three empty lists.
    /// </summary>
    public static DataRangesUtilsResult TransformPerRangeType(
        this Range<DateTimeOffset> period,
        DateRangeType dateRangeType)
    {
        var currentPeriods = new List<Range<DateTimeOffset>>();
        var prevPeriods = new List<Range<DateTimeOffset>>();
        var nextPeriods =
            new List<Range<DateTimeOffset>>();

        switch (dateRangeType)
        {
            case DateRangeType.Day:
                currentPeriods.Add(period);
                break;
            case DateRangeType.Week:
                for (int i = 1; i <= 7; i++)
                {
                    // Each daily step is added to From, so the seven ranges follow From's time of
                    // day and period.To is not used.
                    var inner = new Range<DateTimeOffset>(period.From.AddDays(i - 1), period.From.AddDays(i));
                    currentPeriods.Add(inner);
                }

                // The previous range is the single day before From, ending at that day's EndOfDay.
                // The next range starts at To and runs one day.
                prevPeriods.Add(new Range<DateTimeOffset>(period.From.AddDays(-1),
                    period.From.AddDays(-1).EndOfDay()));
                nextPeriods.Add(new Range<DateTimeOffset>(period.To, period.To.AddDays(1)));
                break;
            case DateRangeType.Month:
                AddLastDayOfPeriodForMonth(currentPeriods, period);

                var prevMonthPeriod = new List<Range<DateTimeOffset>>();
                // The previous month's chunks are built from the period shifted back one month,
                // and only the last chunk is kept. The helper always adds at least one chunk, so
                // [^1] has an element.
                AddLastDayOfPeriodForMonth(prevMonthPeriod,
                    new Range<DateTimeOffset>(period.From.AddMonths(-1),
                        period.To.AddMonths(-1)));

                prevPeriods.Add(prevMonthPeriod[^1]);

                // The next range spans the seven days after To.
                nextPeriods.Add(new Range<DateTimeOffset>(period.To, period.To.AddDays(7)));
                break;
            case DateRangeType.Year:
                for (int i = 1; i <= 12; i++)
                {
                    var inner = new Range<DateTimeOffset>(period.From.AddMonths(i - 1), period.From.AddMonths(i));
                    currentPeriods.Add(inner);
                }

                // The previous range runs from one month before From to the end of the day before
                // From.
                prevPeriods.Add(new Range<DateTimeOffset>(period.From.AddMonths(-1),
                    period.From.AddDays(-1).EndOfDay()));
                nextPeriods.Add(new Range<DateTimeOffset>(period.To, period.To.AddMonths(1)));
                break;
        }

        return new DataRangesUtilsResult(currentPeriods, prevPeriods, nextPeriods);
    }

    /// <summary>
    /// Adds weekly chunks starting at range.From until a step lands in another month. It then adds
    /// a last chunk ending at midnight on that month's first day, at From's offset; range.To is
    /// unused. For example, From February 1 in a 28-day February gives four chunks, the last one
    /// February 22 to March 1. From January 1 gives five, the last one January 29 to February 1.
    /// </summary>
    internal static void AddLastDayOfPeriodForMonth(ICollection<Range<DateTimeOffset>> periodsToAdd,
        Range<DateTimeOffset> range)
    {
        // Six steps span 42 days, which is more than any month, so the break is always reached.
        for (int i = 1; i <= 6; i++)
        {
            var valueToCheck = range.From.AddDays(i * 7);
            // Only the month number is compared; December to January still counts as a change.
            if (valueToCheck.Month != range.From.Month)
            {
                periodsToAdd.Add(new Range<DateTimeOffset>(range.From.AddDays((i - 1) * 7),
                    new DateTimeOffset(valueToCheck.Year, valueToCheck.Month, 1, 0, 0, 0, range.From.Offset)));
                break;
            }

            periodsToAdd.Add(new Range<DateTimeOffset>(range.From.AddDays((i - 1) * 7),
                range.From.AddDays(i * 7)));
        }
    }

    /// <summary>
    /// Holds the three lists by reference, so changes made through the result show in the lists
    /// that were passed in.
    /// </summary>
    internal sealed class DataRangesUtilsResult
    {
        public DataRangesUtilsResult(List<Range<DateTimeOffset>> currentPeriods,
            List<Range<DateTimeOffset>> prevPeriods, List<Range<DateTimeOffset>> nextPeriods)
        {
            CurrentPeriods = currentPeriods;
            PrevPeriods = prevPeriods;
            NextPeriods = nextPeriods;
        }

        public List<Range<DateTimeOffset>> CurrentPeriods { get; }
        public List<Range<DateTimeOffset>> PrevPeriods { get; }
        public List<Range<DateTimeOffset>> NextPeriods { get; }
    }
}
