/*
 * Decides whether one side of the hearing system acts as a CROS receiver, by reading the
 * production registers in the session data.
 */
using System.Linq;

using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    static class CrosHelper
    {
        private const string BinauralStreamingUnit = "BinauralStreaming";
        private const string BinauralStreamingModeProperty = "Mode";
        private const string EnableValue = "Cros";

        public static bool IsCrosReceiver(SessionData data, StrictSide side)
        {
            // If the side has no production registers, the result is false.
            if (data.HISystemConfiguration.HIProdRegs.HasSide(side))
            {
                var binauralStreamingUnit = data.HISystemConfiguration.HIProdRegs.Value(side).GeneralUnits.FirstOrDefault(u => u.Name == BinauralStreamingUnit);
                if (binauralStreamingUnit != null)
                {
                    var binauralStreamingModeUnit = binauralStreamingUnit.StringValue.FirstOrDefault(sv => sv.Name == BinauralStreamingModeProperty);
                    // If the Mode entry is missing, ?. yields null and the result is false. The
                    // match is exact and case-sensitive.
                    return binauralStreamingModeUnit?.Value == EnableValue;
                }
            }
            return false;
        }
    }
}
