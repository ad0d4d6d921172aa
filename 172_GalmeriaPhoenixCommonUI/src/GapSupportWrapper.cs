/*
 * Adapts IGapSupport to GapSupport by unwrapping both elements. The casts throw
 * InvalidCastException for any IUIElement that is not a UIElementWrapper.
 */
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI;

internal class GapSupportWrapper : IGapSupport
{
    public double? ResolveAutoGap(IUIElement elementA, IUIElement elementB, Orientation orientation, string resourcePrefix)
    {
        return GapSupport.ResolveAutoGap(((UIElementWrapper)elementA).Element, ((UIElementWrapper)elementB).Element, orientation, resourcePrefix);
    }
}
