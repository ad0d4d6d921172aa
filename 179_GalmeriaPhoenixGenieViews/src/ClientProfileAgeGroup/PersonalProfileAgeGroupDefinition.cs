/*
 * Defines the fixed client age groups and turns an age in months into a localized label. The label
 * is built from resource strings resolved either through a supplied resolver or through
 * PhoenixStringExtension.
 */
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ClientProfileAgeGroup
{
    public static class PersonalProfileAgeGroupDefinition
    {
        /// <summary>
        /// One group per year from 0 to 17, then the ranges 18–59, 60–69, 70–79 and an open-ended
        /// 80+. The groups are contiguous and do not overlap, so any non-negative age matches
        /// exactly one of them.
        /// </summary>
        private static readonly List<AgeGroup> ageGroups = new List<AgeGroup>()
        {
                new MonthAgeGroup("0", 0),
                new MonthAgeGroup("1", 1),
                new MonthAgeGroup("2", 2),
                new MonthAgeGroup("3", 3),
                new MonthAgeGroup("4", 4),
                new MonthAgeGroup("5", 5),
                new MonthAgeGroup("6", 6),
                new MonthAgeGroup("7", 7),
                new MonthAgeGroup("8", 8),
                new MonthAgeGroup("9", 9),
                new MonthAgeGroup("10", 10),
                new MonthAgeGroup("11", 11),
                new MonthAgeGroup("12", 12),
                new MonthAgeGroup("13", 13),
                new MonthAgeGroup("14", 14),
                new MonthAgeGroup("15", 15),
                new MonthAgeGroup("16", 16),
                new MonthAgeGroup("17", 17),
                new YearAgeGroup("18-59", 18, 60, 18 * 12),
                new YearAgeGroup("60-69", 60, 70, 60 * 12),
                new YearAgeGroup("70-79", 70, 80, 70 * 12),
                new YearAgeGroup("80+", 80, 80 * 12)
        };

        /// <summary>
        /// Exposes the shared static list. Callers can enumerate it but not replace it.
        /// </summary>
        public static IEnumerable<AgeGroup> AgeGroups
        {
            get { return ageGroups; }
        }

        public static string GetLocalizedClientAgeName(int ageInMonths, string locale = null, IPhoenixStringResolver phoenixStringResolver = null)
        {
            // Single throws if no group matches (for example a negative age) or if more than one
            // does.
            AgeGroup ageGroup = AgeGroups.Single(g => g.Contains(ageInMonths));

            if (ageGroup is MonthAgeGroup monthAgeGroup)
            {
                // Example: 30 months falls in group "2", so the label combines the Group.2 text
                // with the Months.6 text (30 % 12).
                if (monthAgeGroup.AgeInYears > 0)
                {
                    string formatClientAge = GetString("String.ClientReport.ClientInformation.Age.Format(Years.Months)", locale, phoenixStringResolver);
                    string labelGroup = GetString("String.PersonalProfile.AgeGroup.Group." + ageGroup.Id, locale, phoenixStringResolver);
                    string labelMonth = GetString("String.PersonalProfile.AgeGroup.Months." + (ageInMonths % 12), locale, phoenixStringResolver);
                    // The locale string is also passed to the format as a third argument, after
                    // the group and month labels.
                    return string.Format(System.Globalization.CultureInfo.CurrentUICulture, formatClientAge, labelGroup, labelMonth, locale);
                }
                else
                {
                    // Under one year only the month label is shown. For example, 7 months gives
                    // Months.7.
                    return GetString("String.PersonalProfile.AgeGroup.Months." + (ageInMonths % 12), locale, phoenixStringResolver);
                }
            }
            else
            {
                // Ranges of years are labelled by their group id alone, with no month part.
                return GetString("String.PersonalProfile.AgeGroup.Group." + ageGroup.Id, locale, phoenixStringResolver);
            }
        }

        /// <summary>
        /// Uses PhoenixStringExtension when no resolver is given, so callers may omit the resolver.
        /// </summary>
        private static string GetString(string resourceKey, string locale, IPhoenixStringResolver phoenixStringResolver = null)
        {
            if (phoenixStringResolver == null)
            {
                return PhoenixStringExtension.GetString(resourceKey, locale);
            }

            return phoenixStringResolver.GetString(resourceKey, locale);
        }
    }
}
