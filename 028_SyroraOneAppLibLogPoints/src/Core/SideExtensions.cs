/*
 * Translates the app's Side enum to the analytics library's Side. Anything other than Left or
 * Right, including undefined values cast to the enum, maps to null.
 */
using Side = Syrora.OneApp.Lib.InternalFramework.Side;
using GodzillaSide = Galmeria.DataDriven.Analytics.Base.Side;

namespace Syrora.OneApp.Lib.LogPoints.Core;

public static class SideExtensions
{
    public static GodzillaSide? MapToGodzilla(this Side side) =>
        side switch
        {
            Side.Left => GodzillaSide.Left,
            Side.Right => GodzillaSide.Right,
            _ => null
        };
}
