/*
 * Draws the dashed daily-goal line as a step path across the chart. Points are sorted by x, and
 * the line stays level at the current goal until the goal changes. It then jumps vertically,
 * halfway between the last point with the old goal and the first point with the new one. It needs
 * at least two render points and resets the dash pattern after drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bindables.Maui;
using Syrora.OneApp.Module.HearingFitness.Core.WearingTime.Chart.ChartBase;
using Syrora.OneApp.Module.HearingFitness.UI.WearingTime.Chart.ChartBase;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syrora.OneApp.Module.HearingFitness.UI.WearingTime.Chart.WearingTimeChart;

public partial class DailyGoalLineDrawer : Microsoft.Maui.Controls.Element 
{
    private const float LineThickness = 2;
    private const float SpaceBetweenYAxisAndChartArea = 5f;
    private static readonly float[] _strokeDash = [4, 6];

    [BindableProperty(typeof(Color))] public static readonly BindableProperty LineColorProperty;

    public void Draw(ICanvas canvas, RectF bounds, List<RenderPoint> renderPoints, float position, float topValue)
    {
        if (renderPoints.Count < 2)
            return;

        var path = new PathF();
        var renderPointsByPosition = renderPoints.OrderBy(x => x.XPosition).ToList();
        // Points whose data is not a ChartDataPoint count as a goal of 0.
        var goal = GetDailyGoal(renderPointsByPosition[0]);
        var yPosition = goal.ToChartYPosition(bounds, topValue);
        var lastXPosition = renderPointsByPosition[0].XPosition.ToChartXPosition(bounds.Width, position);

        path.MoveTo(lastXPosition, yPosition);

        // The line is run to the right edge after the loop at the
        // current goal.
        for (var i = 1; i < renderPointsByPosition.Count; i++)
        {
            var pointGoal =  GetDailyGoal(renderPointsByPosition[i]);
            var xPosition = renderPointsByPosition[i].XPosition.ToChartXPosition(bounds.Width, position);
            var pointYPosition = pointGoal.ToChartYPosition(bounds, topValue);

            // Goals that differ by less than 0.1 count as equal, so small floating-point
            // differences do not add steps.
            if (Math.Abs(pointGoal - goal) < 0.1)
            {
                lastXPosition = xPosition;
                continue;
            }

            // Example: points at x 10, 30 and 50 with goals 8, 8 and 10 draw from 10 to 40 at goal
            // 8, rise at 40 to goal 10, then run on to the right edge.
            path.LineTo((xPosition + lastXPosition) / 2, yPosition);
            path.LineTo((xPosition + lastXPosition) / 2, pointYPosition);
            lastXPosition = xPosition;
            yPosition = pointYPosition;
            goal = pointGoal;
        }

        // Stops short of the right edge by the gap kept between the chart area and the y axis.
        path.LineTo(bounds.Width - SpaceBetweenYAxisAndChartArea, yPosition);

        canvas.StrokeColor = LineColor;
        canvas.StrokeSize = LineThickness;
        canvas.StrokeLineJoin = LineJoin.Round;
        canvas.StrokeDashPattern = _strokeDash;
        canvas.DrawPath(path);
        canvas.StrokeDashPattern = [];
    }

    private static double GetDailyGoal(RenderPoint renderPoint)
    {
        return (renderPoint.DataPoint as ChartDataPoint)?.Goal ?? 0;
    }
}
