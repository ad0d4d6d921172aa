/*
 * Provides a linear axis model that builds its own tick and label values from whole-number steps,
 * can collapse to zero size, and draws through the custom HorizontalAndVerticalAxisRenderer.
 * GetTickValues fills major and minor ticks strictly inside Minimum and Maximum through
 * FillTickValues. It then derives label values from the major ticks or from the Label overrides.
 * Measure defers to CorrectSize, which drops the axis's space when ShowAxis is false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Wpf;

namespace Galmeria.Phoenix.CommonUI
{
    public class LinearAxisImplementation : OxyPlot.Axes.LinearAxis, IAxisConfigurable, IAxisTitleConfigurable, IAxisLabelConfigurable,  IAxisUnitCalculations
    {
        private const int DefaultMajorStep = 20;
        public bool ShowAxis { get; set; }
        public double MinWidth { get; set; }
        public TitleToLabelsPlacement TitleToLabelsPlacement { get; set; }

        public double TitleAngle { get; set; }
        public double TitleHorizontalPosition { get; set; }
        public double TitleVerticalPosition { get; set; }
        public double TitleHorizontalOffset { get; set; }
        public double TitleVerticalOffset { get; set; }
        public HorizontalAlignment TitleHorizontalAlignment { get; set; }
        public VerticalAlignment TitleVerticalAlignment { get; set; }


        public override void GetTickValues(out IList<double> majorLabelValues, out IList<double> majorTickValues, out IList<double> minorTickValues)
        {
            majorTickValues = new List<double>();

            // Falls back to a step of 20 unless MajorStep is a positive number; a fractional
            // MajorStep is truncated, so 0.5 becomes 0 and no major ticks are made.
            var step = DefaultMajorStep;
            if (!double.IsNaN(this.MajorStep) && this.MajorStep > 0)
                step = (int)this.MajorStep;

            FillTickValues(majorTickValues, step);


            majorLabelValues = new List<double>();
            // Labels are produced only for a shown axis with at least one major tick. LabelMinimum
            // and LabelMaximum are truncated to whole numbers, and LabelStep replaces the tick
            // step only when it is at least 1; e.g. ticks 20 to 80 with LabelMinimum 0 and
            // LabelStep 40 give labels 0, 40 and 80.
            if (ShowAxis)
            {
                if (majorTickValues.Any())
                {
                    var minimumValue = majorTickValues.First();
                    if (LabelMinimum is not null && !double.IsNaN(LabelMinimum.Value))
                        minimumValue = (int)LabelMinimum.Value;

                    var maximumValue = majorTickValues.Last();
                    if (LabelMaximum is not null && !double.IsNaN(LabelMaximum.Value))
                        maximumValue = (int)LabelMaximum.Value;

                    if (LabelStep is not null && !double.IsNaN(LabelStep.Value) && LabelStep.Value >= 1)
                        step = (int)LabelStep.Value;

                    for (var value = minimumValue; value <= maximumValue; value += step)
                    {
                        majorLabelValues.Add(value);
                    }
                }
            }

            minorTickValues = new List<double>();
            // Minor ticks need a positive MinorStep, which is also truncated to int.
            if (!double.IsNaN(this.MinorStep) && this.MinorStep > 0)
                FillTickValues(minorTickValues, (int)this.MinorStep);
        }

        public override OxySize Measure(IRenderContext rc)
        {
            var size = base.Measure(rc);
            return CorrectSize(rc, size);
        }

        public OxySize CorrectSize(IRenderContext renderContext, OxySize size)
        {
            // A hidden axis measures as 0 by 0, so it takes no space in the layout.
            if (!ShowAxis)
                return new OxySize(0, 0);

            return AxisExtensions.CorrectSize(this,
                renderContext, size, MinWidth, this.ActualFont, this.ActualFontSize, this.ActualFontWeight, TitleToLabelsPlacement);
        }

        public double? LabelMinimum { get; set; }
        public double? LabelMaximum { get; set; }
        public double? LabelStep { get; set; }

        public override void Render(IRenderContext rc, int pass) // OxyPlot 2.0 form (the plot model is this.PlotModel)
        {
            // A new renderer is built on every pass, so no renderer state carries over between
            // passes.
            var axisRenderer = new HorizontalAndVerticalAxisRenderer(rc, this.PlotModel);

            axisRenderer.Render(this, pass);
        }
        public double GetUnitsCount()
        {
            // Uses the configured Minimum and Maximum, not the actual range after zooming or
            // auto-scaling.
            return this.Maximum - this.Minimum;
        }

        private void FillTickValues(ICollection<double> values, int step)
        {
            if (step <= 0)
                return;

            // Rounds Minimum up and Maximum down to multiples of step and drops a bound that
            // equals the range end, so ticks fall strictly inside the range; e.g. Minimum 0,
            // Maximum 100 and step 20 give 20, 40, 60, 80, while Minimum 5 also gives a first tick
            // of 20.
            var minimum = (int)Math.Ceiling(Minimum / step) * step;
            if (Math.Abs(minimum - Minimum) < double.Epsilon)
                minimum += step;

            var maximum = (int)Math.Floor(Maximum / step) * step;
            if (Math.Abs(maximum - Maximum) < double.Epsilon)
                maximum -= step;

            for (var value = minimum; value <= maximum; value += step)
            {
                values.Add(value);
            }
        }
    }
}
