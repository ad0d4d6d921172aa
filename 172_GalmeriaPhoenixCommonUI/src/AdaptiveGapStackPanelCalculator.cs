/*
 * Performs the stack layout along a primary axis (width when horizontal, height when vertical) and
 * a secondary cross axis. MeasureOverride measures every child with unlimited primary space, sums
 * their primary lengths, keeps the largest secondary extent and adds the gap total that
 * IAdaptiveGapCalculator returns for the space left over. ArrangeOverride reuses the desired sizes
 * from that measure, asks for one gap per child and places the children one after another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI;

internal class AdaptiveGapStackPanelCalculator
{
    private readonly IAdaptiveGapCalculator gapCalculator;
    private readonly IReadOnlyList<IUIElement> elements;
    private readonly Orientation orientation;

    public AdaptiveGapStackPanelCalculator(IEnumerable<IUIElement> elements, Orientation orientation, IAdaptiveGapCalculator gapCalculator)
    {
        this.gapCalculator = gapCalculator;
        // Copied to an array once so measure and arrange walk the same fixed list of children.
        this.elements = elements.ToArray();
        this.orientation = orientation;
    }

    public Size MeasureOverride(Size availableSize)
    {
        var sizeConverter = new OrientedSizeConverter(orientation);
        var orientedSize = sizeConverter.ToOrientedSize(availableSize);

        // Only the primary axis becomes infinite, so each child reports its natural length along
        // the stack while staying bounded across it.
        var primaryUnrestrictedSize = new OrientedSize
        {
            Primary = double.PositiveInfinity,
            Secondary = orientedSize.Secondary,
        };
        var unrestrictedSize = sizeConverter.ToSize(primaryUnrestrictedSize);

        var desiredSize = new OrientedSize();

        foreach (var child in elements)
        {
            child.Measure(unrestrictedSize);

            var orientedChildDesiredSize = sizeConverter.ToOrientedSize(child.DesiredSize);
            desiredSize.Primary += orientedChildDesiredSize.Primary;
            desiredSize.Secondary = Math.Max(desiredSize.Secondary, orientedChildDesiredSize.Secondary);
        }

        // Space the children leave along the stack; it is negative when they overflow and infinite
        // when the panel itself is unbounded. Example: height 100 with children of 30 and 20
        // passes 50, and with minimum gaps summing to 8 and maximum to 24 the calculator returns
        // 24, so the desired height is 74.
        var availablePrimarySize = orientedSize.Primary - desiredSize.Primary;

        var totalDesiredGapSize = gapCalculator.GetTotalDesiredGapSize(elements, availablePrimarySize, orientation);
        desiredSize.Primary += totalDesiredGapSize;

        return sizeConverter.ToSize(desiredSize);
    }

    public Size ArrangeOverride(Size finalSize)
    {
        var sizeConverter = new OrientedSizeConverter(orientation);
        var orientedFinalSize = sizeConverter.ToOrientedSize(finalSize);

        // Reads DesiredSize from the last measure, so arrange has to follow a measure of the same
        // children.
        var childrenDesiredSize = elements.Sum(child => sizeConverter.ToOrientedSize(child.DesiredSize).Primary);
        var availablePrimarySize = orientedFinalSize.Primary - childrenDesiredSize;

        var gaps = gapCalculator.GetFinalGaps(elements, availablePrimarySize, orientation);
        
        var currentPrimaryOffset = 0d;
        var gapIndex = 0;
        foreach (var child in elements)
        {
            var childDesiredSize = sizeConverter.ToOrientedSize(child.DesiredSize);
            // Each child keeps its desired primary length but is stretched to the panel's full
            // secondary extent.
            var orientedArrangementSize = childDesiredSize.WithSecondary(orientedFinalSize.Secondary);
            var arrangementSize = sizeConverter.ToSize(orientedArrangementSize);
            var currentOffset = sizeConverter.ToSize(new OrientedSize
            {
                Primary = currentPrimaryOffset
            });

            var arrangementRect = new Rect
            {
                X = currentOffset.Width,
                Y = currentOffset.Height,
                Width = arrangementSize.Width,
                Height = arrangementSize.Height
            };

            child.Arrange(arrangementRect);

            // The gap at a child's index is added after that child, so the gap after the last
            // child moves the offset but positions nothing.
            currentPrimaryOffset += orientedArrangementSize.Primary + gaps[gapIndex++];
        }

        // Returns the given size unchanged, whatever space the children and gaps take.
        return finalSize;
    }

    private struct OrientedSize
    {
        public double Primary { get; set; }
        public double Secondary { get; set; }

        public OrientedSize WithPrimary(double value) => new()
        {
            Primary = value,
            Secondary = Secondary
        };

        public OrientedSize WithSecondary(double value) => new()
        {
            Primary = Primary,
            Secondary = value
        };
    }

    private class OrientedSizeConverter
    {
        private readonly Orientation orientation;

        public OrientedSizeConverter(Orientation orientation) =>
            this.orientation = orientation;

        /// <summary>
        /// Maps width and height onto primary and secondary according to the orientation; ToSize
        /// performs the exact inverse mapping.
        /// </summary>
        public OrientedSize ToOrientedSize(Size size)
        {
            if (orientation == Orientation.Horizontal)
            {
                return new OrientedSize
                {
                    Primary = size.Width,
                    Secondary = size.Height
                };
            }
            else
            {
                return new OrientedSize
                {
                    Primary = size.Height,
                    Secondary = size.Width
                };
            }
        }

        public Size ToSize(OrientedSize orientedSize)
        {
            if (orientation == Orientation.Horizontal)
            {
                return new Size(orientedSize.Primary, orientedSize.Secondary);
            }
            else
            {
                return new Size(orientedSize.Secondary, orientedSize.Primary);
            }
        }
    }
}
