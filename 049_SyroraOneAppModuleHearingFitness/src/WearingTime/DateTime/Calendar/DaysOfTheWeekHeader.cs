/*
 * Builds the row of short weekday labels above the calendar, one per column. The order starts on
 * the current culture's first day of the week, read once at construction.
 */
using Syrora.OneApp.Lib.UI.Translations;

namespace Syrora.OneApp.Module.HearingFitness.UI.WearingTime.DateTime.Calendar;

public class DaysOfTheWeekHeader : CalendarGrid
{
    private const int DaysInWeek = 7;
    /// <summary>
    /// Sunday comes first to match DayOfWeek numbering, so the cast culture value indexes this
    /// array directly.
    /// </summary>
    private readonly string[] _days =
    [
        Strings.Common_SundayShortestAbbrev,
        Strings.Common_MondayShortestAbbrev,
        Strings.Common_TuesdayShortestAbbrev,
        Strings.Common_WednesdayShortestAbbrev,
        Strings.Common_ThursdayShortestAbbrev,
        Strings.Common_FridayShortestAbbrev,
        Strings.Common_SaturdayShortestAbbrev
    ];

    public DaysOfTheWeekHeader()
    {
        var startDay = (int)System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;

        for (int i = 0; i < _days.Length; i++)
        {
            // Rotates the array by the start day. With Monday (1) first, column 0 gets index 1,
            // and column 6 wraps to (6+1)%7 = 0, which is Sunday.
            var actualDay = (i + startDay) % DaysInWeek;
            // The second argument puts the label in column i.
            this.Add(new Label
            {
                Text = _days[actualDay],
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Style = Application.Current!.GetResource<Style>(StyleKeys.Text_Label_Strong)
            },
            i);
        }
    }
}
