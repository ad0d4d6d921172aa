/*
 * Draws one vertical rounded bar per render point, scaled so topValue fills the bounds height. A
 * bar is colored by whether its value reaches the point's goal. A point marked inaccurate gets an
 * X icon on the baseline instead of a bar, and a zero-height point draws nothing.
 */
using System.Collections.Generic;
using Bindables.Maui;
using Syrora.OneApp.Module.HearingFitness.Core.WearingTime.Chart.ChartBase;
using Syrora.OneApp.Module.HearingFitness.UI.WearingTime.Chart.ChartBase;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syrora.OneApp.Module.HearingFitness.UI.WearingTime.Chart.WearingTimeChart;

public partial class ColumnChartDrawer : Microsoft.Maui.Controls.Element
{
    private const float ColumnWidth = 16f;
    [BindableProperty(typeof(Color))] public static readonly BindableProperty UnderGoalColorProperty;
    [BindableProperty(typeof(Color))] public static readonly BindableProperty OverGoalColorProperty;
    [BindableProperty(typeof(Color))] public static readonly BindableProperty InaccurateDataColorProperty;

    public void Draw(ICanvas canvas, RectF bounds, List<RenderPoint> renderPoints, float position, float topValue)
    {
        foreach (var renderPoint in renderPoints)
        {
            var wearingTimeDataPoint = renderPoint.DataPoint as ChartDataPoint;
            var xPosition = renderPoint.XPosition.ToChartXPosition(bounds.Width, position);

            // Example: YValue 6, height 120 and topValue 8 give a bar 90 units tall.
            var yValue = renderPoint.YValue * bounds.Height / topValue;

            if (wearingTimeDataPoint?.Inaccurate == true)
            {
                DrawInaccurateDataIcon(canvas, xPosition, bounds.Height + bounds.Y);
                continue;
            }

            if (yValue == 0)
                continue;

            canvas.StrokeSize = ColumnWidth;
            canvas.StrokeLineCap = LineCap.Round;
            // When the data point is not a ChartDataPoint, Goal is null and the comparison is
            // false, so UnderGoalColor is used.
            canvas.StrokeColor = renderPoint.YValue >= wearingTimeDataPoint?.Goal ? OverGoalColor : UnderGoalColor;
            var y = bounds.Height + bounds.Y;
            // The bar is a thick line with round caps. Its top end is lowered by half the width
            // because the round cap reaches that far past the end point, so the visible top sits
            // at the scaled value.
            canvas.DrawLine(xPosition, y, xPosition, y - (float)yValue + ColumnWidth / 2);
        }
    }

    /// <summary>
    /// Draws two crossing diagonals that form a square X, ColumnWidth wide and tall. Its bottom
    /// corners rest on y and it is centered on x.
    /// </summary>
    private void DrawInaccurateDataIcon(ICanvas canvas, float x, float y)
    {
        canvas.StrokeSize = 2;
        canvas.StrokeLineCap = LineCap.Round;
        canvas.StrokeColor = InaccurateDataColor;
        var iconHeight = ColumnWidth / 2;
        canvas.DrawLine(x - iconHeight, y - ColumnWidth, x + iconHeight, y);
        canvas.DrawLine(x - iconHeight, y, x + iconHeight, y - ColumnWidth);
    }
}
