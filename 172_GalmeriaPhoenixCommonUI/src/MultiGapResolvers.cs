using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI;

/// <summary>
/// The gap after each element is the gap between it and the next element.
/// </summary>
internal class SimpleMultiGapResolver : MultiGapResolverBase
{
    public SimpleMultiGapResolver(IGapResolver minGapResolver, IGapResolver maxGapResolver) : base(minGapResolver, maxGapResolver)
    {
    }

    protected override double?[] ResolveGaps(IReadOnlyList<IUIElement> elements, Orientation orientation, IGapResolver gapResolver)
    {
        var gaps = new double?[System.Math.Max(elements.Count - 1, 0)];
        for (var i = 0; i < gaps.Length; i++)
        {
            gaps[i] = gapResolver.ResolveGap(elements[i], elements[i + 1], orientation);
        }

        return gaps;
    }
}

/// <summary>
/// Collapsed elements take no gap: the gap after a shown element is the gap between it and the next shown element,
/// and a collapsed element (or the last shown one) has none.
/// </summary>
internal class VisibilityBasedMultiGapResolver : MultiGapResolverBase
{
    public VisibilityBasedMultiGapResolver(IGapResolver minGapResolver, IGapResolver maxGapResolver) : base(minGapResolver, maxGapResolver)
    {
    }

    protected override double?[] ResolveGaps(IReadOnlyList<IUIElement> elements, Orientation orientation, IGapResolver gapResolver)
    {
        var gaps = new double?[System.Math.Max(elements.Count - 1, 0)];
        for (var i = 0; i < gaps.Length; i++)
        {
            if (!IsShown(elements[i]))
            {
                continue;
            }

            var next = i + 1;
            while (next < elements.Count && !IsShown(elements[next]))
            {
                next++;
            }

            if (next < elements.Count)
            {
                gaps[i] = gapResolver.ResolveGap(elements[i], elements[next], orientation);
            }
        }

        return gaps;
    }

    private static bool IsShown(IUIElement element)
    {
        return element is not UIElementWrapper wrapper || wrapper.Element.Visibility != Visibility.Collapsed;
    }
}
