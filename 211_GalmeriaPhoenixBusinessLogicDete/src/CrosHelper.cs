/*
 * Tells whether a side's product registers configure it as a CROS receiver, by reading the Mode
 * entry of its BinauralStreaming unit.
 */
namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

using System.Linq;

internal static class CrosHelper
{
    private const string BinauralStreamingUnit = "BinauralStreaming";
    private const string BinauralStreamingModeProperty = "Mode";
    private const string EnableValue = "Cros";

    public static bool IsCrosReceiver(SessionData data, StrictSide side)
    {
        if (data.HISystemConfiguration.HIProdRegs.HasSide(side))
        {
            var unit = data.HISystemConfiguration.HIProdRegs.Value(side).GeneralUnits.FirstOrDefault(u => u.Name == BinauralStreamingUnit);
            if (unit is not null)
            {
                var property = unit.StringValue.FirstOrDefault(sv => sv.Name == BinauralStreamingModeProperty);
                // A missing side, unit or Mode entry gives false; only the exact value "Cros"
                // gives true.
                return property?.Value == EnableValue;
            }
        }

        return false;
    }
}
