/*
 * An age group covering exactly one year of age, with its range measured in months.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ClientProfileAgeGroup
{
    public class MonthAgeGroup : AgeGroup
    {
        public int AgeInYears { get; private set; }

        public MonthAgeGroup(string id, int ageInYears)
            : base(id)
        {
            this.AgeInYears = ageInYears;
        }

        /// <summary>
        /// The range is half-open. For AgeInYears 2, the group contains 24 through 35 months.
        /// </summary>
        public override bool Contains(int ageInMonths)
        {
            int minAgeInMonths = AgeInYears * 12;
            int maxAgeInMonths = (AgeInYears + 1) * 12;
            return ageInMonths >= minAgeInMonths && ageInMonths < maxAgeInMonths;
        }

        /// <summary>
        /// Adds the month offset to the start of the year. For AgeInYears 2 and month 5 the result
        /// is 29.
        /// </summary>
        public override int GetMapping(int month)
        {
            return (AgeInYears * 12) + month;
        }
    }
}
