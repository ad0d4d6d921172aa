using OxyPlot.Wpf;
using System.Collections.Generic;
using System.Text;

namespace Galmeria.Phoenix.CommonUI
{
    using System.Globalization;
    using global::OxyPlot;
    using global::OxyPlot.Axes;
    // using Galmeria.Phoenix.CommonUI.Controls.Graphs; (dead using, no part holds this namespace)

    /// <summary>
    /// This is the OxyPlot category axis, with translated labels, optional label hiding and custom
    /// title layout. Unlike the audiological axis, it keeps its measured size when hidden and only
    /// drops its labels.
    /// </summary>
    public class CategoryAxisImplementation : OxyPlot.Axes.CategoryAxis, IAxisConfigurable, IAxisTitleConfigurable
    {
        public string LabelKeyFormatString { get; set; }

        protected override string FormatValueOverride(double x) // OxyPlot 2.0 form (FormatValue is no longer virtual)
        {
            // When LabelKeyFormatString is blank, the base category text is returned unchanged.
            var res = base.FormatValueOverride(x);
            if (!string.IsNullOrWhiteSpace(this.LabelKeyFormatString))
            {
                // The category text is inserted into the key format, using invariant culture, and
                // the resulting key is translated. For example, "Cat_{0}" with "A" looks up
                // "Cat_A".
                res = string.Format(CultureInfo.InvariantCulture, this.LabelKeyFormatString, res).GetString();
            }

            return res;
        }

        public override void GetTickValues(out IList<double> majorLabelValues, out IList<double> majorTickValues, out IList<double> minorTickValues)
        {
            // The base tick positions are kept. Only the labels are dropped when the axis is
            // hidden.
            base.GetTickValues(out majorLabelValues, out majorTickValues, out minorTickValues);
            if (!ShowAxis)
            {
                majorLabelValues = new List<double>();
            }
        }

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
        /// Measure the axis.
        /// </summary>
        /// <param name="rc">The render context.</param>
        /// <returns>The measured size.</returns>
        public override OxySize Measure(IRenderContext rc)
        {
            // The base measurement is corrected afterwards for title placement and minimum width.
            // There is no ShowAxis check here, so a hidden axis still takes up space.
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
            // The shared renderer is used so that the custom title settings are honoured.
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
            return this.CorrectSize(
                renderContext, size, this.MinWidth, this.ActualFont, this.ActualFontSize, this.ActualFontWeight, this.TitleToLabelsPlacement);
        }
    }
}
