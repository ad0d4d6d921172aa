/*
 * Extends the line series with markers drawn at chosen points, optional ghost markers and
 * pluggable marker drawing. The constructor replaces the base's internal series with a
 * MarkerSeriesImplementation bound to this object and listens for its nearest-marker changes, each
 * of which triggers a visual refresh. On each synchronization the base copies the line settings
 * first, and then this class copies the marker points, styles, drawers and highlight state across.
 * Only DisplayMarkers and GhostMarkersDisplayMode are wired to OxyPlot's appearance-changed
 * callback; the other marker properties take effect at the next synchronization.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using OxyPlot.Wpf;
using OxyPlot;

namespace Galmeria.Phoenix.CommonUI
{
    public class MarkerSeries : LineSeries
    {
        public static readonly DependencyProperty DisplayMarkersProperty = DependencyProperty.Register(
            nameof(DisplayMarkers),
            typeof(bool),
            typeof(MarkerSeries),
            new FrameworkPropertyMetadata(true, OxyPlot.Wpf.Series.AppearanceChanged));

        public static readonly DependencyProperty MarkerStyleProperty = DependencyProperty.Register(
            nameof(MarkerStyle),
            typeof(System.Windows.Style),
            typeof(MarkerSeries));

        public static readonly DependencyProperty MarkerPointsProperty = DependencyProperty.Register(
            nameof(MarkerPoints),
            typeof(IList<GraphPoint>),
            typeof(MarkerSeries));

        /// <summary>
        /// Starts as Never, so ghost markers stay off until a mode is set.
        /// </summary>
        public static readonly DependencyProperty GhostMarkersDisplayModeProperty = DependencyProperty.Register(
            nameof(GhostMarkersDisplayMode),
            typeof(GhostMarkersDisplayMode),
            typeof(MarkerSeries),
            new FrameworkPropertyMetadata(GhostMarkersDisplayMode.Never, OxyPlot.Wpf.Series.AppearanceChanged));

        public static readonly DependencyProperty GhostMarkerStyleProperty = DependencyProperty.Register(
            nameof(GhostMarkerStyle),
            typeof(System.Windows.Style),
            typeof(MarkerSeries));

        public static readonly DependencyProperty CustomMarkerDrawerProperty = DependencyProperty.Register(
            nameof(CustomMarkerDrawer),
            typeof(ICustomMarkerDrawer),
            typeof(MarkerSeries),
            new PropertyMetadata(null));

        public static readonly DependencyProperty CustomMarkerPostProcessorProperty = DependencyProperty.Register(
            nameof(CustomMarkerPostProcessor),
            typeof(ICustomMarkerPostProcessor),
            typeof(MarkerSeries),
            new PropertyMetadata(null));

        public MarkerSeries()
        {
            // The base constructor has already assigned a LineSeriesImplementation, and this one
            // replaces it. Because the base synchronization casts to LineSeriesImplementation,
            // this type has to derive from it.
            var internalSeries = new MarkerSeriesImplementation(this);
            // Nearest-marker changes go to OnNearestMarkerChanged, which only asks for a redraw.
            internalSeries.NearestMarkerChanged += OnNearestMarkerChanged;
            InternalSeries = internalSeries;
        }

        public bool DisplayMarkers
        {
            get { return (bool)GetValue(DisplayMarkersProperty); }
            set { SetValue(DisplayMarkersProperty, value); }
        }

        public System.Windows.Style MarkerStyle
        {
            get { return (System.Windows.Style)GetValue(MarkerStyleProperty); }
            set { SetValue(MarkerStyleProperty, value); }
        }

        public IList<GraphPoint> MarkerPoints
        {
            get { return (IList<GraphPoint>)GetValue(MarkerPointsProperty); }
            set { SetValue(MarkerPointsProperty, value); }
        }

        public GhostMarkersDisplayMode GhostMarkersDisplayMode
        {
            get { return (GhostMarkersDisplayMode)GetValue(GhostMarkersDisplayModeProperty); }
            set { SetValue(GhostMarkersDisplayModeProperty, value); }
        }

        public System.Windows.Style GhostMarkerStyle
        {
            get { return (System.Windows.Style)GetValue(GhostMarkerStyleProperty); }
            set { SetValue(GhostMarkerStyleProperty, value); }
        }

        public ICustomMarkerDrawer CustomMarkerDrawer
        {
            get { return (ICustomMarkerDrawer)GetValue(CustomMarkerDrawerProperty); }
            set { SetValue(CustomMarkerDrawerProperty, value); }
        }

        public ICustomMarkerPostProcessor CustomMarkerPostProcessor
        {
            get { return (ICustomMarkerPostProcessor)GetValue(CustomMarkerPostProcessorProperty); }
            set { SetValue(CustomMarkerPostProcessorProperty, value); }
        }

        protected override void SynchronizeProperties(OxyPlot.Series.Series series)
        {
            // Runs the line synchronization first, which also throws InvalidCastException if the
            // internal series is not a LineSeriesImplementation.
            base.SynchronizeProperties(series);

            var markerSeries = (MarkerSeriesImplementation)series;
            // Cleared and then refilled from MarkerPoints on every pass, so removals show up and a
            // null list leaves no marker points.
            markerSeries.MarkerPoints.Clear();
            if (MarkerPoints != null)
            {
                foreach (GraphPoint point in MarkerPoints)
                {
                    markerSeries.MarkerPoints.Add(point);
                }
            }
            markerSeries.MarkerStyle = MarkerStyle;
            markerSeries.DisplayMarkers = DisplayMarkers;
            markerSeries.CustomMarkerDrawer = CustomMarkerDrawer;
            markerSeries.CustomMarkerPostProcessor = CustomMarkerPostProcessor;
            // IsHighlighted is copied here too, so the implementation sees the highlight state as
            // of this synchronization, not at the moment it flipped.
            markerSeries.IsHighlighted = IsHighlighted;
            markerSeries.GhostMarkersDisplayMode = GhostMarkersDisplayMode;
            markerSeries.GhostMarkerStyle = GhostMarkerStyle;
        }

        private void OnNearestMarkerChanged(object sender, EventArgs e)
        {
            // The event arguments are not inspected; any nearest-marker change simply asks for a
            // refresh through the inherited OnVisualChanged.
            OnVisualChanged();
        }
    }
}
