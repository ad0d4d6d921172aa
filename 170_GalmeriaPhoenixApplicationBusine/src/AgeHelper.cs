/*
 * Converts a birth date into a whole age in months by counting calendar months between it and a
 * reference date. The sentinel birth date gives a fixed default instead, and every other result is
 * clamped to at least one month.
 */
using System;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    [Export(typeof(IAgeHelper))]
    public class AgeHelper : IAgeHelper
    {
        public int DefaultAgeInMonths { get { return 840; } } //70 years

        public int ToAgeInMonths(DateTime birthDate)
        {
            return ToAgeInMonthsDateDiff(birthDate, DateTime.Now);
        }

        public int ToAgeInMonthsDateDiff(DateTime birthDate, DateTime nowDate)
        {
            if (birthDate.Equals(UnspecifiedBirthDate))
                return DefaultAgeInMonths;

            // We never return 0 months.
            return Math.Max(1, MonthsFromNow(birthDate, nowDate));
        }

        /// <summary>
        /// Counts calendar months, then drops one if the day of month has not yet been reached. For
        /// example, born on the 20th of month 5 of year Y and measured on the 10th of month 5 of
        /// year Y+1 gives 0 + 12 = 12, then 11. A future birth date yields a negative count, which
        /// the caller raises to 1.
        /// </summary>
        private static int MonthsFromNow(DateTime date, DateTime now)
        {
            int months = now.Month - date.Month + 12 * (now.Year - date.Year);
            if (date.Day > now.Day)
                --months;
            return months;
        }

        /// <summary>
        /// Sentinel compared with Equals, so only an exact match, including time of day, selects
        /// the default age.
        /// </summary>
        public DateTime UnspecifiedBirthDate { get; } = new DateTime(1899, 12, 30);
    }
}
