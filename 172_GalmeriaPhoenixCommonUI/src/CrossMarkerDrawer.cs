/*
 * Builds a cross-shaped marker sized from the series' Y axis, taking colours, stroke thickness and
 * opacity from the series.
 */
using System;
using System.Windows;
using System.Windows.Media;
using OxyPlot;
using OxyPlot.Wpf;

namespace Galmeria.Phoenix.CommonUI
{
    public class CrossMarkerDrawer : ICustomMarkerDrawer
    {
        public int YMargin { get; set; }
        public double CrossMinHeight { get; set; }
        public int CrossXRadius { get; set; } = 3;
        public int SegmentSize { get; set; } = 3;
        public double SegmentScaleFactor { get; set; } = double.NaN;
        public double RadiusXScaleFactor { get; set; } = double.NaN;

        public MarkerDrawing CreateMarker(MarkerSeriesImplementation series)
        {
            // The cross height is the pixel span of 2 × YMargin data units at the top of the Y
            // axis, and it never falls below CrossMinHeight.
            ScreenPoint upLeft = series.XAxis.Transform(series.XAxis.Minimum, series.YAxis.Maximum, series.YAxis);
            ScreenPoint downLeft = series.XAxis.Transform(series.XAxis.Minimum, series.YAxis.Maximum - 2 * YMargin, series.YAxis);
            var crossHeight = Math.Abs(upLeft.Y - downLeft.Y);
            crossHeight = Math.Max(CrossMinHeight, crossHeight);
            // A NaN scale factor keeps the fixed size; otherwise the size scales with the height
            // but never drops below the fixed value, e.g. height 20 and RadiusXScaleFactor 0.25
            // give max(3, 5) = 5.
            var crossXRadius = double.IsNaN(RadiusXScaleFactor) ? CrossXRadius : Math.Max(CrossXRadius, crossHeight * RadiusXScaleFactor);
            var segmentSize = double.IsNaN(SegmentScaleFactor) ? SegmentSize : Math.Max(SegmentSize, crossHeight * SegmentScaleFactor);

            var cross = new CrossShape
            {
                Stroke = series.MarkerStroke.ToBrush(),
                Fill = series.MarkerFill.ToBrush(),
                StrokeThickness = series.MarkerStrokeThickness,
                RadiusX = crossXRadius,
                RadiusY = crossHeight / 2,
                SegmentSize = segmentSize,
                StrokeLineJoin = PenLineJoin.Round,
                Opacity = series.Opacity,
            };

            // The drawing is offset by half the segment size to the right and up, e.g. (1.5, -1.5)
            // with the default size of 3.
            var xCenter = segmentSize / 2;
            var positionDelta = new Point(xCenter, -xCenter);
            return new MarkerDrawing(cross, positionDelta);
        }
    }
}
