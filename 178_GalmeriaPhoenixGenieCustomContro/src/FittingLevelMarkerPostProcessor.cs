/*
 * Lays out marker elements placed on a Canvas. Each marker is centred horizontally on its anchor
 * and, where possible, vertically as well. A marker is pushed down when it would overlap the
 * marker above it, keeping a 1-unit gap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieCustomControls
{
    public class FittingLevelMarkerPostProcessor : ICustomMarkerPostProcessor
    {
        public void PostProcess(IReadOnlyList<FrameworkElement> markerElements)
        {
            foreach (var level in markerElements)
            {
                level.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            }
            var levelsOrderedByPosition = markerElements
                .Select(level => (level, Canvas.GetTop(level)))
                .OrderBy(pair => pair.Item2)
                .ToList();
            double bottomOfLast = 0;
            foreach (var pair in levelsOrderedByPosition)
            {
                var toBeMoved = pair.Item1;
                // For example, a marker at Top 10 with height 20 gets Y = max(0-10, -10) = -10, so
                // the next bottom is 21. The next marker at Top 25 gets Y = max(21-25, -10) = -4
                // and starts at 21.
                var transform = new TranslateTransform(-toBeMoved.DesiredSize.Width / 2, Math.Max(bottomOfLast - pair.Item2, -toBeMoved.DesiredSize.Height / 2));
                toBeMoved.RenderTransform = transform;
                bottomOfLast = pair.Item2 + transform.Y + toBeMoved.DesiredSize.Height + 1;
            }
        }
    }
}
