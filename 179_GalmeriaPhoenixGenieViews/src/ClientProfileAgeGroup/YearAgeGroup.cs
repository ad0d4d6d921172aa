/*
 * An age group that spans several years, or is open-ended upward. It maps every age inside it to
 * one fixed month value.
 */
using System;

namespace Galmeria.Phoenix.GenieViews.ClientProfileAgeGroup
{
    public class YearAgeGroup : AgeGroup
    {
        public int MinAgeInYears { get; private set; }

        public int MaxAgeInYears { get; private set; }

        public int MappedAgeInMonths { get; private set; }

        /// <summary>
        /// Open-ended form: MaxAgeInYears is set to -1 to mean there is no upper bound. The checked
        /// multiplication throws OverflowException for very large year values.
        /// </summary>
        public YearAgeGroup(string id, int minAgeInYears, int mappedAgeInMonths)
            : base(id)
        {
            var minAgeInMonths = checked(minAgeInYears * 12);

            if (mappedAgeInMonths < minAgeInMonths)
            {
                // The exception names minAgeInYears even though it is the mapped month that lies
                // below the range.
                throw new ArgumentOutOfRangeException(nameof(minAgeInYears));
            }

            MinAgeInYears = minAgeInYears;
            MaxAgeInYears = -1;
            MappedAgeInMonths = mappedAgeInMonths;
        }

        /// <summary>
        /// Bounded form: it requires min &lt; max and a mapped month in [min*12, max*12). For
        /// example, (60, 70, 720) passes.
        /// </summary>
        public YearAgeGroup(string id, int minAgeInYears, int maxAgeInYears, int mappedAgeInMonths)
            : base(id)
        {
            var minAgeInMonths = minAgeInYears * 12;
            var maxAgeInMonths = maxAgeInYears * 12;

            if (minAgeInYears >= maxAgeInYears || mappedAgeInMonths < minAgeInMonths || mappedAgeInMonths >= maxAgeInMonths)
            {
                throw new ArgumentOutOfRangeException(nameof(minAgeInYears));
            }

            MinAgeInYears = minAgeInYears;
            MaxAgeInYears = maxAgeInYears;
            MappedAgeInMonths = mappedAgeInMonths;
        }

        public override bool Contains(int ageInMonths)
        {
            var minAgeInMonths = MinAgeInYears * 12;
            var maxAgeInMonths = MaxAgeInYears * 12;
            // When MaxAgeInYears is -1, only the lower bound is checked. For 80+ that means any
            // value of 960 months or more.
            return MaxAgeInYears != -1 ? ageInMonths >= minAgeInMonths && ageInMonths < maxAgeInMonths : ageInMonths >= minAgeInMonths;
        }

        /// <summary>
        /// The month argument is ignored, so every age in the group maps to the same value.
        /// </summary>
        public override int GetMapping(int month)
        {
            return MappedAgeInMonths;
        }
    }
}
