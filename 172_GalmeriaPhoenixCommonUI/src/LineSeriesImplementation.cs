using System;
using System.Collections.Generic;
using System.Linq;
using OxyPlot;
using OxyPlot.Axes;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// OxyPlot line series that adds snapping of hit tests to axis ticks, an overlay drawn over a
    /// selected range, and the custom handling of smoothed points.
    /// </summary>
    public class LineSeriesImplementation : OxyPlot.Series.LineSeries, IDataPointProvider
    {
        /// <summary>
        /// Lazily built cache. Null means it must be rebuilt, and UpdateData and Render reset it to
        /// null.
        /// </summary>
        private List<OxyPlot.DataPoint> snappedPoints;

        public double Opacity { get; set; }
        public bool SnapToGrid { get; set; }

        public IList<OxyPlot.DataPoint> SelectedRange { get; } = new List<OxyPlot.DataPoint>();
        public double SelectedRangeStrokeThickness { get; set; }
        public OxyPlot.OxyColor SelectedRangeColor { get; set; }

        public IEnumerable<OxyPlot.DataPoint> SnappedPoints
        {
            get
            {
                if (snappedPoints == null)
                {
                    snappedPoints = new List<OxyPlot.DataPoint>();
                    // Interpolation is done in screen space with the axis transforms that apply
                    // when the cache is first built.
                    var screenPoints = TransformPointsToScreen(ActualPoints);
                    // Major ticks are ignored. Union drops any tick that appears in both the minor
                    // and small sets, and the ticks are sorted ascending before interpolation.
                    XAxis.GetTickValues(out var majorValues, out var minorValues, out var smallValues);
                    minorValues.Union(smallValues).OrderBy(tick => tick).ToList().ForEach(x =>
                    {
                        // The result is mapped back to data space with X rounded to a whole
                        // number. Math.Round rounds half to even, so 2.5 becomes 2. Ticks outside
                        // the data range clamp to the first or last point, so several ticks can
                        // yield the same snapped point.
                        var interpolatedScreenPoint = InterpolateLinear(XAxis.Transform(x), screenPoints);
                        if (interpolatedScreenPoint != null)
                        {
                            snappedPoints.Add(new OxyPlot.DataPoint(
                                Math.Round(XAxis.InverseTransform(interpolatedScreenPoint.Value.X), 0),
                                YAxis.InverseTransform(interpolatedScreenPoint.Value.Y)));
                        }
                    });
                }

                return snappedPoints;
            }
        }

        protected override void UpdateData()
        {
            base.UpdateData();

            // Clears the cache after the base refresh so the next hit test rebuilds snapped points
            // from the new data.
            snappedPoints = null;
        }

        public virtual OxyPlot.DataPoint? GetDataPoint(OxyPlot.ScreenPoint screenPoint)
        {
            // Searches either the tick-aligned points or the raw points. The result is null when
            // nothing is found.
            var result = SnapToGrid
                ? GetNearestPointInternal(SnappedPoints, screenPoint)
                : GetNearestPointInternal(ActualPoints, screenPoint);

            return result?.DataPoint;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Minor Code Smell", "S3884:Change this call to \"Array.Sort\" to avoid silent failures.", Justification = "The smoothed points have to be sorted by X value according to https://github.com/oxyplot/oxyplot/blob/master/Source/OxyPlot/Series/LineSeries/LineSeries.cs.")]
        protected override void ResetSmoothedPoints()
        {
            base.ResetSmoothedPoints();

            if (SmoothedPoints.Count > 0)
            {
                // CubicSplineResampler.CreateEquidistantSpline works well when the series lie along a straight line but
                // presents problems when the series' data point lie on different, often discontinuous, lines (e.g. as
                // it could be the case when there are gaps in them).
                // The equidistant spline fits across the whole data set (absent any data filtering) which only serves
                // to show the curvature across the strait lines - it doesn't do a good job of connecting all three
                // lines smoothly, it connects them discontinuously, reflecting the underlying discontinuous data.
                // This patch is to fix this - we want to lose the equidistant spline but preserve the linear ones.
                // One could question the point of supplying blank gaps if they are basically overridden in this way
                // but this the expected behaviour for now and functionality-wise it doesn't really matter.
                // We could also use "OxyPlot.Series.LineSeries.Smooth" property to disable smoothing altogether (then
                // the equidistant spline wouldn't be calculated at all) but this would result in the lack of
                // smoothing for the regions we want to be smoothed too.

                var minSmoothedX = SmoothedPoints.Min(point => point.X);
                // Points outside the X span of the smoothed points are taken back from
                // ActualPoints unsmoothed.
                var maxSmoothedX = SmoothedPoints.Max(point => point.X);

                // Order is unsmoothed points below the span, then smoothed points, then unsmoothed
                // points above it. Union also drops exact duplicates.
                var merged = // SmoothedPoints has no setter in OxyPlot 2.0: its list is refilled
                    ActualPoints.Where(point => point.X < minSmoothedX)
                    .Union(SmoothedPoints)
                    .Union(ActualPoints.Where(point => point.X > maxSmoothedX))
                        .ToList();
                SmoothedPoints.Clear(); SmoothedPoints.AddRange(merged);
            }
            else
            {
                // Nothing was smoothed - just preserve the linear points.
                SmoothedPoints.Clear(); SmoothedPoints.AddRange(ActualPoints);
            }
        }

        public override void Render(OxyPlot.IRenderContext rc) // OxyPlot 2.0 form
        {
            // A zoom or pan renders with new axis transforms and ticks without updating the data,
            // so the snapped points are rebuilt for the grid now shown.
            snappedPoints = null;

            base.Render(rc);

            // Drawn after the base line so the selected range sits on top. Nothing is drawn for an
            // empty range or a zero thickness.
            if (SelectedRange != null && SelectedRange.Count > 0 && SelectedRangeStrokeThickness > 0.0d)
            {
                var rect = GetClippingRect();
                var pointsToRender = TransformPointsToScreen(SelectedRange);
                // The minimum segment length is squared because the value is passed as a squared
                // distance.
                var minDistSquared = MinimumSegmentLength * MinimumSegmentLength;
                rc.DrawClippedLine(
                                   rect,
                                   pointsToRender,
                                   minDistSquared,
                                   SelectedRangeColor,
                                   SelectedRangeStrokeThickness,
                                   Array.Empty<double>(),
                                   LineJoin,
                                   false); // OxyPlot 2.0 form (aliased)
            }
        }

        private IList<OxyPlot.ScreenPoint> TransformPointsToScreen(IList<OxyPlot.DataPoint> dataPoints)
        {
            int pointCount = dataPoints.Count;
            var screenPoints = new OxyPlot.ScreenPoint[pointCount];
            for (int index = 0; index < pointCount; index++)
            {
                screenPoints[index] = XAxis.Transform(dataPoints[index].X, dataPoints[index].Y, YAxis);
            }

            return screenPoints;
        }

        /// <summary>
        /// Binary search, so points must be sorted ascending by X. Returns null for an empty list
        /// and clamps to the end points outside the range.
        /// </summary>
        private static OxyPlot.ScreenPoint? InterpolateLinear(double x, IList<OxyPlot.ScreenPoint> points)
        {
            var lastIndex = points.Count - 1;
            if (lastIndex < 0)
            {
                return null;
            }

            var last = points[lastIndex];
            if (x >= last.X)
            {
                // after last data point, return last y value
                return new OxyPlot.ScreenPoint(last.X, last.Y);
            }

            var first = points[0];
            if (x <= first.X)
            {
                // before first data point, return first y value
                return new OxyPlot.ScreenPoint(first.X, first.Y);
            }

            // Find two points and interpolate between two y values...

            var indexOfFirstBoundPoint = 0;
            var indexOfSecondBoundPoint = lastIndex;
            while (indexOfSecondBoundPoint - indexOfFirstBoundPoint > 1)
            {
                // bisect interval and determine which bounding point new x value is found on
                int midIndex = (indexOfFirstBoundPoint + indexOfSecondBoundPoint) >> 1;
                var midX = points[midIndex].X;
                // A near-exact X match returns the existing point rather than interpolating.
                if (Math.Abs(midX - x) < double.Epsilon)
                {
                    // The imaginary interpolated point is already there, neat.
                    return new OxyPlot.ScreenPoint(midX, points[midIndex].Y);
                }

                if (midX < x)
                {
                    indexOfFirstBoundPoint = midIndex;
                }
                else
                {
                    indexOfSecondBoundPoint = midIndex;
                }
            }

            // Linearly interpolate between bounding points to find the imaginary one which would be there.
            first = points[indexOfFirstBoundPoint];
            last = points[indexOfSecondBoundPoint];
            // Example: first (10, 100), last (20, 50), x 14 gives ratio 0.4 and Y 80.
            var ratio = (x - first.X) / (last.X - first.X);
            var interpolatedY = first.Y + ratio * (last.Y - first.Y);
            return new OxyPlot.ScreenPoint(x, interpolatedY);
        }
    }
}
