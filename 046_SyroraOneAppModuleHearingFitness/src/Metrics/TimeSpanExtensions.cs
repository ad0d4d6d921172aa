/*
 * Formats durations as hour and minute text, with unit labels fetched from the localizer by
 * resource key.
 */
using Syrora.OneApp.Lib.UI.Translations.Contracts;

namespace Syrora.OneApp.Module.HearingFitness.Core.Metrics;

public static class TimeSpanExtensions
{
    private const string TimeHours = "Common_HoursAbbrev";
    private const string TimeMinutes = "Common_Minutes";

    /// <summary>
    /// Total hours are truncated; 1 h 25 min gives "1" with the hours label, then "25" with the
    /// minutes label, and under one hour only the minutes are shown.
    /// </summary>
    public static string HumanizeHoursAndMinutes(this TimeSpan time, ILocalizer localizedStrings)
    {
        return (int)time.TotalHours == 0
            ? $"{time.Minutes}{localizedStrings.GetString(TimeMinutes)}"
            : $"{(int)time.TotalHours}{localizedStrings.GetString(TimeHours)} {time.Minutes}{localizedStrings.GetString(TimeMinutes)}";
    }

    /// <summary>
    /// Uses the Hours component, which wraps at a day: 26 hours shows 2.
    /// </summary>
    public static string HumanizeHours(this TimeSpan time, ILocalizer localizedStrings)
    {
        return $"{time.Hours}{localizedStrings.GetString(TimeHours)}";
    }
}
