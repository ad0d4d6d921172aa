/*
 * Draws the vertical axis as StepsAmount + 1 evenly spaced value labels, running from a rounded
 * top value down to zero, and then sizes the layout to fit the widest label. Redraw picks the top
 * value from the largest point value and hands it back through topValue. It calls Draw only when
 * that value or the chart height has changed since the last draw.
 */
using Bindables.Maui;
using Syrora.OneApp.Lib.UI.Core.Enums;
using Syrora.OneApp.Module.HearingFitness.Core.WearingTime.Chart.ChartBase;

namespace Syrora.OneApp.Module.HearingFitness.UI.WearingTime.Chart.ChartBase;

public partial class YAxisDrawer : AxisDrawer
{
    private const int DefaultStepsAmount = 4;
    
    [BindableProperty(typeof(int), DefaultValueField = nameof(DefaultStepsAmount))]
    public static readonly BindableProperty StepsAmountProperty;
    [BindableProperty(typeof(string))]
    public static readonly BindableProperty ValueLabelSuffixProperty;
    
    private int _lastDrawedTopValue;
    private double _lastDrawedHeight;

    public void Redraw(AbsoluteLayout layout, List<RenderPoint> renderPoints, ChartType chartType, DateRangeType dateRangeType, double chartHeight, out int? topValue)
    {
        var isPointMoreThenZero = renderPoints.Exists(x => x.YValue > 0);
        if (renderPoints.Count == 0 || !isPointMoreThenZero)
        {
            topValue = null;
            return;
        }
        
        double maxValue = GetMaxValue(renderPoints, chartType, dateRangeType);

        // This rounds up to the next multiple of StepsAmount strictly above the maximum. With 4
        // steps, a maximum of 10 gives (int)3.5 * 4 = 12, and a maximum of 8 also gives 12.
        topValue = (int)(maxValue / StepsAmount + 1) * StepsAmount;

        // Heights that differ by less than 0.1 count as unchanged.
        if (topValue == _lastDrawedTopValue && Math.Abs(chartHeight - _lastDrawedHeight) < 0.1)
        {
            return;
        }

        Draw(layout, topValue.Value / StepsAmount, chartHeight);

        _lastDrawedTopValue = topValue.Value;
        _lastDrawedHeight = chartHeight;
    }

    /// <summary>
    /// This is virtual, and by default it returns the largest YValue among the points.
    /// </summary>
    protected virtual double GetMaxValue(List<RenderPoint> renderPoints, ChartType chartType, DateRangeType dateRangeType)
    {
        return renderPoints.Max(x => x.YValue);
    }

    private void Draw(AbsoluteLayout layout, int step, double chartHeight)
    {
        foreach (var usedLabel in Labels)
        {
            usedLabel.Opacity = 0;
        }

        // With 4 steps and a step of 3, the labels read 12, 9, 6, 3 and 0, going from the top (y =
        // 0) to the bottom (y = chartHeight).
        for (var i = 0; i <= StepsAmount; i++)
        {
            var label = GetUnusedLabel(layout);

            label.DisableRepositionAxisX();
            label.HorizontalTextAlignment = TextAlignment.Start;
            var yPosition = chartHeight / StepsAmount * i;
            var valueLabel = (StepsAmount - i) * step;
            
            if (i == StepsAmount) // Clip the outline of the chart border
            {
                yPosition -= 1;
            }

            label.SetPosition(0, yPosition);
            
            label.Text = valueLabel + ValueLabelSuffix;
            label.Opacity = 1;
        }
        
        var largestWidth = 0d;
        
        // Every View child of the layout is measured without constraints, hidden labels included,
        // and the widest one sets the layout width.
        foreach (var child in layout.Children)
        {
            if (child is not View view)
            {
                continue;
            }

            view.Measure(double.PositiveInfinity, double.PositiveInfinity);
            
            var width = view.DesiredSize.Width;
            
            if (width > largestWidth)
            {
                largestWidth = width;
            }
        }


        layout.WidthRequest = largestWidth;
        layout.Margin = new Thickness(16, 0, 0, 0);
    }
}
