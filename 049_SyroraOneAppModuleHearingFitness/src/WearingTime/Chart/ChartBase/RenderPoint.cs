/*
 * Pairs a chart data point with its horizontal position and copies its Value into YValue, so axis
 * drawers can read both coordinates.
 */
using Syrora.OneApp.Module.HearingFitness.Core.WearingTime.Chart.ChartBase;

namespace Syrora.OneApp.Module.HearingFitness.UI.WearingTime.Chart.ChartBase;

public class RenderPoint
{
    public RenderPoint(float xPosition, ChartDataPoint dataPoint)
    {
        XPosition = xPosition;
        YValue = dataPoint.Value;
        DataPoint = dataPoint;
    }
    
    public float XPosition { get; }
    public double YValue { get; }
    
    public ChartDataPoint DataPoint { get; }
}
