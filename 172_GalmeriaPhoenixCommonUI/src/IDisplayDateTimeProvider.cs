using System;
using System.Globalization;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Converts dates for display, in the shape of a WPF value converter with an extra includeTime
    /// flag.
    /// </summary>
    public interface IDisplayDateTimeProvider
    {
        /// <summary>
        /// includeTime selects whether the time is shown too.
        /// </summary>
        object Convert(object value, Type targetType, object parameter, CultureInfo culture, bool includeTime);

        /// <summary>
        /// Reverses Convert using the same includeTime flag.
        /// </summary>
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture, bool includeTime);

        /// <summary>
        /// Time is omitted by default.
        /// </summary>
        /// Without the century the year is written with two digits (174's TrialPeriodEditorViewModel passes shouldIncludeCentury: false).
        string ToShortDateString(DateTime value, bool includeTime = false, bool shouldIncludeCentury = true);

        /// <summary>
        /// Returns only the time part.
        /// </summary>
        string ToTimeString(DateTime value);
    }
}
