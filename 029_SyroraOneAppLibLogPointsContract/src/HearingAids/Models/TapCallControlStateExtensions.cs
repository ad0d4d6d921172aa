/*
 * Converts a TapCallControlState to a flag: true for Right, Left or Both, and false for
 * NotSupportedByPhone and None.
 */
namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingAids.Models;

public static class TapCallControlStateExtensions
{
    public static bool ToBool(this TapCallControlState state)
    {
        return state is TapCallControlState.Right or TapCallControlState.Left or TapCallControlState.Both;
    }
}
