using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI;

/// <summary>
/// This class has a lot of responsibilities:
/// <list type="number">
/// <item>Calculate the total size of all gaps for <see cref="AdaptiveGapStackPanel.MeasureOverride"/>.</item>
/// <item>Calculate the actual size of all gaps for <see cref="AdaptiveGapStackPanel.ArrangeOverride"/>.</item>
/// </list>
/// </summary>
internal class AdaptiveGapCalculator : IAdaptiveGapCalculator
{
    private readonly IMultiGapResolver gapResolver;

    public AdaptiveGapCalculator(IMultiGapResolver gapResolver) =>
        this.gapResolver = gapResolver;

    /// <summary>
    /// Returns the primary-axis space the gaps ask for during measure. With one element or none
    /// there is no gap, so the result is 0.
    /// </summary>
    public double GetTotalDesiredGapSize(IReadOnlyList<IUIElement> elements, double availableSize, Orientation orientation)
    {
        if (elements.Count <= 1)
        {
            return 0;
        }

        // Max gaps are resolved after min gaps because each max is raised to at least its min.
        var minGaps = ResolveMinGaps(elements, orientation);
        var maxGaps = ResolveMaxGaps(elements, orientation, minGaps);

        var desiredSize = maxGaps.Sum();
        var minimumSize = minGaps.Sum();

        // An infinite max sum would make the panel desire unbounded space, so only the minimums
        // are requested then. Otherwise the result is clamped into [sum of mins, sum of maxes],
        // e.g. mins 10, maxes 40, available 25 gives 25.
        return double.IsInfinity(desiredSize) 
            ? minimumSize 
            : Math.Max(minimumSize, Math.Min(desiredSize, availableSize));
    }

    /// <summary>
    /// Returns one gap per element, where gap i is the space placed after element i. The array
    /// always has elements.Count entries.
    /// </summary>
    public double[] GetFinalGaps(IReadOnlyList<IUIElement> elements, double availableSize, Orientation orientation)
    {
        var gaps = new double[elements.Count];
        if (elements.Count <= 1)
        {
            return gaps;
        }

        var minGaps = ResolveMinGaps(elements, orientation);
        var maxGaps = ResolveMaxGaps(elements, orientation, minGaps);

        // The gaps never shrink below their minimums, even when less space is available. Items
        // then overflow rather than overlap.
        availableSize = Math.Max(availableSize, minGaps.Sum());

        // To address the infinite maximum gap size, we do the following:
        // 1. Reserve a fair share of the available space for the gaps with an infinite maximum gap size,
        //           but at least the sum of their minimum gap sizes.
        // 2a. Give the remaining space to the gaps with a finite maximum gap size, interpolating between
        //           their minimum and maximum gap sizes.
        // 2b. Divide the space left over equally among all gaps with an infinite maximum gap size.

        var maxGapSizeFixedElements = Enumerable.Range(0, maxGaps.Length).Where(i => !double.IsPositiveInfinity(maxGaps[i])).ToArray();
        var maxGapSizeInfiniteElements = Enumerable.Range(0, maxGaps.Length).Where(i => double.IsPositiveInfinity(maxGaps[i])).ToArray();

        // Each gap gets an equal share first, e.g. 120 spread over 4 gaps with 1 infinite gives it
        // 30.
        var fairAvailableSpace = availableSize / minGaps.Length;
        var fairSpaceForMaxGapSizeInfiniteElements = fairAvailableSpace * maxGapSizeInfiniteElements.Length;
        var minSpaceRequiredForMaxGapSizeInfiniteElements = maxGapSizeInfiniteElements.Sum(i => minGaps[i]);

        var fairSpaceForMaxGapSizeInfiniteElementsSoft = Math.Max(fairSpaceForMaxGapSizeInfiniteElements, minSpaceRequiredForMaxGapSizeInfiniteElements);

        var availableSpace = availableSize - fairSpaceForMaxGapSizeInfiniteElementsSoft;
        var minSpaceRequiredForMaxGapSizeFixedElements = maxGapSizeFixedElements.Sum(i => minGaps[i]);
        var minSpaceRequiredForMaxGapSizeFixedGapElements = maxGapSizeFixedElements.Sum(i => maxGaps[i]);
        // Space for finite gaps is clamped between their minimum and maximum sums.
        var spaceForMaxGapSizeFixedElements = Math.Max(minSpaceRequiredForMaxGapSizeFixedElements, Math.Min(availableSpace, minSpaceRequiredForMaxGapSizeFixedGapElements));

        // Recalculte values, as the desired size of the max gap size fixed gap elements is now known.
        fairSpaceForMaxGapSizeInfiniteElementsSoft = Math.Max(availableSize - spaceForMaxGapSizeFixedElements, minSpaceRequiredForMaxGapSizeInfiniteElements);

        // t is the fraction of the finite range that is used. When min and max sums are nearly
        // equal, t is set to 1 so the division never divides by zero.
        var t = Math.Abs(minSpaceRequiredForMaxGapSizeFixedGapElements - minSpaceRequiredForMaxGapSizeFixedElements) < 0.01
            ? 1
            : (spaceForMaxGapSizeFixedElements - minSpaceRequiredForMaxGapSizeFixedElements) / (minSpaceRequiredForMaxGapSizeFixedGapElements - minSpaceRequiredForMaxGapSizeFixedElements);

        // This evaluates to NaN or infinity when there are no infinite gaps. The result is then
        // never read, because the loop below does not run.
        var fairSpaceForMaxGapSizeInfiniteGaps = (fairSpaceForMaxGapSizeInfiniteElementsSoft - minSpaceRequiredForMaxGapSizeInfiniteElements) / maxGapSizeInfiniteElements.Length;

        foreach (var i in maxGapSizeFixedElements)
        {
            // The calculation above ensures that
            //  - for t=0: minGaps[i]
            //  - for t=1: maxGaps[i]
            //  - for t between 0 and 1, the value is interpolated linearly between minGaps[i] and maxGaps[i]
            gaps[i] = minGaps[i] + (maxGaps[i] - minGaps[i]) * t;
        }

        foreach (var i in maxGapSizeInfiniteElements)
        {
            gaps[i] = minGaps[i] + fairSpaceForMaxGapSizeInfiniteGaps;
        }

        return gaps;
    }

    /// <summary>
    /// A null or negative minimum becomes 0.
    /// </summary>
    private double[] ResolveMinGaps(IReadOnlyList<IUIElement> elements, Orientation orientation) =>
        gapResolver.ResolveMinGaps(elements, orientation)
            .Select(value => Math.Max(value ?? 0, 0))
            .ToArray();

    /// <summary>
    /// A null maximum becomes 0 before it is raised to the minimum, so it ends up equal to the
    /// minimum and that gap is fixed.
    /// </summary>
    private double[] ResolveMaxGaps(IReadOnlyList<IUIElement> elements, Orientation orientation, double[] minGaps) =>
        gapResolver.ResolveMaxGaps(elements, orientation)
            .Zip(minGaps, (max, min) => Math.Max(max ?? 0, min))
            .ToArray();
}
