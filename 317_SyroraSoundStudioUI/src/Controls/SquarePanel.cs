/*
 * A panel that lays out square. It reports a square desired size, then stacks every child at the
 * top-left corner, sized to the shorter side of the space it is given. Measure and arrange both
 * take the smaller of width and height.
 */
namespace Syrora.SoundStudio.UI.Controls
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;

    [ExcludeFromCodeCoverage]
    public class SquarePanel : Panel
    {
        protected override Size MeasureOverride(Size availableSize)
        {
            var minSideSize = System.Math.Min(MinWidth, MinHeight);
            var newDesiredSize = new Size(minSideSize, minSideSize);

            foreach (UIElement child in Children)
            {
                child.Measure(availableSize);

                newDesiredSize.Width = System.Math.Max(newDesiredSize.Width, child.DesiredSize.Width);
                newDesiredSize.Height = System.Math.Max(newDesiredSize.Height, child.DesiredSize.Height);
            }

            minSideSize = System.Math.Min(newDesiredSize.Width, newDesiredSize.Height);
            var availableSideSize = System.Math.Min(availableSize.Width, availableSize.Height);

            // Under a finite limit the side is the shorter available side, whatever the children
            // want. Available 300×200 gives 200×200. Only when both sides are infinite does the
            // children's shorter desired side decide.
            if (!double.IsInfinity(availableSideSize))
            {
                minSideSize = availableSideSize;
            }

            return new Size(minSideSize, minSideSize);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var minSideSize = System.Math.Min(finalSize.Width, finalSize.Height);
            var arrangeSize = new Size(minSideSize, minSideSize);

            foreach (UIElement child in Children)
            {
                // All children overlap on the same square. Final size 300×200 arranges each at
                // (0,0) with size 200×200.
                child.Arrange(new Rect(0, 0, minSideSize, minSideSize));
            }

            return arrangeSize;
        }
    }
}
