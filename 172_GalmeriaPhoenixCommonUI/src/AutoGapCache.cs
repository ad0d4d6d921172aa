using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI;

/// <summary>
/// This class is designed to be created and owned by a container and reused across all of its 
/// child <see cref="AdaptiveGapStackPanelCalculator"/> instances, which are created on each 
/// measure/layout pass. Without caching, each calculator would query the visual tree for gap 
/// information, making the query logic untestable in isolation. This object enables 
/// straightforward testing of gap resolution and query logic.
/// </summary>
internal class AutoGapCache
{
    /// <summary>
    /// Keys use element identity, orientation and prefix. A null lookup result is cached as well.
    /// </summary>
    private readonly Dictionary<(IUIElement childA, IUIElement childB, Orientation orientation, string resourcePrefix), double?> cache = new();

    public double? GetOrAdd(IUIElement childA, IUIElement childB, Orientation orientation, string resourcePrefix, Func<double?> valueFactory)
    {
        var key = (childA, childB, orientation, resourcePrefix);
        // The factory runs at most once per key until Invalidate clears the cache.
        if (!cache.TryGetValue(key, out double? value))
        {
            value = valueFactory();
            cache.Add(key, value);
        }
        return value;
    }

    public void Invalidate() => cache.Clear();
}
