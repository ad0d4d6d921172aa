/*
 * Converts chart values to pixel coordinates within the drawing area.
 */
using Syrora.OneApp.Lib.InternalFramework.Numbers;
using Microsoft.Maui.Graphics;

namespace Syrora.OneApp.Module.HearingFitness.UI.WearingTime.Chart.ChartBase;

public static class DateExtensions
{
    public static float ToChartXPosition(this float value, double chartWidth, float position)
    {
        return value.MapToRange(position, position + 1, 0, (float)chartWidth);
    }

    public static float ToChartYPosition(this double value, RectF bounds, float topValue)
    {
        // Y grows downward, so value 0 sits at the bottom edge and topValue at bounds.Y; height
        // 100, Y 10, topValue 50 and value 25 give 60.
        return (float)(bounds.Height + bounds.Y - value * bounds.Height / topValue);
    }
}
