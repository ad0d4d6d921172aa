/*
 * Resolves the gap between two elements along an orientation; the result may be null.
 */
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI
{
    internal interface IGapResolver
    {
        double? ResolveGap(IUIElement elementA, IUIElement elementB, Orientation orientation);
    }
}
