/*
 * Collapses a pair of left and right nullable flags into one TapCallControlState. Only a true
 * value counts as on, so false and null both count as off.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingAids.Models;

namespace Syrora.OneApp.Module.HearingAids.Core.DoubleTap;
public static class HiDataExtensions
{
    public static TapCallControlState ToTapCallControlState(this HiData<bool?> data)
    {
        // The Both arm must come first, or a pair like (true, true) would stop at the Left arm.
        return data switch
        {
            { Left: true, Right: true } => TapCallControlState.Both,
            { Left: true } => TapCallControlState.Left,
            { Right: true } => TapCallControlState.Right,
            _ => TapCallControlState.None
        };
    }
}
