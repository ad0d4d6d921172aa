namespace Galmeria.Phoenix.CommonUI;

using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

/// <summary>
/// Line series that draws styled markers at MarkerPoints after the line itself and, depending on
/// GhostMarkersDisplayMode, faint ghost markers at other points.
/// </summary>
public class MarkerSeriesImplementation : LineSeriesImplementation
{
    private readonly MarkerSeries owner;

    private DataPoint? nearestMarker;

    public MarkerSeriesImplementation(MarkerSeries markerSeries)
    {
        this.owner = markerSeries;
    }

    /// <summary>
    /// Gets the nearest marker.
    /// </summary>
    protected DataPoint? NearestMarker
    {
        get
        {
            return this.nearestMarker;
        }

        set
        {
            // Only a real change raises NearestMarkerChanged, so repeated hit tests over the same
            // point don't trigger redundant handling.
            if (this.nearestMarker.IsDifferentThan(value))
            {
                this.nearestMarker = value;
                this.NearestMarkerChanged(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Gets or sets MarkerPoints.
    /// </summary>
    public IList<GraphPoint> MarkerPoints { get; } = new List<GraphPoint>();

    /// <summary>
    /// Gets or sets MarkerStyle.
    /// </summary>
    public Style? MarkerStyle { get; internal set; }

    /// <summary>
    /// Gets or sets a value indicating whether DisplayMarkers.
    /// </summary>
    public bool DisplayMarkers { get; internal set; }

    /// <summary>
    /// Gets or sets a value indicating whether IsHighlighted.
    /// </summary>
    public bool IsHighlighted { get; internal set; }

    /// <summary>
    /// Gets or sets GhostMarkersDisplayMode.
    /// </summary>
    public GhostMarkersDisplayMode GhostMarkersDisplayMode { get; internal set; }

    /// <summary>
    /// Gets or sets GhostMarkerStyle.
    /// </summary>
    public Style? GhostMarkerStyle { get; internal set; }

    /// <summary>
    /// Gets or sets CustomMarkerDrawer.
    /// </summary>
    public ICustomMarkerDrawer? CustomMarkerDrawer { get; internal set; }

    /// <summary>
    /// Gets or sets CustomMarkerPostProcessor.
    /// </summary>
    public ICustomMarkerPostProcessor? CustomMarkerPostProcessor { get; internal set; }

    /// <summary>
    /// Nearest marker changed event handler.
    /// </summary>
    public event EventHandler NearestMarkerChanged = (a, b) =>
    {
        // Ignore event by default.
    };

    /// <summary>
    /// Renders the data.
    /// </summary>
    /// <param name="rc">The RenderContext on which to draw.</param>
    /// <param name="model">The PlotModel containing the series.</param>
    public override void Render(IRenderContext rc) // OxyPlot 2.0 form
    {
        // The line is drawn first so the markers paint on top of it.
        base.Render(rc);

        if (this.DisplayMarkers)
        {
            this.DrawMarkers(rc);
        }
    }

    protected override HitTestResult? HitTestOverride(HitTestArguments args)
    {
        HitTestResult? result = base.HitTestOverride(args);

        // Only this mode tracks the nearest point; a miss sets it to null, which clears the ghost
        // marker on the next render.
        if (this.GhostMarkersDisplayMode == GhostMarkersDisplayMode.OnHighlightNearestMarker)
        {
            this.NearestMarker = result == null ? null : this.InverseTransform(result.NearestHitPoint); // OxyPlot 2.0 form
        }

        return result;
    }

    /// <summary>
    /// Gets the nearest point.
    /// </summary>
    /// <param name="point">Point.</param>
    /// <param name="interpolate">
    /// A value indicating whether the nearest point should be interpolated on the line or only hit test against the visible points.
    /// </param>
    /// <returns>
    /// The nearest point.
    /// </returns>
    public override TrackerHitResult? GetNearestPoint(ScreenPoint point, bool interpolate)
    {
        if (interpolate)
        {
            // When interpolation is not allowed, interpolated tracking reports no hit rather than
            // falling back to the visible points.
            if (!this.CanTrackerInterpolatePoints)
            {
                return null;
            }

            // Smoothed points are used only when smoothing is on and they have been computed;
            // otherwise the raw points are used.
            if (this.InterpolationAlgorithm != null && this.SmoothedPoints != null) // OxyPlot 2.0 smooths by an interpolation algorithm
            {
                return this.GetNearestInterpolatedPointInternal(this.SmoothedPoints, point);
            }
            else
            {
                return this.GetNearestInterpolatedPointInternal(this.ActualPoints, point);
            }
        }
        else
        {
            return this.GetNearestPointInternal(this.ActualPoints, point);
        }
    }

    private void DrawMarkers(IRenderContext rc)
    {
        if (this.MarkerPoints == null || !this.MarkerPoints.Any())
        {
            return;
        }

        // With neither a style nor a custom drawer there is nothing to draw, so the call returns
        // early and ghost markers are skipped as well.
        if (this.MarkerStyle == null && this.CustomMarkerDrawer == null)
        {
            return;
        }

        List<MarkerPresenter> newMarkers = new List<MarkerPresenter>();
        foreach (GraphPoint point in this.MarkerPoints)
        {
            ScreenPoint originalNoModification = this.XAxis.Transform(point.X, point.Y, this.YAxis);
            // Points outside the current axis limits are skipped, so zooming hides markers instead
            // of drawing them past the plot edge.
            if (!this.IsPointInAxisRange(point))
            {
                continue;
            }

            // Custom-drawn markers return no presenter, so they are never passed to the
            // post-processor.
            if (this.CustomMarkerDrawer != null)
            {
                MarkerDrawing markerDrawing = this.CustomMarkerDrawer.CreateMarker(this);
                // MarkerStyle may be null here, because only one of MarkerStyle and
                // CustomMarkerDrawer has to be set.
                rc.DrawMarker(this.MarkerStyle!, markerDrawing, originalNoModification, this.owner);
            }
            else
            {
                MarkerPresenter? presenter = rc.DrawMarker(this.MarkerStyle!, point, originalNoModification, this.owner);

                if (presenter != null)
                {
                    newMarkers.Add(presenter);
                }
            }
        }

        // The post-processor receives only the presenters from this render pass, and possibly an
        // empty list.
        if (this.CustomMarkerPostProcessor != null)
        {
            this.CustomMarkerPostProcessor.PostProcess(newMarkers);
        }

        // Ghost markers need both a mode other than Never and a ghost style; if either is missing,
        // none are drawn.
        if (this.GhostMarkersDisplayMode != GhostMarkersDisplayMode.Never && this.GhostMarkerStyle != null)
        {
            List<GraphPoint> ghostMarkers = new List<GraphPoint>();
            if (this.GhostMarkersDisplayMode == GhostMarkersDisplayMode.Always 
                || (this.GhostMarkersDisplayMode == GhostMarkersDisplayMode.OnHighlight && this.IsHighlighted))
            {
                ghostMarkers.AddRange(this.GetGhostPoints());
            }
            else if (this.GhostMarkersDisplayMode == GhostMarkersDisplayMode.OnHighlightNearestMarker && this.IsHighlighted)
            {
                // While highlighted, a ghost appears only after a hit test has found a nearest
                // point.
                if (this.NearestMarker.HasValue)
                {
                    ghostMarkers.Add(new GraphPoint(this.NearestMarker.Value.X, this.NearestMarker.Value.Y));
                }
            }

            // Draw previous value ghost markers.
            foreach (GraphPoint point in ghostMarkers)
            {
                ScreenPoint originalNoModification = this.XAxis.Transform(point.X, point.Y, this.YAxis);
                if (!this.IsPointInAxisRange(point))
                {
                    continue;
                }

                rc.DrawMarker(this.GhostMarkerStyle, point, originalNoModification, this.owner);
            }
        }
    }

    private bool IsPointInAxisRange(GraphPoint point)
    {
        // The bounds are inclusive, so a point lying exactly on an axis limit is still drawn.
        if (point.X > this.XAxis.ActualMaximum || point.X < this.XAxis.ActualMinimum
            || point.Y > this.YAxis.ActualMaximum || point.Y < this.YAxis.ActualMinimum)
        {
            return false;
        }

        return true;
    }

    private IEnumerable<GraphPoint> GetGhostPoints()
    {
        // Snapped points whose X matches a real marker are dropped, so a ghost never sits under a
        // real marker. Only X is compared; for example, (2, 5) is excluded when a marker exists at
        // (2, 9).
        return this.SnappedPoints.Select(pt => new GraphPoint(pt.X, pt.Y)).Except(this.MarkerPoints, new LambdaEqualityComparer<GraphPoint>((pt1, pt2) => Math.Abs(pt1.X - pt2.X) < double.Epsilon));
    }
}
