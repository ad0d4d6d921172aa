/*
 * Places one text label under each render point to mark the horizontal axis. Each label's wording
 * depends on the date range: a day initial for weeks, a day span for months and a month
 * abbreviation for years. Draw hides every existing label, then takes one label from
 * GetUnusedLabel for each point. It positions that label from the point's XPosition and the layout
 * width, and then shows it. The last point count, position and range type are kept, so a repeated
 * call with the same three values returns before touching any label.
 */
using Syrora.OneApp.Lib.UI.Core.Enums;
using Syrora.OneApp.Lib.UI.Translations;

namespace Syrora.OneApp.Module.HearingFitness.UI.WearingTime.Chart.ChartBase;

public class XAxisDrawer : AxisDrawer
{
    /// <summary>
    /// These hold the values from the last completed Draw, and a call that matches all three is
    /// skipped.
    /// </summary>
    private int _lastDrawedPointsAmount;
    private float _lastDrawedPosition;
    private DateRangeType _lastDrawedRangeTime;
    
    public void Draw(AbsoluteLayout layout, List<RenderPoint> renderPoints, float position, DateRangeType dateRangeType)
    {
        if (renderPoints.Count == _lastDrawedPointsAmount && position == _lastDrawedPosition && dateRangeType == _lastDrawedRangeTime)
        {
            return;
        }
        
        // Hiding every label first keeps labels left over from a longer earlier point list
        // invisible.
        foreach (var usedLabel in Labels)
        {
            usedLabel.Opacity = 0;
        }

        foreach (var point in renderPoints)
        {
            var pointPosition = point.XPosition.ToChartXPosition(layout.Width, position);
            var label = GetUnusedLabel(layout);
            
            label.EnableRepositionAxisX();
            label.SetPosition(pointPosition, 10);

            label.Text = GetAxisPointText(point, dateRangeType);
            label.Opacity = 1;
        }

        _lastDrawedPointsAmount = renderPoints.Count;
        _lastDrawedPosition = position;
        _lastDrawedRangeTime = dateRangeType;
    }

    private static string GetAxisPointText(RenderPoint point, DateRangeType rangeType)
    {
        // Month labels treat TimeRange.To as an exclusive end, so a range from the 1st to the 8th
        // gives "1-7". Any range type other than these three gives an empty label.
        return rangeType switch
        {
            DateRangeType.Week => GetDayAbbreviation(point.DataPoint.TimeRange.From)[0].ToString().ToUpper(),
            DateRangeType.Month => $"{point.DataPoint.TimeRange.From.Day}-{point.DataPoint.TimeRange.To.AddDays(-1).Day}",
            DateRangeType.Year => GetMonthAbbreviation(point.DataPoint.TimeRange.From),
            _ => string.Empty
        };
    }

    /// <summary>
    /// This maps to the localized shortest weekday names, and the Week case keeps only their first
    /// character, uppercased.
    /// </summary>
    private static string GetDayAbbreviation(DateTimeOffset date)
    {
        return date.DayOfWeek switch
        {
            DayOfWeek.Monday => Strings.Common_MondayShortestAbbrev,
            DayOfWeek.Tuesday => Strings.Common_TuesdayShortestAbbrev,
            DayOfWeek.Wednesday => Strings.Common_WednesdayShortestAbbrev,
            DayOfWeek.Thursday => Strings.Common_ThursdayShortestAbbrev,
            DayOfWeek.Friday => Strings.Common_FridayShortestAbbrev,
            DayOfWeek.Saturday => Strings.Common_SaturdayShortestAbbrev,
            DayOfWeek.Sunday => Strings.Common_SundayShortestAbbrev,
            _ => string.Empty
        };
    }

    private static string GetMonthAbbreviation(DateTimeOffset date)
    { 
        return date.Month switch
        {
            1 => Strings.HearingFitness_Chart_JanuaryAbbreviation,
            2 => Strings.HearingFitness_Chart_FebruaryAbbreviation,
            3 => Strings.HearingFitness_Chart_MarchAbbreviation,
            4 => Strings.HearingFitness_Chart_AprilAbbreviation,
            5 => Strings.HearingFitness_Chart_MayAbbreviation,
            6 => Strings.HearingFitness_Chart_JuneAbbreviation,
            7 => Strings.HearingFitness_Chart_JulyAbbreviation,
            8 => Strings.HearingFitness_Chart_AugustAbbreviation,
            9 => Strings.HearingFitness_Chart_SeptemberAbbreviation,
            10 => Strings.HearingFitness_Chart_OctoberAbbreviation,
            11 => Strings.HearingFitness_Chart_NovemberAbbreviation,
            12 => Strings.HearingFitness_Chart_DecemberAbbreviation,
            _ => string.Empty
        };
    }
}
