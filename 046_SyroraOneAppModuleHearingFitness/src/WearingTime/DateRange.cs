/*
 * Immutable value describing the day, week, month or year that contains a given date, with
 * MoveRange stepping to earlier or later periods of the same kind. The constructor derives Range
 * from the base date through GetRange and keeps only the type, the range and the first-day-of-week
 * number, which equality and hashing all compare.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.UI.Core.Enums;

namespace Syrora.OneApp.Module.HearingFitness.Core.WearingTime
{
    public readonly struct DateRange : IEquatable<DateRange>
    {
        /// <summary>
        /// Kept so MoveRange rebuilds weeks with the same first day; it also counts in equality, so
        /// otherwise identical ranges built with different week numbers compare unequal.
        /// </summary>
        private readonly int? _firstDayOfWeekNumber;
        
        public DateRangeType DateRangeType { get; }
        public Range<DateTimeOffset> Range { get; }
        
        public DateRange(DateRangeType dateRangeType, DateTimeOffset baseDate, int? firstDayOfWeekNumber = null)
        {
            DateRangeType = dateRangeType;
            Range = GetRange(dateRangeType, baseDate, firstDayOfWeekNumber);
            _firstDayOfWeekNumber = firstDayOfWeekNumber;
        }
        
        /// <summary>
        /// Range.From becomes the new base date, so a shifted week is realigned by GetRange; a
        /// negative moveBy goes back, and an unknown range type returns this unchanged.
        /// </summary>
        public  DateRange MoveRange(int moveBy)
        {
            DateRange newRange = DateRangeType switch
            {
                DateRangeType.Day => new DateRange(DateRangeType, Range.From.AddDays(moveBy), _firstDayOfWeekNumber),
                DateRangeType.Week => new DateRange(DateRangeType, Range.From.AddDays(7 * moveBy), _firstDayOfWeekNumber),
                DateRangeType.Month => new DateRange(DateRangeType, Range.From.AddMonths(moveBy), _firstDayOfWeekNumber),
                DateRangeType.Year => new DateRange(DateRangeType, Range.From.AddYears(moveBy), _firstDayOfWeekNumber),
                _ => this
            };

            return newRange;
        }

        private static Range<DateTimeOffset> GetRange(DateRangeType rangeType, DateTimeOffset referenceTime, int? firstDayOfWeekNumber)
        {
            DateTimeOffset from = default;
            DateTimeOffset to = default;
            switch (rangeType)
            {
                case DateRangeType.Day:
                    from = referenceTime.StartOfDay();
                    to = referenceTime.EndOfDay();
                    break;
                case DateRangeType.Week:
                    // A null first-day-of-week number falls back to 0, and the week ends at the
                    // end of the sixth day after its start.
                    from = referenceTime.FirstDayOfWeek(firstDayOfWeekNumber ?? 0).StartOfDay();
                    to = from.AddDays(6).EndOfDay();
                    break;
                case DateRangeType.Month:
                    // Subtracting Day - 1 days lands on the 1st, so March 17 minus 16 days is
                    // March 1, and the end is April 1 minus one day, March 31, at end of day.
                    from = referenceTime.AddDays(-(referenceTime.Day - 1)).StartOfDay();
                    to = from.AddMonths(1).AddDays(-1).EndOfDay();
                    break;
                case DateRangeType.Year:
                    // Year ranges keep the reference offset and end at the next January 1 midnight
                    // rather than at an end-of-day value; an unrecognised type leaves both bounds
                    // at default.
                    from = new DateTimeOffset(referenceTime.Year, 1, 1, 0, 0, 0, referenceTime.Offset);
                    to = from.AddYears(1);
                    break;
            }

            return new Range<DateTimeOffset>(from, to);
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("DateRange");
            stringBuilder.Append(" { ");
            // PrintMembers always returns true, so the output has the form DateRange {
            // DateRangeType = Week, Range = ... } with a space before the closing brace.
            if (PrintMembers(stringBuilder))
            {
                stringBuilder.Append(' ');
            }

            stringBuilder.Append('}');
            return stringBuilder.ToString();
        }

        private bool PrintMembers(StringBuilder builder)
        {
            builder.Append("DateRangeType = ");
            builder.Append(DateRangeType.ToString());
            builder.Append(", Range = ");
            builder.Append(Range.ToString());
            return true;
        }

        public static bool operator !=(DateRange left, DateRange right) => !(left == right);
        public static bool operator ==(DateRange left, DateRange right) => left.Equals(right);

        /// <summary>
        /// Hashes the same three fields Equals compares, so equal values get equal hash codes.
        /// </summary>
        public override int GetHashCode()
            => (EqualityComparer<int?>.Default.GetHashCode(_firstDayOfWeekNumber) * -1521134295 + 
                 EqualityComparer<DateRangeType>.Default.GetHashCode(DateRangeType)) * -1521134295 + 
                 EqualityComparer<Range<DateTimeOffset>>.Default.GetHashCode(Range);

        public override bool Equals(object? obj) => obj is DateRange range && Equals(range);
        public bool Equals(DateRange other) =>
            EqualityComparer<int?>.Default.Equals(_firstDayOfWeekNumber, other._firstDayOfWeekNumber) &&
            EqualityComparer<DateRangeType>.Default.Equals(DateRangeType, other.DateRangeType) &&
            EqualityComparer<Range<DateTimeOffset>>.Default.Equals(Range, other.Range);
    }
}
