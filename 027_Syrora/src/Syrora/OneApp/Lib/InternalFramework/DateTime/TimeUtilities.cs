namespace Syrora.OneApp.Lib.InternalFramework.DateTime;

public static class TimeUtilities
{
    public static TimeSpan Min(this TimeSpan first, TimeSpan second)
    {
        return first < second ? first : second;
    }

    public static TimeSpan Max(this TimeSpan first, TimeSpan second)
    {
        return first > second ? first : second;
    }

    /// <summary>
    /// E.g. -5 seconds becomes zero, while 5 seconds stays as is.
    /// </summary>
    public static TimeSpan ZeroIfNegative(this TimeSpan target)
    {
        return Max(target, TimeSpan.Zero);
    }

    /// <summary>
    /// DateTimeOffset compares instants in UTC, so equal instants with different offsets tie; Min
    /// then returns first and Max returns second.
    /// </summary>
    public static DateTimeOffset Min(this DateTimeOffset first, DateTimeOffset second)
    {
        return first <= second ? first : second;
    }

    public static DateTimeOffset Max(this DateTimeOffset first, DateTimeOffset second)
    {
        return first > second ? first : second;
    }

    /// <summary>
    /// Keeps date and offset and drops the time, e.g. 14:30 at +02:00 becomes 00:00 at +02:00.
    /// </summary>
    public static DateTimeOffset StartOfDay(this DateTimeOffset date)
    {
        return new DateTimeOffset(date.Year, date.Month, date.Day, 0, 0, 0, date.Offset);
    }

    /// <summary>
    /// Returns midnight starting the next day, an exclusive bound, not the last moment of this day.
    /// </summary>
    public static DateTimeOffset EndOfDay(this DateTimeOffset date)
    {
        return StartOfDay(date.AddDays(1));
    }

    /// <summary>
    /// Calculates the first day of a week containing a given day.
    /// </summary>
    /// <param name="date">The daye to calculate the first of a week for.</param>
    /// <param name="firstDayNumber">The first day of a week as a number, where Sunday is 0.</param>
    /// <returns>The first day of a week containing the <paramref name="date"/>.</returns>
    public static DateTimeOffset FirstDayOfWeek(this DateTimeOffset date, int firstDayNumber)
    {
        // Adding 7 keeps the dividend non-negative, since C# % keeps the sign of its left operand.
        // E.g. Wednesday (3) with Monday (1) first gives (7+3-1)%7 = 2 days back; Sunday (0) gives
        // (7+0-1)%7 = 6.
        int dayOfWeekDistanceToFirstDayOfWeek = (7 + (int)date.DayOfWeek - firstDayNumber) % 7;
        // Date drops the time of day, while the original offset is kept.
        return new DateTimeOffset(date.AddDays(dayOfWeekDistanceToFirstDayOfWeek * -1).Date, date.Offset);
    }

    /// <summary>
    /// Calculates the first day of a week containing a given day.
    /// </summary>
    /// <param name="date">The daye to calculate the first of a week for.</param>
    /// <param name="firstDayNumber">The first day of a week as a number, where Sunday is 0.</param>
    /// <returns>The first day of a week containing the <paramref name="date"/>.</returns>
    public static DateOnly FirstDayOfWeek(DateOnly date, int firstDayNumber)
    {
        // Same formula as the DateTimeOffset overload, e.g. Sunday with Monday first steps back 6
        // days.
        int dayOfWeekDistanceToFirstDayOfWeek = (7 + (int)date.DayOfWeek - firstDayNumber) % 7;
        return date.AddDays(dayOfWeekDistanceToFirstDayOfWeek * -1);
    }

    /// <summary>The first day of the week containing <paramref name="date"/>, as the culture starts its weeks.</summary>
    public static DateOnly FirstDayOfWeek(this DateOnly date, System.Globalization.CultureInfo cultureInfo) =>
        FirstDayOfWeek(date, (int)cultureInfo.DateTimeFormat.FirstDayOfWeek);

    /// <summary>
    /// Calculates the first day of a month containing a given day.
    /// </summary>
    /// <param name="date">The daye to calculate the first of a month for.</param>
    /// <returns>The first day of a month containing the <paramref name="date"/>.</returns>
    public static DateTimeOffset FirstDayOfMonth(DateTimeOffset date)
    {
        // Midnight on day 1, keeping the original offset.
        return new DateTimeOffset(date.Year, date.Month, 1, 0, 0, 0, date.Offset);
    }


    /// <summary>
    /// Drops seconds and sub-second ticks and keeps Kind, e.g. 10:42:37.5 becomes 10:42:00.
    /// </summary>
    public static System.DateTime TruncateDateTimeWithMinutePrecision(this System.DateTime dateTime)
    {
        return new System.DateTime(
            dateTime.Year,
            dateTime.Month,
            dateTime.Day,
            dateTime.Hour,
            dateTime.Minute,
            0,
            dateTime.Kind
        );
    }
}
