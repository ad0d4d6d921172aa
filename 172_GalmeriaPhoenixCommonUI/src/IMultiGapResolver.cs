/*
 * Resolves minimum and maximum gaps for a list of elements along one orientation; any entry in the
 * returned arrays may be null.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI
{
    internal interface IMultiGapResolver
    {
        double?[] ResolveMinGaps(IReadOnlyList<IUIElement> elements, Orientation orientation);
        double?[] ResolveMaxGaps(IReadOnlyList<IUIElement> elements, Orientation orientation);
    }
}
