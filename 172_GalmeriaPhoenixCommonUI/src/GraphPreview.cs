/*
 * Draws curves given in logical coordinates onto a Canvas. It maps each point into pixel space and
 * wraps each mapped curve in a templated ContentControl. Every dependency property shares one
 * change callback, and a render-size change triggers the same rebuild, so any change discards all
 * children and recreates them from Curves. The rebuild stops with the canvas empty when the
 * measured size is zero, no curves exist, either range spans 1 or less, or a logarithmic axis has
 * a bound at or below zero. Values on logarithmic axes go through the natural log first, then one
 * linear interpolation per axis applies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;


namespace Galmeria.Phoenix.CommonUI
{
    public class GraphPreview : Canvas
    {
        /// <summary>
        /// Logical X value that maps to pixel x 0. The default is 0 for both bounds, so nothing is
        /// drawn until MinXRange and MaxXRange differ by more than 1.
        /// </summary>
        public static readonly DependencyProperty MinXRangeProperty =
            DependencyProperty.Register("MinXRange",
                                        typeof(double),
                                        typeof(GraphPreview),
                                        new PropertyMetadata(0.0, OnChanged));

        public double MinXRange
        {
            get => (double)GetValue(MinXRangeProperty);
            set => SetValue(MinXRangeProperty, value);
        }


        /// <summary>
        /// Logical X value that maps to the full canvas width. It may be below MinXRange, which
        /// mirrors the axis because the interpolation divides by the signed difference.
        /// </summary>
        public static readonly DependencyProperty MaxXRangeProperty =
            DependencyProperty.Register("MaxXRange",
                                        typeof(double),
                                        typeof(GraphPreview),
                                        new PropertyMetadata(0.0, OnChanged));

        public double MaxXRange
        {
            get => (double)GetValue(MaxXRangeProperty);
            set => SetValue(MaxXRangeProperty, value);
        }


        /// <summary>
        /// When true, both X bounds and each point's X go through Math.Log before mapping, so both
        /// bounds must be positive or the rebuild stops.
        /// </summary>
        public static readonly DependencyProperty IsXScaleLogarithmicProperty =
            DependencyProperty.Register("IsXScaleLogarithmic",
                                        typeof(bool),
                                        typeof(GraphPreview),
                                        new PropertyMetadata(false, OnChanged));

        public bool IsXScaleLogarithmic
        {
            get => (bool)GetValue(IsXScaleLogarithmicProperty);
            set => SetValue(IsXScaleLogarithmicProperty, value);
        }


        /// <summary>
        /// Logical Y value that maps to physical y 0.
        /// </summary>
        public static readonly DependencyProperty MinYRangeProperty =
            DependencyProperty.Register("MinYRange",
                                        typeof(double),
                                        typeof(GraphPreview),
                                        new PropertyMetadata(0.0, OnChanged));

        public double MinYRange
        {
            get => (double)GetValue(MinYRangeProperty);
            set => SetValue(MinYRangeProperty, value);
        }



        /// <summary>
        /// Logical Y value that maps to the full canvas height.
        /// </summary>
        public static readonly DependencyProperty MaxYRangeProperty =
            DependencyProperty.Register("MaxYRange",
                                        typeof(double),
                                        typeof(GraphPreview),
                                        new PropertyMetadata(0.0, OnChanged));

        public double MaxYRange
        {
            get => (double)GetValue(MaxYRangeProperty);
            set => SetValue(MaxYRangeProperty, value);
        }


        public static readonly DependencyProperty IsYScaleLogarithmicProperty =
            DependencyProperty.Register("IsYScaleLogarithmic",
                                        typeof(bool),
                                        typeof(GraphPreview),
                                        new PropertyMetadata(false, OnChanged));

        public bool IsYScaleLogarithmic
        {
            get => (bool)GetValue(IsYScaleLogarithmicProperty);
            set => SetValue(IsYScaleLogarithmicProperty, value);
        }


        /// <summary>
        /// Only a new list reference raises the change callback; adding or removing items in the
        /// same list does not rebuild the children.
        /// </summary>
        public static readonly DependencyProperty CurvesProperty =
            DependencyProperty.Register("Curves",
                                        typeof(IList<GraphPreviewCurve>),
                                        typeof(GraphPreview),
                                        new PropertyMetadata(null, OnChanged));

        public IList<GraphPreviewCurve> Curves
        {
            get => (IList<GraphPreviewCurve>)GetValue(CurvesProperty);
            set => SetValue(CurvesProperty, value);
        }


        /// <summary>
        /// Applied to every generated ContentControl, whose content is the pixel-space curve rather
        /// than the logical one.
        /// </summary>
        public static readonly DependencyProperty CurveTemplateProperty =
            DependencyProperty.Register("CurveTemplate",
                                        typeof(DataTemplate),
                                        typeof(GraphPreview),
                                        new PropertyMetadata(null, OnChanged));

        public DataTemplate CurveTemplate
        {
            get => (DataTemplate)GetValue(CurveTemplateProperty);
            set => SetValue(CurveTemplateProperty, value);
        }


        public static readonly DependencyProperty CurveTemplateSelectorProperty =
            DependencyProperty.Register("CurveTemplateSelector",
                                        typeof(DataTemplateSelector),
                                        typeof(GraphPreview),
                                        new PropertyMetadata(null, OnChanged));

        public DataTemplateSelector CurveTemplateSelector
        {
            get => (DataTemplateSelector)GetValue(CurveTemplateSelectorProperty);
            set => SetValue(CurveTemplateSelectorProperty, value);
        }


        public static readonly DependencyProperty AudiogramFormatProperty =
            DependencyProperty.Register("AudiogramFormat",
                                        typeof(string),
                                        typeof(GraphPreview),
                                        new PropertyMetadata(null, OnChanged));

        public string AudiogramFormat
        {
            get => (string)GetValue(AudiogramFormatProperty);
            set => SetValue(AudiogramFormatProperty, value);
        }



        /// <summary>
        /// The cast holds because every property here is registered with GraphPreview as owner.
        /// </summary>
        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => ((GraphPreview)d).UpdateCurves();


        /// <summary>
        /// Pixel coordinates depend on the size, so every resize rebuilds all curves.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            UpdateCurves();
        }


        /// <summary>
        /// Clearing first means every early return leaves an empty canvas rather than stale curves.
        /// </summary>
        private void UpdateCurves()
        {
            Children.Clear();

            // Uses the measured DesiredSize, so property changes made before the first measure
            // draw nothing until a later resize or change.
            if (DesiredSize.Width <= 0)
                return;
            if (DesiredSize.Height <= 0)
                return;
            if (!(Curves?.Count > 0))
                return;
            // Rejects spans of 1 or less, which also prevents division by zero in
            // ToPhysicalValueLinear; for example, 0 to 1 gives |0 - 1| = 1, so the method returns.
            if (Math.Abs(MinXRange - MaxXRange) <= 1)
                return;
            if (Math.Abs(MinYRange - MaxYRange) <= 1)
                return;
            // Math.Log of zero or a negative value yields -infinity or NaN, so the bounds must be
            // positive.
            if (IsXScaleLogarithmic && (MinXRange <= 0 || MaxXRange <= 0))
                return;
            if (IsYScaleLogarithmic && (MinYRange <= 0 || MaxYRange <= 0))
                return;

            foreach (var curve in Curves)
            {
                // A new curve keeps the source Id and holds converted points, leaving the caller's
                // curve unchanged.
                var physicalCurve = new GraphPreviewCurve(curve.Id, ToPhysicalPoints(curve.Points, DesiredSize));

                // Setting both Content and DataContext to the physical curve lets template
                // bindings resolve either way.
                var control = new ContentControl
                              {
                                  DataContext = physicalCurve,
                                  Content = physicalCurve,
                                  ContentTemplate = CurveTemplate,
                                  ContentTemplateSelector = CurveTemplateSelector
                              };

                Children.Add(control);
            }
        }


        /// <summary>
        /// Claims the whole available size; on an axis with an infinite constraint (for example
        /// inside a ScrollViewer or auto-sized cell) it returns the base Canvas size instead.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            // Canvas's own measure reports a zero size, so on an infinite axis DesiredSize becomes
            // 0 and UpdateCurves draws nothing.
            var baseSize = base.MeasureOverride(constraint);

            return new Size(double.IsInfinity(constraint.Width) ? baseSize.Width : constraint.Width,
                            double.IsInfinity(constraint.Height) ? baseSize.Height : constraint.Height);
        }


        /// <summary>
        /// Converts the bounds once, then maps each point. ToList materializes the result so the
        /// query is not re-evaluated later against changed property values. On a log X axis from 10
        /// to 1000 with width 300, a point at 100 gives (ln100 - ln10) * 300 / (ln1000 - ln10) =
        /// 150.
        /// </summary>
        private IEnumerable<Point> ToPhysicalPoints(IList<Point> points, Size physicalSize)
        {
            var minX = IsXScaleLogarithmic ? Math.Log(MinXRange) : MinXRange;
            var maxX = IsXScaleLogarithmic ? Math.Log(MaxXRange) : MaxXRange;
            var minY = IsYScaleLogarithmic ? Math.Log(MinYRange) : MinYRange;
            var maxY = IsYScaleLogarithmic ? Math.Log(MaxYRange) : MaxYRange;

            return points.Select(point =>
                                 {
                                     var physicalPointX = ToPhysicalValueLinear(IsXScaleLogarithmic ? Math.Log(point.X) : point.X,
                                                                                minX,
                                                                                maxX,
                                                                                physicalSize.Width);

                                     var physicalPointY = ToPhysicalValueLinear(IsYScaleLogarithmic ? Math.Log(point.Y) : point.Y,
                                                                                minY,
                                                                                maxY,
                                                                                physicalSize.Height);

                                     return new Point(physicalPointX, physicalPointY);
                                 }).ToList();
        }


        /// <summary>
        /// Maps logicalMinValue to 0 and logicalMaxValue to physicalLength without clamping, so
        /// out-of-range values land outside the canvas. For example, value 25 in range 0 to 100
        /// over 200 pixels gives 25 * 200 / 100 = 50.
        /// </summary>
        private static double ToPhysicalValueLinear(double logicalValue, double logicalMinValue, double logicalMaxValue, double physicalLength)
            => (logicalValue - logicalMinValue) * physicalLength / (logicalMaxValue - logicalMinValue);
    }
}
