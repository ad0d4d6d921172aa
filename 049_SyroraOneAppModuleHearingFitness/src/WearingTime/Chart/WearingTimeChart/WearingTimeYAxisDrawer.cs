/*
 * Sets the y-axis maximum for day-range column charts to the largest of every point's value and
 * goal, so both the bars and the goal line fit. All other chart types and ranges, and days with no
 * ChartDataPoints, use the base calculation. Example: values 6 and 9 with goal 10 give a maximum
 * of 10.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.OneApp.Module.HearingFitness.Core.WearingTime.Chart.ChartBase;
// using Syrora.OneApp.Module.HearingFitness.Core.WearingTime.Chart.WearingTimeChart;
using Syrora.OneApp.Module.HearingFitness.UI.WearingTime.Chart.ChartBase;
using Syrora.OneApp.Lib.UI.Core.Enums;

namespace Syrora.OneApp.Module.HearingFitness.UI.WearingTime.Chart.WearingTimeChart;

public class WearingTimeYAxisDrawer :  YAxisDrawer
{
    protected override double GetMaxValue(List<RenderPoint> renderPoints, ChartType chartType, DateRangeType dateRangeType)
    {
        if (chartType == ChartType.Column && dateRangeType == DateRangeType.Day)
        {
            var dataPoints = renderPoints
                .Select(x => x.DataPoint)
                .OfType<ChartDataPoint>()
                .ToList();

            if (dataPoints.Count > 0)
                return dataPoints.Max(x => Math.Max(x.Value, x.Goal));
        }

        return base.GetMaxValue(renderPoints, chartType, dateRangeType);
    }
}
