/*
 * Shrinks an axis's measured size when its title sits Inside the labels, and keeps vertical axes
 * at least minWidth wide. For a vertical axis the width is set to the wider of the widest major
 * tick label and the title; for a horizontal axis the title distance and title height are taken
 * off the height.
 */
namespace Galmeria.Phoenix.CommonUI
{
    using System;
    // using Galmeria.Phoenix.CommonUI.Controls.Graphs; (dead using, no part holds this namespace)

    using global::OxyPlot;
    using global::OxyPlot.Axes;
    using System.Collections.Generic;

    public static class AxisExtensions
    {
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
            // A zero title height, as for empty title text, leaves the size untouched except for
            // the minimum width below.
            if (titleSize.Height > 0 && titleToLabelsPlacement == TitleToLabelsPlacement.Inside)
            {
                if (axis.IsVertical())
                {
                    size = new OxySize(size.Width - axis.AxisTitleDistance, size.Height); // OxySize is immutable in OxyPlot 2.0
                    size = new OxySize(size.Width - titleSize.Height, size.Height);

                    axis.GetTickValues(out IList<double> majorTickValues, out _, out _);
                    OxySize maximumLabelSize = new OxySize();

                    majorTickValues.ForEach(
                        value =>
                            {
                                // Positive values are measured in their negated form, so 500 is
                                // measured as the formatted text of -500, sizing each label as its
                                // negative counterpart.
                                var label = value > 0
                                                ? axis.FormatValue(-value)
                                                : axis.FormatValue(value);
                                var labelSize = renderContext.MeasureText(label, font, fontSize, fontWeight);
                                if (labelSize.Width > maximumLabelSize.Width)
                                {
                                    maximumLabelSize = new OxySize(labelSize.Width, maximumLabelSize.Height);
                                }

                                if (labelSize.Height > maximumLabelSize.Height)
                                {
                                    maximumLabelSize = new OxySize(maximumLabelSize.Width, labelSize.Height);
                                }
                            });

                    // For example, a widest label of 40 and a title width of 55 give a width of
                    // 55.
                    size = new OxySize(Math.Max(maximumLabelSize.Width, titleSize.Width), size.Height);
                }
                else
                {
                    size = new OxySize(size.Width, size.Height - axis.AxisTitleDistance);
                    size = new OxySize(size.Width, size.Height - titleSize.Height);
                }
            }

            if (axis.IsVertical())
            {
                // Applies with or without a title; a width of 20 with minWidth 30 becomes 30.
                size = new OxySize(Math.Max(size.Width, minWidth), size.Height);
            }

            return new OxySize(size.Width, size.Height);
        }
    }
}
