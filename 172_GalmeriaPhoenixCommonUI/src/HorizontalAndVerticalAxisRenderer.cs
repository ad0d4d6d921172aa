/*
 * Renders horizontal and vertical axes with configurable title placement and custom drawing of
 * major ticks, gridlines and labels. GetAxisTitlePositionAndAlignment changes behaviour only for
 * axes that implement IAxisTitleConfigurable. For those, it places the title between the outer
 * title position and the tick labels, using fractions and pixel offsets taken from that interface.
 * RenderMajorItems replaces the base drawing of major items. It gathers gridline and tick
 * segments, draws labels, the zero line, extra gridlines and the axis line as it goes, and then
 * draws the gathered segments in two batched calls. GetRotatedAlignments maps alignments under
 * rotation for both titles and labels.
 */
using System;
using System.Collections.Generic;
using OxyPlot;
using OxyPlot.Axes;
using System.Windows.Controls;
using OxyPlot.Series;
using System.Collections.Concurrent;
using System.Reflection;

namespace Galmeria.Phoenix.CommonUI
{
    public class HorizontalAndVerticalAxisRenderer : OxyPlot.Axes.HorizontalAndVerticalAxisRenderer
    {
        public HorizontalAndVerticalAxisRenderer(IRenderContext renderContext, PlotModel plot)
            : base(renderContext, plot)
        {
        }
        protected override ScreenPoint GetAxisTitlePositionAndAlignment(Axis axis, double titlePosition, ref double angle, ref HorizontalAlignment halign, ref VerticalAlignment valign)
        {
            // Axes without the interface keep the base placement unchanged.
            if (!(axis is IAxisTitleConfigurable configurable))
                return base.GetAxisTitlePositionAndAlignment(axis, titlePosition, ref angle, ref halign, ref valign);


            // The configured angle is written back through the ref parameter, so the caller draws
            // the title at that angle.
            angle = configurable.TitleAngle;

            // Reads the non-public PositionTierSize through reflection, so this depends on that
            // member existing on the axis type at run time; subtracting AxisTierDistance leaves
            // the tier size without its spacing.
            var tierLevelOffset = (double)axis.GetType()
                .GetProperty("PositionTierSize", BindingFlags.Instance | BindingFlags.NonPublic!)!
                .GetValue(axis)! - this.Plot.AxisTierDistance;

            double tickPosition = 0;
            // tickPosition starts from titlePosition moved toward the plot by the tier offset:
            // plus for Left and Top, minus for Right and Bottom.
            switch (axis.Position)
            {
                case AxisPosition.Left:
                    tickPosition = titlePosition + tierLevelOffset + 0;
                    break;
                case AxisPosition.Right:
                    tickPosition = titlePosition - tierLevelOffset;
                    break;
                case AxisPosition.Top:
                    tickPosition = titlePosition + tierLevelOffset;
                    break;
                case AxisPosition.Bottom:
                    tickPosition = titlePosition - tierLevelOffset;
                    break;
            }

            // An axis drawn at the zero crossing puts its ticks where the other default axis has
            // the value 0, overriding the tier-based position.
            if (axis.PositionAtZeroCrossing)
            {
                if (axis.IsHorizontal())
                {
                    tickPosition = this.Plot.DefaultYAxis.Transform(0);
                }
                else
                {
                    tickPosition = this.Plot.DefaultXAxis.Transform(0);
                }
            }

            // Moves the position by the tick end offset from GetTickPositions, the same offset
            // that RenderMajorItems places labels from.
            tickPosition += GetTickCorrection(axis);

            double x = 0, y = 0;
            // Across the axis, the title lies between titlePosition and the label side of the
            // ticks (offset by AxisTickToLabelDistance), chosen by TitleHorizontalPosition for
            // vertical axes or TitleVerticalPosition for horizontal ones; along the axis it lies
            // between ScreenMin and ScreenMax, chosen by the other fraction.
            switch (axis.Position)
            {
                case AxisPosition.Left:
                    x = Lerp(titlePosition, tickPosition - axis.AxisTickToLabelDistance, configurable.TitleHorizontalPosition);
                    y = Lerp(axis.ScreenMax.Y, axis.ScreenMin.Y, configurable.TitleVerticalPosition);
                    break;
                case AxisPosition.Right:
                    x = Lerp(tickPosition + axis.AxisTickToLabelDistance, titlePosition, configurable.TitleHorizontalPosition);
                    y = Lerp(axis.ScreenMax.Y, axis.ScreenMin.Y, configurable.TitleVerticalPosition);
                    break;
                case AxisPosition.Top:
                    x = Lerp(axis.ScreenMin.X, axis.ScreenMax.X, configurable.TitleHorizontalPosition);
                    y = Lerp(tickPosition - axis.AxisTickToLabelDistance, titlePosition, configurable.TitleVerticalPosition);
                    break;
                case AxisPosition.Bottom:
                    x = Lerp(axis.ScreenMin.X, axis.ScreenMax.X, configurable.TitleHorizontalPosition);
                    y = Lerp(titlePosition, tickPosition + axis.AxisTickToLabelDistance, configurable.TitleVerticalPosition);
                    break;
            }

            // Pixel offsets are applied after Lerp, so they shift the title by a fixed amount
            // regardless of axis length.
            x += configurable.TitleHorizontalOffset;
            y += configurable.TitleVerticalOffset;

            var position = new ScreenPoint(x, y);

            var aligh = configurable.TitleHorizontalAlignment;
            var valgn = configurable.TitleVerticalAlignment;
            // Turns the configured alignments into alignments for the rotated title, using the
            // angle set above.
            GetRotatedAlignments(angle, aligh, valgn, out halign, out valign);

            return position;
        }

