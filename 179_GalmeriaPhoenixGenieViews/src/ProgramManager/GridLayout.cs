/*
 * Measures a UniformGrid of equal boxes once when constructed, then maps a pointer position to the
 * gap where a dragged item would be inserted. Box size comes from the first Grid found inside the
 * first child, and the remaining width is spread evenly as gaps between the boxes. When a gap is
 * hit, CalculateTargetGapIndex also stores the marker position in dragScope coordinates, so
 * LeftOffset and TopOffset are only meaningful after a call that returned an index.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ProgramManager;

public class GridLayout
{
    private readonly Visual dragScope;
    private readonly UniformGrid grid;
    private readonly double gridHeight;
    private readonly double boxTop;
    private readonly double boxHeight;
    private readonly double boxWidth;
    private readonly double gapWidth;
    private readonly double markerWidth;

    public Size MarkerSize => new Size(markerWidth, boxHeight);

    public double LeftOffset { get; private set; }

    public double TopOffset { get; private set; }

    public GridLayout(UniformGrid grid, Visual dragScope)
    {
        this.dragScope = dragScope;
        this.grid = grid;
        gridHeight = grid.ActualHeight;
        double actualWidth = grid.ActualWidth;
        int count = grid.Children.Count;
        if (grid.Children[0] is FrameworkElement ancestor)
        {
            var visualChild = ancestor.FindVisualChild<System.Windows.Controls.Grid>();
            if (visualChild != null)
            {
                boxHeight = visualChild.ActualHeight;
                boxWidth = visualChild.ActualWidth;
                boxTop = gridHeight - boxHeight;
            }
        }

        // Example: width 500 with 4 boxes of width 110 leaves (500 - 440) / 3 = 20 per gap; the
        // marker defaults to half a gap unless a resource gives a double.
        gapWidth = (actualWidth - (double)count * boxWidth) / (double)(count - 1);
        markerWidth = gapWidth / 2.0;
        if (System.Windows.Application.Current.Resources.Contains("Private.Double.Width.DragAndDrop.InsertMarker"))
        {
            double? resourceWidth = System.Windows.Application.Current.Resources["Private.Double.Width.DragAndDrop.InsertMarker"] as double?;
            markerWidth = (resourceWidth.HasValue ? resourceWidth.GetValueOrDefault() : markerWidth);
        }
    }

    public int CalculateTargetGapIndex(Point position)
    {
        double y = position.Y;
        // Only the vertical band from the top of the boxes to the bottom of the grid is accepted.
        if (boxTop <= y && y < gridHeight)
        {
            double shiftedX = position.X + gapWidth / 2.0;
            // The hit window is the gap plus one gap width on each side. Example: gap 20, box 110,
            // period 130; X = 125 gives 165 % 130 = 35 < 60, so index 1, while X = 50 gives 90 and
            // misses.
            double offsetInPeriod = (shiftedX + gapWidth * 3.0 / 2.0) % (boxWidth + gapWidth);
            if (offsetInPeriod < gapWidth * 3.0)
            {
                int gapIndex = (int)Math.Floor((shiftedX + gapWidth * 3.0 / 2.0) / (boxWidth + gapWidth));
                // Index 0 is before the first box and Count is after the last one.
                if (gapIndex >= 0 && gapIndex <= grid.Children.Count)
                {
                    UpdateMarkerPosition(gapIndex);
                    return gapIndex;
                }
            }
        }

        return -1;
    }

    private void UpdateMarkerPosition(int targetGapIndex)
    {
        // Centre of gap k, e.g. k = 1 gives -10 + 130 = 120, the middle of the gap spanning 110 to
        // 130; it is converted through screen coordinates into dragScope, and the marker is
        // centred on it.
        double x = 0.0 - gapWidth / 2.0 + (double)targetGapIndex * (gapWidth + boxWidth);
        Point point = new Point(x, boxTop);
        point = dragScope.PointFromScreen(grid.PointToScreen(point));
        LeftOffset = point.X - markerWidth / 2.0;
        TopOffset = point.Y;
    }
}
