/*
 * Returns the same configured gap for every pair of elements and either orientation, never null.
 */
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI;

internal class FixedGapResolver : IGapResolver
{
    private readonly double value;

    public FixedGapResolver(double value) =>
        this.value = value;

    public double? ResolveGap(IUIElement elementA, IUIElement elementB, Orientation orientation) =>
        value;
}
