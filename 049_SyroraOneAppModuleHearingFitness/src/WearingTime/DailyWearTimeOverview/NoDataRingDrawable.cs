/*
 * Draws an empty-state ring. It is an open arc in a theme-dependent color, with three dots near
 * its left side, a red circle marked with a cross, and a two-stroke arrow mark. All sizes scale
 * with the smaller side of the drawing area. The stroke size and line cap are changed between
 * steps, so the helpers must run in the order shown.
 */
using System;
using Microsoft.Maui.Graphics;

namespace Syrora.OneApp.Module.HearingFitness.UI.WearingTime.DailyWearTimeOverview;

public class NoDataRingDrawable : Microsoft.Maui.Controls.GraphicsView, IDrawable
{
    public void Draw(ICanvas canvas, RectF dirtyRect)
    {
        // The light resource is used only when an application exists and its theme is Light.
        // Otherwise the dark resource is requested.
        Color color = Microsoft.Maui.Controls.Application.Current!=null && Microsoft.Maui.Controls.Application.Current.PlatformAppTheme == Microsoft.Maui.ApplicationModel.AppTheme.Light
            ? Microsoft.Maui.Controls.AppExtension.GetResource<Color>(Microsoft.Maui.Controls.Application.Current, "Theme_05_Light_Color")
            : Microsoft.Maui.Controls.AppExtension.GetResource<Color>(Microsoft.Maui.Controls.Application.Current, "Theme_05_Dark_Color");

        canvas.StrokeColor = color;
        canvas.FillColor = color;
        // Example: a 200 by 100 area gives a stroke of 5 and a radius of 40.
        var strokeSize = 0.05f *  Math.Min(dirtyRect.Width, dirtyRect.Height);
        canvas.StrokeSize = strokeSize;
        canvas.StrokeLineCap = LineCap.Round;
        var radius = 0.4f *  Math.Min(dirtyRect.Width, dirtyRect.Height);

        var upperLeftCornerX = dirtyRect.Center.X - radius;
        var upperLeftCornerY = dirtyRect.Center.Y - radius;

        DrawArc(canvas, upperLeftCornerX, upperLeftCornerY, radius);
        DrawPoint(canvas, dirtyRect, radius, strokeSize, degrees: 170);
        DrawPoint(canvas, dirtyRect, radius, strokeSize, degrees: 192);
        DrawPoint(canvas, dirtyRect, radius, strokeSize, degrees: 212);
        DrawRedCircle(canvas, dirtyRect, radius, strokeSize);
        DrawArrow(canvas, dirtyRect, strokeSize, radius);
    }

    private static void DrawArc(ICanvas canvas, float upperLeftCornerX, float upperLeftCornerY, float radius)
    {
        // The arc spans from angle 130 to angle 215 and is drawn with clockwise set and left open.
        canvas.DrawArc(
            upperLeftCornerX,
            upperLeftCornerY,
            radius * 2, radius * 2,
            130, 215,
            true, false);
    }

    /// <summary>
    /// Places a filled dot, half a stroke wide in radius, on the ring at the given angle. Screen y
    /// grows downward, so larger angles move clockwise and 170 sits just below the left side.
    /// </summary>
    private static void DrawPoint(ICanvas canvas, RectF dirtyRect, float radius, float strokeSize, double degrees)
    {
        var x = (float)(dirtyRect.Center.X + radius * Math.Cos(ToRads(degrees: degrees)));
        var y = (float)(dirtyRect.Center.Y + radius * Math.Sin(ToRads(degrees: degrees)));

        canvas.FillCircle(x, y, strokeSize / 2);
    }

    /// <summary>
    /// Fills a red circle on the ring at -40 degrees, which is upper right because y points down.
    /// It then draws a cross over it with a 2-unit stroke in the ring's stroke color. The stroke
    /// change carries over to later drawing.
    /// </summary>
    private static void DrawRedCircle(ICanvas canvas, RectF dirtyRect, float radius, float strokeSize)
    {
        canvas.FillColor = Colors.Red;

        var x = (float)(dirtyRect.Center.X + radius * Math.Cos(ToRads(-40)));
        var y = (float)(dirtyRect.Center.Y + radius * Math.Sin(ToRads(-40)));

        // Example: stroke 5 gives a circle radius of 4.25, and each cross arm reaches 2.25 from
        // the center in both x and y.
        canvas.FillCircle(x, y, strokeSize * 0.85f);
        canvas.StrokeSize = 2;
        canvas.DrawLine(x - strokeSize * .45f, y - strokeSize * .45f, x + strokeSize * .45f, y + strokeSize * .45f);
        canvas.DrawLine(x + strokeSize * .45f, y - strokeSize * .45f, x - strokeSize * .45f, y + strokeSize * .45f);
    }

    private static void DrawArrow(ICanvas canvas, RectF dirtyRect, float strokeSize, float radius)
    {
        // Restores the ring stroke size that DrawRedCircle reduced to 2.
        canvas.StrokeSize = strokeSize;
        canvas.StrokeLineCap = LineCap.Square;
        var x = (float)(dirtyRect.Center.X + radius * Math.Cos(ToRads(150)));
        var y = (float)(dirtyRect.Center.Y + radius * Math.Sin(ToRads(150)));
        // The arms follow the directions (7, 1) and (-1, 7), roughly at right angles to each
        // other. Example: stroke 5 gives a unit of 0.625, so the short arms reach about 4.4 and
        // the long ones about 8.8.
        var x1 = strokeSize / 8;
        canvas.DrawLine(x, y, x + 7 * x1, y + x1);
        canvas.DrawLine(x, y, x - x1, y + 7 * x1);
        // Longer round-capped strokes over the square-capped short ones give the arms a square
        // base and round ends.
        canvas.StrokeLineCap = LineCap.Round;
        canvas.DrawLine(x, y, x + 14 * x1, y + 2 * x1);
        canvas.DrawLine(x, y, x - 2 * x1, y + 14 * x1);
    }

    /// <summary>
    /// Example: 180 degrees converts to pi radians.
    /// </summary>
    private static double ToRads(double degrees)
    {
        return degrees * Math.PI / 180;
    }
}
