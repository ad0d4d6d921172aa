/*
 * Draws a line chart through the accurate data points in x order, with a filled area under the
 * line that fades from BackgroundLineColor to transparent. The path is built once and shared: it
 * is first copied and closed to form the fill, then stroked on top of that fill. Nothing is drawn
 * when too few points remain.
 */
using System.Collections.Generic;
using System.Linq;
using Bindables.Maui;
using Syrora.OneApp.Module.HearingFitness.Core.WearingTime.Chart.ChartBase;
using Syrora.OneApp.Module.HearingFitness.UI.WearingTime.Chart.ChartBase;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syrora.OneApp.Module.HearingFitness.UI.WearingTime.Chart.WearingTimeChart;

public partial class LinearChartDrawer : Microsoft.Maui.Controls.Element
{
    private const float LineThickness = 5f;
    [BindableProperty(typeof(Color))] public static readonly BindableProperty LineColorProperty;
    [BindableProperty(typeof(Color))] public static readonly BindableProperty BackgroundLineColorProperty;

    public void Draw(ICanvas canvas, RectF bounds, List<RenderPoint> renderPoints, float position, float topValue)
    {
        var line = CreateLineGeometry(bounds, renderPoints, position, topValue);

        if (line is null)
            return;

        DrawBackground(canvas, bounds, line);
        DrawChartLine(canvas, line);
    }

    private static PathF? CreateLineGeometry(RectF bounds, List<RenderPoint> renderPoints, float position, float topValue)
    {
        var line = new PathF();

        // Keeps only ChartDataPoints with Inaccurate false. Any other data point type gives null,
        // which fails the comparison and is dropped.
        var validRenderPoints = renderPoints.Where(x => (x.DataPoint as ChartDataPoint)?.Inaccurate == false);

        foreach (var renderPoint in validRenderPoints.OrderBy(x => x.XPosition))
        {
            var xPosition = renderPoint.XPosition.ToChartXPosition(bounds.Width, position);
            var yValue = renderPoint.YValue * bounds.Height / topValue;

            // Values are scaled so topValue reaches the top of the bounds and 0 sits on the bottom
            // edge.
            line.LineTo(xPosition, (float)(bounds.Height + bounds.Y - yValue));
        }

        // Returns null unless the path holds more than two points, and the caller then skips all
        // drawing.
        return line.Points.Count() > 2
            ? line
            : null;
    }

    private void DrawBackground(ICanvas canvas, RectF bounds, PathF line)
    {
        // The copy keeps the stroked line open while the fill path is closed down to the baseline
        // under the last and first points.
        var path = new PathF(line);
        path.LineTo(line.LastPoint.X, bounds.Height + bounds.Y);
        path.LineTo(line.FirstPoint.X, bounds.Height + bounds.Y);
        path.Close();

        // Start and end points span from the top to the bottom of the bounds passed to
        // SetFillPaint, so the color fades out toward the baseline.
        var gradientPaint = new LinearGradientPaint()
        {
            StartColor = BackgroundLineColor,
            EndColor = BackgroundLineColor?.WithAlpha(0),
            StartPoint = new Point(0, 0),
            EndPoint = new Point(0, 1)
        };

        canvas.SetFillPaint(gradientPaint, bounds);
        canvas.FillPath(path);
    }

    private void DrawChartLine(ICanvas canvas, PathF line)
    {
        canvas.StrokeColor = LineColor;
        canvas.StrokeSize = LineThickness;
        canvas.StrokeLineJoin = LineJoin.Round;
        canvas.StrokeLineCap = LineCap.Round;

        canvas.DrawPath(line);
    }
}
