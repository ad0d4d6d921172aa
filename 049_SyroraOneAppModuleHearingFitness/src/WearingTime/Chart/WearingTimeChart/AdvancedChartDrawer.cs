/*
 * Draws a wearing-time chart onto a MAUI canvas as one main line plus a filled band around it
 * whose edges sit at each point's value minus and plus its accuracy. Draw first drops points whose
 * time range ends after today, then CreateLineGeometries turns the remaining points, ordered by X
 * position, into canvas coordinates. The band is filled first, then its two edges are stroked if
 * any point is inaccurate, and the main line is stroked last so it sits on top.
 */
using Bindables.Maui;
using CommunityToolkit.Maui.Core.Extensions;
// using CommunityToolkit.Maui.Core.Primitives;
using Syrora.OneApp.Module.HearingFitness.Core.WearingTime.Chart.ChartBase;
using Syrora.OneApp.Module.HearingFitness.UI.WearingTime.Chart.ChartBase;
using Microsoft.Maui.Graphics;

namespace Syrora.OneApp.Module.HearingFitness.UI.WearingTime.Chart.WearingTimeChart;

public sealed partial class AdvancedChartDrawer : Microsoft.Maui.Controls.Element
{
    private const float MainLineThickness = 2f;
    private const float ConfidenceLineThickness = 1f;

    /// <summary>
    /// The partial class reads these as MainLineColor, ConfidenceLineColor and BackgroundLineColor
    /// when drawing.
    /// </summary>
    [BindableProperty(typeof(Color))]
    public static readonly Microsoft.Maui.Controls.BindableProperty MainLineColorProperty;

    [BindableProperty(typeof(Color))]
    public static readonly Microsoft.Maui.Controls.BindableProperty ConfidenceLineColorProperty;

    [BindableProperty(typeof(Color))]
    public static readonly Microsoft.Maui.Controls.BindableProperty BackgroundLineColorProperty;

    public void Draw(ICanvas canvas, RectF bounds, List<ChartBase.RenderPoint> renderPoints, float position, float topValue)
    {
        // Dates are compared in UTC, so a point whose range ends tomorrow (UTC) is removed before
        // any geometry is built.
        renderPoints = renderPoints.Where(p => p.DataPoint.TimeRange.To.UtcDateTime.Date <= DateTimeOffset.UtcNow.Date).ToList();

        (var line, var topLinePoints, var bottomLinePoints) = CreateLineGeometries(bounds, renderPoints, position, topValue);

        // The band needs both edges; each edge is null when it has two or fewer points.
        if (topLinePoints is not null && bottomLinePoints is not null)
        {
            DrawBackground(canvas, bounds, topLinePoints, bottomLinePoints);

            if (renderPoints.Any(p => p.DataPoint.Inaccurate))
            {
                DrawConfidenceLine(canvas, topLinePoints);
                DrawConfidenceLine(canvas, bottomLinePoints);
            }
        }

        if (line is null) return;

        DrawChartLine(canvas, line);
    }

    private static (PathF? Line, PointF[]? TopLinePoints, PointF[]? BottomLinePoints) CreateLineGeometries(RectF bounds, List<ChartBase.RenderPoint> renderPoints, float position, float topValue)
    {
        PathF? line = new();
        List<PointF> topLinePoints = [];
        List<PointF> bottomLinePoints = [];

        // Sorting by X keeps the line and band edges from doubling back across the chart.
        foreach (ChartBase.RenderPoint point in renderPoints.OrderBy(x => x.XPosition))
        {
            ChartDataPoint dataPoint = point.DataPoint;

            float x = point.XPosition.ToChartXPosition(bounds.Width, position);
            // Values scale linearly so topValue maps to the full height; with Height 200, Y 10,
            // topValue 100 and YValue 25, y is 50 and the canvas point is 210 - 50 = 160, because
            // canvas Y grows downward.
            double y = point.YValue * bounds.Height / topValue;

            line.LineTo(x, (float)((bounds.Height + bounds.Y) - y));

            // With Value 25 and Accuracy 5 this gives 40 (canvas 170) for the lower edge and 60
            // (canvas 150) for the upper edge; the first list receives the Value minus Accuracy
            // edge.
            double bottomPoint = (dataPoint.Value - dataPoint.Accuracy) * bounds.Height / topValue;
            double topPoint = (dataPoint.Value + dataPoint.Accuracy) * bounds.Height / topValue;
            topLinePoints.Add(new PointF(x, (float)((bounds.Height + bounds.Y) - bottomPoint)));
            bottomLinePoints.Add(new PointF(x, (float)((bounds.Height + bounds.Y) - topPoint)));
        }

        // A line with two or fewer path points is dropped and not drawn.
        if (line.Points.Count() <= 2)
        {
            line = null;
        }

        var confidenceTopLinePoints = topLinePoints.Count > 2 ? topLinePoints : null;
        var confidenceBottomLinePoints = bottomLinePoints.Count > 2 ? bottomLinePoints : null;

        return (line, confidenceTopLinePoints?.ToArray(), confidenceBottomLinePoints?.ToArray());
    }
    /// <summary>
    /// The polygon runs along the first array forwards and back along the second reversed, so edges
    /// A1..A3 and B1..B3 give A1, A2, A3, B3, B2, B1, closed into one band.
    /// </summary>
    private void DrawBackground(ICanvas canvas, RectF bounds, PointF[] bottomLinePoints, PointF[] topLinePoints)
    {
        PathF pathBackground = new();
        var reversedTopPoints = topLinePoints.Reverse();

        foreach (PointF point in bottomLinePoints)
        {
            pathBackground.LineTo(point);
        }

        foreach (PointF point in reversedTopPoints)
        {
            pathBackground.LineTo(point);
        }

        pathBackground.Close();

        SolidPaint bgPaint = new(BackgroundLineColor);
        canvas.SetFillPaint(bgPaint, bounds);
        canvas.FillPath(pathBackground);
    }

    private void DrawChartLine(ICanvas canvas, PathF line)
    {
        // Clearing the dash pattern keeps the main line solid whatever an earlier stroke left set.
        canvas.StrokeDashPattern = null;
        canvas.StrokeColor = MainLineColor;
        canvas.StrokeSize = MainLineThickness;
        canvas.DrawPath(line);
    }

    private void DrawConfidenceLine(ICanvas canvas, PointF[] line)
    {
        canvas.StrokeColor = ConfidenceLineColor;
        canvas.StrokeSize = ConfidenceLineThickness;
        // Each consecutive pair is joined, so n points give n - 1 segments; the dash pattern is
        // not reset here.
        for (int i = 1; i < line.Length; i++)
        {
            canvas.DrawLine(line[i - 1], line[i]);
        }
    }
}
