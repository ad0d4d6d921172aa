/*
 * Routes requests for minimum and maximum gaps into one abstract ResolveGaps and passes the
 * matching single-pair resolver; subclasses choose which element pairs are queried.
 * AdaptiveGapCalculator treats a null entry as 0 and raises each maximum to its minimum.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI;

internal abstract class MultiGapResolverBase : IMultiGapResolver
{
    private readonly IGapResolver minGapResolver;
    private readonly IGapResolver maxGapResolver;

    public MultiGapResolverBase(IGapResolver minGapResolver, IGapResolver maxGapResolver)
    {
        this.minGapResolver = minGapResolver;
        this.maxGapResolver = maxGapResolver;
    }

    public double?[] ResolveMaxGaps(IReadOnlyList<IUIElement> elements, Orientation orientation) =>
        ResolveGaps(elements, orientation, maxGapResolver);

    public double?[] ResolveMinGaps(IReadOnlyList<IUIElement> elements, Orientation orientation) =>
        ResolveGaps(elements, orientation, minGapResolver);

    protected abstract double?[] ResolveGaps(IReadOnlyList<IUIElement> elements, Orientation orientation, IGapResolver gapResolver);
}
