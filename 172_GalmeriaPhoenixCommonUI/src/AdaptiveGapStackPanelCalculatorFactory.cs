/*
 * Builds the calculator for one layout pass. Each of the two Gap values becomes a resolver: auto
 * gaps look values up through IGapSupport under a resource prefix, and fixed gaps return their
 * number. The two resolvers are combined into a visibility-based or a simple multi-gap resolver.
 * Elements are wrapped as IUIElement, so the calculator never touches WPF elements directly.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI;

internal class AdaptiveGapStackPanelCalculatorFactory
{
    private readonly IGapSupport gapSupport;

    public AdaptiveGapStackPanelCalculatorFactory(IGapSupport gapSupport) =>
        this.gapSupport = gapSupport;

    /// <summary>
    /// Overload for plain pixel gaps that passes no cache.
    /// </summary>
    public AdaptiveGapStackPanelCalculator Create(IEnumerable<UIElement> elements, double minGap, double maxGap, Orientation orientation, bool isVisibilityBased) =>
        Create(elements, new(minGap), new(maxGap), orientation, isVisibilityBased, null);

    public AdaptiveGapStackPanelCalculator Create(IEnumerable<UIElement> elements, Gap minGap, Gap maxGap, Orientation orientation, bool isVisibilityBased, AutoGapCache? cache)
    {
        var minGapResolver = CreateGapResolver(minGap, "MinGap", cache);
        // The maximum gap uses the prefix "Gap" and the minimum uses "MinGap"; because the prefix
        // is part of the cache key, the two never share cache entries.
        var maxGapResolver = CreateGapResolver(maxGap, "Gap", cache);
        var gapResolver = CreateMultiGapResolver(isVisibilityBased, minGapResolver, maxGapResolver);

        var gapCalculator = new AdaptiveGapCalculator(gapResolver);

        return new AdaptiveGapStackPanelCalculator
        (
            elements.Select(element => new UIElementWrapper(element)),
            orientation,
            gapCalculator
        );
    }

    private IGapResolver CreateGapResolver(Gap gap, string resourcePrefix, AutoGapCache? cache)
    {
        if (gap.IsAuto)
        {
            return new AutoGapResolver(resourcePrefix, cache, gapSupport);
        }
        else
        {
            return new FixedGapResolver(gap.Value);
        }
    }

    private IMultiGapResolver CreateMultiGapResolver(bool isVisibilityBased, IGapResolver minGapResolver, IGapResolver maxGapResolver)
    {
        if (isVisibilityBased)
        {
            return new VisibilityBasedMultiGapResolver(minGapResolver, maxGapResolver);
        }
        else
        {
            return new SimpleMultiGapResolver(minGapResolver, maxGapResolver);
        }
    }
}
