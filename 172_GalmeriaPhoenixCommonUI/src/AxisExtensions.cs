namespace Galmeria.Phoenix.CommonUI
{
    using System;
    using Galmeria.Phoenix.CommonUI.Controls.Graphs;

    using global::OxyPlot;
    using global::OxyPlot.Axes;
    using System.Collections.Generic;

    public static class AxisExtensions
    {
        /// <summary>
        /// The measured size is adjusted for the title placement, and vertical axes are held to a
        /// minimum width. With placement Inside, the title space that the base measurement reserved
        /// is removed.
        /// </summary>
        public static OxySize CorrectSize(
            this Axis axis,
            IRenderContext renderContext,
            OxySize size,
            double minWidth,
            string font,
            double fontSize,
            double fontWeight,
            TitleToLabelsPlacement titleToLabelsPlacement)
        {
            var titleSize = renderContext.MeasureText(axis.ActualTitle, font, fontSize, fontWeight);
            // An empty title measures zero high, so it leaves the size unchanged.
            if (titleSize.Height > 0 && titleToLabelsPlacement == TitleToLabelsPlacement.Inside)
            {
                if (axis.IsVertical())
                {
                    size.Width -= axis.AxisTitleDistance;
                    size.Width -= titleSize.Height;

                    // Only the first output is used. On the audiological axis it receives the
                    // label values, which are empty when ShowAxis is false.
                    axis.GetTickValues(out IList<double> majorTickValues, out _, out _);
                    OxySize maximumLabelSize = new OxySize();

                    majorTickValues.ForEach(
                        value =>
                            {
                                // Positive values are measured with a minus sign added. This makes
                                // the widest possible label text count toward the width.
                                var label = value > 0
                                                ? axis.FormatValue(-value)
                                                : axis.FormatValue(value);
                                var labelSize = renderContext.MeasureText(label, font, fontSize, fontWeight);
                                if (labelSize.Width > maximumLabelSize.Width)
                                {
                                    maximumLabelSize.Width = labelSize.Width;
                                }

                                if (labelSize.Height > maximumLabelSize.Height)
                                {
                                    maximumLabelSize.Height = labelSize.Height;
                                }
                            });

                    // The width becomes whichever is wider: the widest label or the title text.
                    size.Width = Math.Max(maximumLabelSize.Width, titleSize.Width);
                }
                else
                {
                    size.Height -= axis.AxisTitleDistance;
                    size.Height -= titleSize.Height;
                }
            }

            if (axis.IsVertical())
            {
                // The minimum width applies to vertical axes whether or not the title is placed
                // Inside.
                size.Width = Math.Max(size.Width, minWidth);
            }

            return new OxySize(size.Width, size.Height);
        }
    }
}
