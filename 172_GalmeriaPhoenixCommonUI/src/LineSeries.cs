/*
 * Wraps a line series for WPF binding: dependency properties hold colours, snapping, a highlighted
 * range and highlight flags, and SynchronizeProperties copies them onto the
 * LineSeriesImplementation created in the constructor, which does the drawing. The visible line
 * colour is not set from outside; Stroke, set directly or through StrokeBrush, is merged with the
 * element's Opacity into Color whenever either of them changes. Highlight state is exposed through
 * IHighlightable, and HighlightedChanged is raised when IsHighlighted actually flips. Values
 * without change callbacks, such as SelectedItemsSource or SnapToGrid, reach the implementation
 * series only at the next synchronization.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Wpf;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Subclassed by MarkerSeries, which replaces the implementation series after this constructor
    /// has run.
    /// </summary>
    public class LineSeries : OxyPlot.Wpf.LineSeries, IHighlightable
    {
        /// <summary>
        /// Copied to the implementation series on synchronization, where GetDataPoint uses it to
        /// choose between grid-snapped points and the raw points when finding the nearest point.
        /// </summary>
        public static readonly DependencyProperty SnapToGridProperty = DependencyProperty.Register(
            nameof(SnapToGrid),
            typeof(bool),
            typeof(LineSeries),
            new PropertyMetadata(false));

        /// <summary>
        /// A change recomputes Color through OnStrokeChanged, which throws away the alpha of this
        /// value and uses Opacity instead.
        /// </summary>
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register(
            nameof(Stroke),
            typeof(Color),
            typeof(LineSeries),
            new PropertyMetadata(default(Color), OnStrokeChanged));

        // This and the MarkerStroke and MarkerFill overloads allow this LineSeries and its associated marker to be
        // colored from a brush specified via a StaticResource.
        public static readonly DependencyProperty StrokeBrushProperty = DependencyProperty.Register(
            nameof(StrokeBrush),
            typeof(SolidColorBrush),
            typeof(LineSeries),
            new PropertyMetadata(null, OnStrokeBrushChanged));

        public static readonly DependencyProperty MarkerStrokeBrushProperty = DependencyProperty.Register(
            nameof(MarkerStrokeBrush),
            typeof(SolidColorBrush),
            typeof(LineSeries),
            new PropertyMetadata(null, OnMarkerStrokeBrushChanged));

        public static readonly DependencyProperty MarkerFillBrushProperty = DependencyProperty.Register(
            nameof(MarkerFillBrush),
            typeof(SolidColorBrush),
            typeof(LineSeries),
            new PropertyMetadata(null, OnMarkerFillBrushChanged));

        /// <summary>
        /// Points of the line that are drawn again as the highlighted range, each converted to a
        /// DataPoint during synchronization. There is no change callback, so a new list or edits to
        /// it show up only after the next synchronization.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsSourceProperty = DependencyProperty.Register(
            nameof(SelectedItemsSource),
            typeof(IList<GraphPoint>),
            typeof(LineSeries),
            new PropertyMetadata(null));

        public static readonly DependencyProperty SelectedRangeStrokeThicknessProperty = DependencyProperty.Register(
            nameof(SelectedRangeStrokeThickness),
            typeof(double),
            typeof(LineSeries),
            new PropertyMetadata(0.0d));

        /// <summary>
        /// Before it is passed on, its alpha is replaced by Opacity, the same way the stroke colour
        /// is handled.
        /// </summary>
        public static readonly DependencyProperty SelectedRangeColorProperty = DependencyProperty.Register(
            nameof(SelectedRangeColor),
            typeof(Color),
            typeof(LineSeries),
            new PropertyMetadata(default(Color), OxyPlot.Wpf.Series.AppearanceChanged));

        public static readonly DependencyProperty IsHighlightingEnabledProperty = DependencyProperty.Register(
            nameof(IsHighlightingEnabled),
            typeof(bool),
            typeof(LineSeries),
            new PropertyMetadata(true));

        public static readonly DependencyProperty IsHighlightedProperty = DependencyProperty.Register(
            nameof(IsHighlighted),
            typeof(bool),
            typeof(LineSeries),
            new PropertyMetadata(false, OnIsHighlightedChanged));

        public static readonly DependencyProperty IsDimmedProperty = DependencyProperty.Register(
            nameof(IsDimmed),
            typeof(bool),
            typeof(LineSeries),
            new PropertyMetadata(false));

        public LineSeries()
        {
            // Every later synchronization casts the internal series to this type, so any
            // replacement series must derive from it.
            InternalSeries = new LineSeriesImplementation();
        }

        public bool SnapToGrid
        {
            get { return (bool)GetValue(SnapToGridProperty); }
            set { SetValue(SnapToGridProperty, value); }
        }

        /// <summary>
        /// Hides the base Color and makes its setter private, so UpdateColor is the only writer and
        /// Color stays equal to Stroke with Opacity as its alpha.
        /// </summary>
        public new Color Color
        {
            get { return base.Color; }
            private set { base.Color = value; }
        }

        public Color Stroke
        {
            get { return (Color)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        private static void OnStrokeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LineSeries)d).UpdateColor();
        }

        public SolidColorBrush StrokeBrush
        {
            get { return (SolidColorBrush)GetValue(StrokeBrushProperty); }
            set { SetValue(StrokeBrushProperty, value); }
        }

        private static void OnStrokeBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null brush is ignored, so clearing the brush keeps the last copied colour instead
            // of resetting Stroke.
            if (e.NewValue != null)
            {
                ((LineSeries)d).Stroke = ((SolidColorBrush)e.NewValue).Color;
            }
        }

        public SolidColorBrush MarkerStrokeBrush
        {
            get { return (SolidColorBrush)GetValue(MarkerStrokeBrushProperty); }
            set { SetValue(MarkerStrokeBrushProperty, value); }
        }

        /// <summary>
        /// Follows the same null rule as OnStrokeBrushChanged, but the colour goes straight to the
        /// base MarkerStroke without being merged with Opacity.
        /// </summary>
        private static void OnMarkerStrokeBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                ((LineSeries)d).MarkerStroke = ((SolidColorBrush)e.NewValue).Color;
            }
        }

        public SolidColorBrush MarkerFillBrush
        {
            get { return (SolidColorBrush)GetValue(MarkerFillBrushProperty); }
            set { SetValue(MarkerFillBrushProperty, value); }
        }

        private static void OnMarkerFillBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                ((LineSeries)d).MarkerFill = ((SolidColorBrush)e.NewValue).Color;
            }
        }

        public IList<GraphPoint> SelectedItemsSource
        {
            get { return (IList<GraphPoint>)GetValue(SelectedItemsSourceProperty); }
            set { SetValue(SelectedItemsSourceProperty, value); }
        }

        public double SelectedRangeStrokeThickness
        {
            get { return (double)GetValue(SelectedRangeStrokeThicknessProperty); }
            set { SetValue(SelectedRangeStrokeThicknessProperty, value); }
        }

        public Color SelectedRangeColor
        {
            get { return (Color)GetValue(SelectedRangeColorProperty); }
            set { SetValue(SelectedRangeColorProperty, value); }
        }

        #region IHighlightable

        #region IHighlightable dependency properties

        public bool IsHighlightingEnabled
        {
            get { return (bool)GetValue(IsHighlightingEnabledProperty); }
            set { SetValue(IsHighlightingEnabledProperty, value); }
        }

        public bool IsHighlighted
        {
            get { return (bool)GetValue(IsHighlightedProperty); }
            set { SetValue(IsHighlightedProperty, value); }
        }

        private static void OnIsHighlightedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Raises HighlightedChanged only when the boolean actually flips, and passes the new
            // value.
            if ((bool)e.NewValue != (bool)e.OldValue)
            {
                ((LineSeries)d).OnHighlightedChanged(new EventArgs<bool>((bool)e.NewValue));
            }
        }

        public bool IsDimmed
        {
            get { return (bool)GetValue(IsDimmedProperty); }
            set { SetValue(IsDimmedProperty, value); }
        }

        #endregion

        public event EventHandler<EventArgs<bool>> HighlightedChanged;

        protected virtual void OnHighlightedChanged(EventArgs<bool> e)
        {
            if (HighlightedChanged != null)
            {
                HighlightedChanged(this, e);
            }
        }

        #endregion

        protected override void SynchronizeProperties(OxyPlot.Series.Series series)
        {
            base.SynchronizeProperties(series);

            // Throws InvalidCastException unless the internal series is a
            // LineSeriesImplementation.
            var line = (LineSeriesImplementation)series;
            line.SnapToGrid = SnapToGrid;
            // The range is cleared before it is refilled, so points removed from
            // SelectedItemsSource do not linger. A null source leaves the range empty, and Render
            // then draws no extra line.
            line.SelectedRange.Clear();
            if (SelectedItemsSource != null)
            {
                foreach (GraphPoint graphPoint in SelectedItemsSource)
                {
                    line.SelectedRange.Add((DataPoint)graphPoint);
                }
            }
            line.SelectedRangeStrokeThickness = SelectedRangeStrokeThickness;
            // Example: red with Opacity 0.5 gives alpha Convert.ToByte(127.5) = 128, because the
            // conversion rounds half to even.
            line.SelectedRangeColor = CombineWithOpacity(SelectedRangeColor, Opacity).ToOxyColor();
            line.Opacity = Opacity;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Opacity has no callback of its own here, so its changes are caught in this override
            // to keep Color in step.
            if (e.Property == OpacityProperty)
            {
                UpdateColor();
            }
        }

        private void UpdateColor()
        {
            Color = CombineWithOpacity(Stroke, Opacity);
        }

        private static Color CombineWithOpacity(Color input, double opacity)
        {
            // Only R, G and B of the input are kept, and alpha comes from opacity. Opacity 1 gives
            // 255 and 0 gives 0, while a product that rounds outside 0..255 makes Convert.ToByte
            // throw OverflowException.
            return Color.FromArgb(Convert.ToByte(opacity * 255), input.R, input.G, input.B);
        }
    }
}
