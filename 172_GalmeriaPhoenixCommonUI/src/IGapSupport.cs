/*
 * Resolves an automatic gap between two elements using a resource prefix; the result is nullable.
 */
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI
{
    internal interface IGapSupport
    {
        double? ResolveAutoGap(IUIElement elementA, IUIElement elementB, Orientation orientation, string resourcePrefix);
    }
}