        protected override void RenderMajorItems(Axis axis, double axisPosition, double titlePosition, bool drawAxisLine) // OxyPlot 2.0 form; the axis line is drawn as before
        {
            // Values within a thousandth of the minor step past either end still count as inside
            // the range, which absorbs small drift in the tick values; e.g. a minor step of 5
            // gives a tolerance of 0.005.
            double tolerance = axis.ActualMinorStep * 0.001;
            double minimum = axis.ActualMinimum;
            double maximum = axis.ActualMaximum;

            double left = base.Plot.PlotArea.Left;
            double right = base.Plot.PlotArea.Right;
            double top = base.Plot.PlotArea.Top;
            double bottom = base.Plot.PlotArea.Bottom;
            bool isHorizontal = axis.IsHorizontal();
            var gridlineSegments = new List<ScreenPoint>();
            var tickSegments = new List<ScreenPoint>();
            // tickStart and tickEnd are offsets from axisPosition across the axis; they are
            // computed once for all ticks and reused for label placement.
            GetTickPositions(axis, axis.TickStyle, axis.MajorTickSize, axis.Position, out double tickStart, out double tickEnd);

            foreach (double tickValue in base.MajorTickValues)
            {
                bool outOfRange = tickValue < minimum - tolerance || tickValue > maximum + tolerance;
                // On an axis placed at the zero crossing, the tick at 0 is left out, and the zero
                // line drawn later marks that spot when ZeroPen is set.
                bool hiddenAtZero = axis.PositionAtZeroCrossing && Math.Abs(tickValue) < tolerance;
                if (outOfRange || hiddenAtZero)
                {
                    continue;
                }

                double tickScreenPosition = axis.Transform(tickValue);
                if (isHorizontal)
                {
                    // A tick within half a pixel of a plot edge is moved onto that edge, so edge
                    // gridlines line up with the plot border.
                    SnapTo(left, ref tickScreenPosition, 0.5);
                    SnapTo(right, ref tickScreenPosition, 0.5);
                }
                else
                {
                    SnapTo(top, ref tickScreenPosition, 0.5);
                    SnapTo(bottom, ref tickScreenPosition, 0.5);
                }

                // Segments are collected as start/end pairs and drawn later in one
                // DrawLineSegments call per pen.
                if (base.MajorPen is not null)
                {
                    if (isHorizontal)
                    {
                        gridlineSegments.Add(new ScreenPoint(tickScreenPosition, top));
                        gridlineSegments.Add(new ScreenPoint(tickScreenPosition, bottom));
                    }
                    else
                    {
                        // Horizontal gridlines start at the left edge rounded up to a whole pixel.
                        gridlineSegments.Add(new ScreenPoint(Math.Ceiling(left), tickScreenPosition));
                        gridlineSegments.Add(new ScreenPoint(right, tickScreenPosition));
                    }
                }

                // Ticks are skipped for TickStyle.None or a non-positive MajorTickSize.
                bool drawTick = axis.TickStyle != OxyPlot.Axes.TickStyle.None && axis.MajorTickSize > 0.0;
                if (drawTick)
                {
                    if (isHorizontal)
                    {
                        tickSegments.Add(new ScreenPoint(tickScreenPosition, axisPosition + tickStart));
                        tickSegments.Add(new ScreenPoint(tickScreenPosition, axisPosition + tickEnd));
                    }
                    else
                    {
                        tickSegments.Add(new ScreenPoint(axisPosition + tickStart, tickScreenPosition));
                        tickSegments.Add(new ScreenPoint(axisPosition + tickEnd, tickScreenPosition));
                    }
                }
            }

            // Labels come from MajorLabelValues, separately from the tick values, and are filtered
            // and snapped the same way as the ticks.
            foreach (double labelValue in base.MajorLabelValues)
            {
                bool outOfRange = labelValue < minimum - tolerance || labelValue > maximum + tolerance;
                bool hiddenAtZero = axis.PositionAtZeroCrossing && Math.Abs(labelValue) < tolerance;
                if (outOfRange || hiddenAtZero)
                {
                    continue;
                }

                double labelScreenPosition = axis.Transform(labelValue);
                if (isHorizontal)
                {
                    SnapTo(left, ref labelScreenPosition, 0.5);
                    SnapTo(right, ref labelScreenPosition, 0.5);
                }
                else
                {
                    SnapTo(top, ref labelScreenPosition, 0.5);
                    SnapTo(bottom, ref labelScreenPosition, 0.5);
                }

                ScreenPoint labelPoint = default;
                HorizontalAlignment labelHorizontalAlignment = HorizontalAlignment.Right;
                VerticalAlignment labelVerticalAlignment = VerticalAlignment.Middle;
                // Each label sits AxisTickToLabelDistance beyond the tick end, on the side away
                // from the plot, with a base alignment facing the axis (e.g. Right/Middle on a
                // Left axis) that is then turned by the axis angle.
                switch (axis.Position)
                {
                    case AxisPosition.Left:
                        labelPoint = new ScreenPoint(axisPosition + tickEnd - axis.AxisTickToLabelDistance, labelScreenPosition);
                        GetRotatedAlignments(axis.Angle, HorizontalAlignment.Right, VerticalAlignment.Middle, out labelHorizontalAlignment, out labelVerticalAlignment);
                        break;
                    case AxisPosition.Right:
                        labelPoint = new ScreenPoint(axisPosition + tickEnd + axis.AxisTickToLabelDistance, labelScreenPosition);
                        GetRotatedAlignments(axis.Angle, HorizontalAlignment.Left, VerticalAlignment.Middle, out labelHorizontalAlignment, out labelVerticalAlignment);
                        break;
                    case AxisPosition.Top:
                        labelPoint = new ScreenPoint(labelScreenPosition, axisPosition + tickEnd - axis.AxisTickToLabelDistance);
                        GetRotatedAlignments(axis.Angle, HorizontalAlignment.Center, VerticalAlignment.Bottom, out labelHorizontalAlignment, out labelVerticalAlignment);
                        break;
                    case AxisPosition.Bottom:
                        labelPoint = new ScreenPoint(labelScreenPosition, axisPosition + tickEnd + axis.AxisTickToLabelDistance);
                        GetRotatedAlignments(axis.Angle, HorizontalAlignment.Center, VerticalAlignment.Top, out labelHorizontalAlignment, out labelVerticalAlignment);
                        break;
                }

                string labelText = axis.FormatValue(labelValue);

                // Labels are drawn in the axis text colour.
                this.RenderContext.DrawMathText(labelPoint, labelText, axis.TextColor.GetActualColor(this.Plot.TextColor), axis.Font, axis.FontSize, axis.FontWeight, axis.Angle, labelHorizontalAlignment, labelVerticalAlignment);
            }

            // Stands in for the skipped zero tick with a line across the whole plot area.
            if (axis.PositionAtZeroCrossing && base.ZeroPen != null)
            {
                double zeroPosition = axis.Transform(0.0);
                if (isHorizontal)
                {
                    this.RenderContext.DrawLine(zeroPosition, top, zeroPosition, bottom, base.ZeroPen);
                }
                else
                {
                    this.RenderContext.DrawLine(left, zeroPosition, right, zeroPosition, base.ZeroPen);
                }
            }

            if (axis.ExtraGridlines != null && base.ExtraPen != null)
            {
                foreach (double gridlineValue in axis.ExtraGridlines)
                {
                    // Extra gridlines outside the axis range are skipped, and the tick tolerance
                    // is not applied to them.
                    if (!IsWithin(gridlineValue, minimum, maximum))
                    {
                        continue;
                    }

                    double gridlinePosition = axis.Transform(gridlineValue);
                    if (isHorizontal)
                    {
                        this.RenderContext.DrawLine(gridlinePosition, top, gridlinePosition, bottom, base.ExtraPen);
                    }
                    else
                    {
                        this.RenderContext.DrawLine(left, gridlinePosition, right, gridlinePosition, base.ExtraPen);
                    }
                }
            }

            // The axis line spans the transformed minimum to maximum at axisPosition.
            if (isHorizontal)
            {
                this.RenderContext.DrawLine(axis.Transform(minimum), axisPosition, axis.Transform(maximum), axisPosition, base.AxislinePen);
            }
            else
            {
                this.RenderContext.DrawLine(axisPosition, axis.Transform(minimum), axisPosition, axis.Transform(maximum), base.AxislinePen);
            }

            // The batched gridlines are drawn last, followed by the ticks, so both paint over the
            // labels, zero line, extra gridlines and axis line.
            if (base.MajorPen != null)
            {
                this.RenderContext.DrawLineSegments(gridlineSegments, base.MajorPen);
            }

            if (base.MajorTickPen != null)
            {
                this.RenderContext.DrawLineSegments(tickSegments, base.MajorTickPen);
            }
        }

