using System;
using System.Windows;
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI;

public class EllipsePanel : Panel
{
    protected override Size MeasureOverride(Size availableSize)
    {
        foreach (UIElement child in Children)
        {
            // Children are measured with unlimited space so DesiredSize is their natural size.
            child.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
        }
        // Panel's base measure returns zero size, so the panel takes its size from its parent.
        return base.MeasureOverride(availableSize);
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        if (Children.Count == 0) return finalSize;

        double startAngle = 0;
        // We use Tau value
        double angularStepLength = 2 * Math.PI / Children.Count;

        double a = finalSize.Width / 2;
        double b = finalSize.Height / 2;

        foreach (UIElement child in Children)
        {
            // We want the position of the top left corner of the child, hence we calculate the position
            // of he top left corner of a bounding box of size = child.DesiredSize

            double childWidthHalved = child.DesiredSize.Width / 2;
            double childHeightHalved = child.DesiredSize.Height / 2;

            // The child's center moves on an ellipse shrunk by half the child size. Example: width
            // 200, child 20 wide at angle 0 gives x=90*2=180, flush with the right edge.
            double x = (a - childWidthHalved) * (1 + Math.Cos(startAngle));
            // Sine is subtracted because screen y grows downward, so the order runs
            // counterclockwise starting from the right.
            double y = (b - childHeightHalved) * (1 - Math.Sin(startAngle));

            child.Arrange(new Rect(x, y, child.DesiredSize.Width, child.DesiredSize.Height));

            startAngle += angularStepLength;
        }
        return finalSize;
    }
}
