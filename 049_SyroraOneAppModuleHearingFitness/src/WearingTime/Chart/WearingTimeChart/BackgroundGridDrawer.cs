/*
 * Draws dashed horizontal grid lines across a chart canvas, one every two value units from the
 * bottom edge up to topValue. The stroke color, size and dash pattern are set first, and the dash
 * pattern is reset to solid once the lines are drawn.
 */
using Bindables.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syrora.OneApp.Module.HearingFitness.UI.WearingTime.Chart.WearingTimeChart;

public partial class BackgroundGridDrawer : Microsoft.Maui.Controls.Element
{
    private const int StepsOffset = 2;
    private const float LineThickness = 1;
    private static readonly float[] _strokeDash = [2,4];

    [BindableProperty(typeof(Color))] public static readonly BindableProperty GridLineColorProperty;

    public void Draw(ICanvas canvas, SizeF canvasSize, float topValue)
    {
        SetBrush(canvas);

        // Example: topValue 8 and height 160 give 4 steps and barHeight 20, so the loop draws 5
        // lines at y 160, 121, 81, 41 and 1.
        var numberOfLines = (int)(topValue / StepsOffset);
        var barHeight = canvasSize.Height /  topValue;

        for (var i = 0; i <= numberOfLines; i++)
        {
            var y = canvasSize.Height - i * barHeight * 2 + LineThickness;
            // The bottom line gets one pixel less so it lands on the bottom edge instead of one
            // pixel below it.
            if (i == 0) y--;
            canvas.DrawLine(0, y, canvasSize.Width,  y);
        }

        ClearBrush(canvas);
    }

    private void SetBrush(ICanvas canvas)
    {
        canvas.StrokeColor = GridLineColor;
        canvas.StrokeSize = LineThickness;
        canvas.StrokeDashPattern = _strokeDash;
    }

    /// <summary>
    /// Only the dash pattern is cleared, so later drawers on the same canvas stroke solid lines.
    /// Color and size stay set.
    /// </summary>
    private static void ClearBrush(ICanvas canvas)
    {
        canvas.StrokeDashPattern = [];
    }
}
