namespace Galmeria.Phoenix.CommonUI
{
    using System;
    using System.Collections.Generic;

    // using Galmeria.Phoenix.CommonUI.Controls.Graphs; (dead using, no part holds this namespace)

    using global::OxyPlot;
    using global::OxyPlot.Axes;
    using global::OxyPlot.Series;

    using OxyPlot.Wpf;

    /// <summary>
    /// This is a logarithmic axis with fixed audiogram ticks. It hides its labels and collapses to
    /// zero size when ShowAxis is false.
    /// </summary>
    public class AudiologicalLogAxisImplementation : OxyPlot.Axes.LogarithmicAxis, IAxisConfigurable, IAxisTitleConfigurable, IAxisUnitCalculations
    {
        /// <summary>
        /// Gets or sets a value indicating whether [show axis].
        /// </summary>
        /// <value>
        /// <c>true</c> if [show axis]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowAxis { get; set; }

        /// <summary>
        /// Gets or sets the minimum width.
        /// </summary>
        /// <value>
        /// The minimum width.
        /// </value>
        public double MinWidth { get; set; }

        /// <summary>
        /// Gets or sets the title to labels placement.
        /// </summary>
        /// <value>
        /// The title to labels placement.
        /// </value>
        public TitleToLabelsPlacement TitleToLabelsPlacement { get; set; }

        /// <summary>
        /// Gets or sets the title angle.
        /// </summary>
        /// <value>
        /// The title angle.
        /// </value>
        public double TitleAngle { get; set; }

        /// <summary>
        /// Gets or sets the title horizontal position.
        /// </summary>
        /// <value>
        /// The title horizontal position.
        /// </value>
        public double TitleHorizontalPosition { get; set; }

        /// <summary>
        /// Gets or sets the title vertical position.
        /// </summary>
        /// <value>
        /// The title vertical position.
        /// </value>
        public double TitleVerticalPosition { get; set; }

        /// <summary>
        /// Gets or sets the title horizontal offset.
        /// </summary>
        /// <value>
        /// The title horizontal offset.
        /// </value>
        public double TitleHorizontalOffset { get; set; }

        /// <summary>
        /// Gets or sets the title vertical offset.
        /// </summary>
        /// <value>
        /// The title vertical offset.
        /// </value>
        public double TitleVerticalOffset { get; set; }

        /// <summary>
        /// Gets or sets the title horizontal alignment.
        /// </summary>
        /// <value>
        /// The title horizontal alignment.
        /// </value>
        public HorizontalAlignment TitleHorizontalAlignment { get; set; }

        /// <summary>
        /// Gets or sets the title vertical alignment.
        /// </summary>
        /// <value>
        /// The title vertical alignment.
        /// </value>
        public VerticalAlignment TitleVerticalAlignment { get; set; }

        /// <summary>
        /// The tick positions are fixed and ignore the axis range and step settings. Major ticks
        /// are placed in octave steps from 125 to 8000, and minor ticks sit at the half-octave
        /// points 750, 1500, 3000 and 6000.
        /// </summary>
        public override void GetTickValues(out IList<double> majorLabelValues, out IList<double> majorTickValues, out IList<double> minorTickValues)
        {
            majorTickValues = new List<double> { 125, 250, 500, 1000, 2000, 4000, 8000 };
            // When ShowAxis is false, the tick marks are kept but the label list is empty, so no
            // numbers are drawn.
            majorLabelValues = !ShowAxis ? new List<double>() : new List<double> { 125, 250, 500, 1000, 2000, 4000, 8000 };
            minorTickValues = new List<double> { 750, 1500, 3000, 6000 };
        }

        /// <summary>
        /// Measure the axis.
        /// </summary>
        /// <param name="rc">The render context.</param>
        /// <returns>The measured size.</returns>
        public override OxySize Measure(IRenderContext rc)
        {
            // The base measurement is corrected afterwards, so the title placement and minimum
            // width are applied on top of it.
            return this.CorrectSize(rc, base.Measure(rc));
        }

        /// <summary>
        /// The render.
        /// </summary>
        /// <param name="rc">
        /// The render context.
        /// </param>
        /// <param name="model">
        /// The model.
        /// </param>
        /// <param name="axisLayer">
        /// The axis layer.
        /// </param>
        /// <param name="pass">
        /// The pass.
        /// </param>
        public override void Render(IRenderContext rc, int pass) // OxyPlot 2.0 form (the plot model is this.PlotModel)
        {
            // Rendering goes through the shared renderer, so the custom title position, angle and
            // alignment settings are honoured.
            var axisRenderer = new HorizontalAndVerticalAxisRenderer(rc, this.PlotModel);
            axisRenderer.Render(this, pass);
        }

        /// <summary>
        /// Correct the size of the.
        /// </summary>
        /// <param name="renderContext">The render context.</param>
        /// <param name="size">The measured size.</param>
        /// <returns>The corrected size.</returns>
        public OxySize CorrectSize(IRenderContext renderContext, OxySize size)
        {
            // A hidden axis takes no layout space at all, including its title.
            if (!this.ShowAxis)
            {
                return new OxySize(0, 0);
            }
            return this.CorrectSize(renderContext, size, this.MinWidth, this.ActualFont, this.ActualFontSize, this.ActualFontWeight, this.TitleToLabelsPlacement);
        }

        /// <summary>
        /// The range is counted in octaves. For example, Minimum 125 and Maximum 8000 give log2(64)
        /// = 6. A Minimum of zero or below gives a non-finite result.
        /// </summary>
        public double GetUnitsCount()
        {
            return Math.Log(Maximum / Minimum, 2);
        }
    }
}
