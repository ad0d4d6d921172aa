using System;
using System.Globalization;

namespace Galmeria.Genesis.SoftwareUpdater.UpdateController
{
    /// <summary>
    /// GALMERIA Extensions of .Net types.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Formates the date to a SQL date text string
        /// </summary>
        /// <value>The SQL date.</value>
        public static string ToShortDateSqlString(this DateTime dateTime)
        {
            // MinValue is treated as "no date" and gives null instead of 0001-01-01.
            if (dateTime == DateTime.MinValue)
            {
                return null;
            }

            // Invariant culture keeps the digits and separators fixed, e.g. 2024-03-05 whatever
            // the user's locale.
            return dateTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Formats the date to a SQL DateTime string.
        /// </summary>
        /// <value>The SQL date.</value>
        public static string ToDateSqlString(this DateTime dateTime)
        {
            if (dateTime == DateTime.MinValue)
            {
                return null;
            }

            // The zzz offset comes from the value as stored, e.g. "2024-03-05 14:07:09 +01:00".
            return dateTime.ToString("yyyy-MM-dd HH:mm:ss zzz", CultureInfo.InvariantCulture);
        }
    }
}
