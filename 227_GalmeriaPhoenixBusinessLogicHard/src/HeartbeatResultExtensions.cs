using Syrora.MpHal.HIConnectionManager;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

/// <summary>
/// Extensions for Hearbeat result conversion.
/// </summary>
public static class HeartbeatResultExtensions
{
    /// <summary>
    /// Convert from MPHAL result to Phoenix result.
    /// </summary>
    /// <param name="heartbeatResult">MPHAL result.</param>
    /// <returns>Phoenix result.</returns>
    internal static global::Galmeria.Phoenix.BusinessLogic.HIConnection.HeartbeatResult ToPhoenixType(this global::Syrora.MpHal.HIConnectionManager.HeartbeatResult heartbeatResult)
    {
        // InstrumentPresent and Parameters are copied directly. Any reference-typed Parameters
        // value is shared with the hardware-layer result, not copied.
        return new global::Galmeria.Phoenix.BusinessLogic.HIConnection.HeartbeatResult
        {
            InstrumentPresent = heartbeatResult.InstrumentPresent,
            Parameters = heartbeatResult.Parameters
        };
    }
}
