/*
 * Extension methods that split a Range<DateTimeOffset> into consecutive day, seven-day and month
 * ranges, each building its list independently.
 */
using System;
using System.Collections.Generic;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.InternalFramework.DateTime;

namespace Syrora.OneApp.Module.HearingFitness.Core.WearingTime
{
    public static class DateExtensions
    {
        public static List<Range<DateTimeOffset>> ExtractDays(this Range<DateTimeOffset> range)
        {
            var dates = new List<Range<DateTimeOffset>>();
            
            // Starting at the start of From's day counts a partial first day fully; From Mon 10:00
            // to Wed 08:00 gives Mon, Tue and Wed, and a To before From's day gives an empty list.
            var from = TimeUtilities.StartOfDay(range.From);
            while(from < range.To)
            {
                dates.Add(new Range<DateTimeOffset>(from, TimeUtilities.EndOfDay(from)));
                from = from.AddDays(1);
            }

            return dates;
        }

        public static List<Range<DateTimeOffset>> ExtractWeeks(this Range<DateTimeOffset> range)
        {
            var weeks = new List<Range<DateTimeOffset>>();

            var date = range.From;
            // The do-while always yields at least one range; chunks run seven days from From
            // itself, not from a week boundary, and the last is clipped to To, so the 1st to the
            // 17th gives 1–8, 8–15 and 15–17.
            do
            {
                var from = date;
                var to = date = date.AddDays(7);
                
                if(to > range.To)
                    to = date = range.To;
                
                weeks.Add(new Range<DateTimeOffset>(from, to));
            } while (date < range.To);

            return weeks;
        } 
        
        public static List<Range<DateTimeOffset>> ExtractMonths(this Range<DateTimeOffset> range)
        {
            var months = new List<Range<DateTimeOffset>>();
            var date = TimeUtilities.FirstDayOfMonth(range.From);
            while (date < range.To)
            {
                // Each month ends at the next month's start, so neighbouring ranges share a
                // boundary and the last one may reach past To.
                months.Add(new Range<DateTimeOffset>(date, date.AddMonths(1)));
                date = date.AddMonths(1);
            }

            return months;
        } 
    }
}