        /// <summary>
        /// Returns only the tick end offset, computed the same way as in RenderMajorItems.
        /// </summary>
        private double GetTickCorrection(Axis axis)
        {
            GetTickPositions(axis, axis.TickStyle, axis.MajorTickSize, axis.Position, out var start, out var end);
            return end;
        }
        public override void Render(Axis axis, int pass)
        {
            base.Render(axis, pass);
        }

        /// <summary>
        /// OxyPlot 1.x renderer helper that 2.0 dropped (written from its callers): the alignments of a
        /// text box turned by the given angle, seen from the text's own axes (snapped to quarter turns).
        /// </summary>
        protected static void GetRotatedAlignments(double boxAngle, HorizontalAlignment boxHorizontalAlignment, VerticalAlignment boxVerticalAlignment, out HorizontalAlignment textHorizontalAlignment, out VerticalAlignment textVerticalAlignment)
        {
            // Normalizes the angle to [0, 360); e.g. -90 becomes 270. Angles below 45 or from 315
            // up pass the alignments through unchanged.
            var angle = ((boxAngle % 360) + 360) % 360;
            textHorizontalAlignment = boxHorizontalAlignment;
            textVerticalAlignment = boxVerticalAlignment;
            // The swaps rely on both OxyPlot alignment enums encoding start, centre and end as -1,
            // 0 and 1, so negating a value reverses a side. Example: 90 degrees with Right/Middle
            // gives horizontal Center (from Middle, 0) and vertical Top (negated Right, -1).
            if (angle >= 45 && angle < 135)
            {
                textHorizontalAlignment = (HorizontalAlignment)(int)boxVerticalAlignment;
                textVerticalAlignment = (VerticalAlignment)(-(int)boxHorizontalAlignment);
            }
            else if (angle >= 135 && angle < 225)
            {
                // A half turn flips both sides; e.g. Left/Top becomes Right/Bottom.
                textHorizontalAlignment = (HorizontalAlignment)(-(int)boxHorizontalAlignment);
                textVerticalAlignment = (VerticalAlignment)(-(int)boxVerticalAlignment);
            }
            else if (angle >= 225 && angle < 315)
            {
                // A three-quarter turn swaps the axes the other way; e.g. Right/Middle becomes
                // Center/Bottom.
                textHorizontalAlignment = (HorizontalAlignment)(-(int)boxVerticalAlignment);
                textVerticalAlignment = (VerticalAlignment)(int)boxHorizontalAlignment;
            }
        }
    }


}
