using System;

namespace Galmeria.Office.DataProvider
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// The same point in time without its fraction of a second; the kind is kept.
        /// </summary>
        public static DateTime TruncateMilliseconds(this DateTime dateTime)
        {
            return new DateTime(dateTime.Ticks - dateTime.Ticks % TimeSpan.TicksPerSecond, dateTime.Kind);
        }
    }
}
