/*
 * Resolves an auto gap for a pair of elements, calling IGapSupport.ResolveAutoGap only on a cache
 * miss. The key covers both elements, the orientation and the resource prefix, and a null result
 * is stored like any other value.
 */
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI;

/// <summary>
/// See <see cref="AutoGapCache"/> for caching-related responsibilities of this class.
/// </summary>
internal class AutoGapResolver : IGapResolver
{
    private readonly IGapSupport gapSupport;
    private readonly AutoGapCache? cache;
    private readonly string resourcePrefix;

    public AutoGapResolver(string resourcePrefix, AutoGapCache? cache, IGapSupport gapSupport)
    {
        this.gapSupport = gapSupport;
        this.cache = cache;
        this.resourcePrefix = resourcePrefix;
    }

    public double? ResolveGap(IUIElement elementA, IUIElement elementB, Orientation orientation) =>
        cache!.GetOrAdd(elementA, elementB, orientation, resourcePrefix, () => gapSupport.ResolveAutoGap(elementA, elementB, orientation, resourcePrefix));
}
