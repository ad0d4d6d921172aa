using System;
using System.Linq;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Interface for age helper functions
    /// </summary>
    public interface IAgeHelper
    {
        /// <summary>
        /// Age set for unspecified client
        /// </summary>
        public DateTime UnspecifiedBirthDate { get; }

        /// <summary>
        /// Age to show when not calculated
        /// </summary>
        public int DefaultAgeInMonths { get; }

        /// <summary>
        /// Gets age in months from date
        /// </summary>
        /// <param name="birthDate">birth of date</param>
        /// <returns>age in months</returns>
        public int ToAgeInMonths(DateTime birthDate);

        /// <summary>
        /// Calculates age in months
        /// </summary>
        /// <param name="birthDate">client birth date</param>
        /// <param name="nowDate">current date</param>
        /// <returns>age in months</returns>
        public int ToAgeInMonthsDateDiff(DateTime birthDate, DateTime nowDate);
    }
}
