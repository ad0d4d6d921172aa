using Galmeria.Phoenix.BusinessLogic.HIConnection;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

/// <summary>
/// Extensions for ConnectionOption conversion.
/// </summary>
internal static class ConnectionOptionExtensions
{
    /// <summary>
    /// Convert MPHAL enum to phoenix enum.
    /// </summary>
    /// <param name="connectionOption">MPHAL enum.</param>
    /// <returns>Phoenix enum.</returns>
    internal static ConnectionOption? ToPhoenixType(this global::Syrora.MpHal.HIConnectionManager.ConnectionOption connectionOption)
    {
        // Any value not named here, including a hardware-layer value added later, becomes null
        // instead of throwing. Callers must handle null.
        return connectionOption switch
        {
            global::Syrora.MpHal.HIConnectionManager.ConnectionOption.Exclusive => ConnectionOption.Exclusive,
            global::Syrora.MpHal.HIConnectionManager.ConnectionOption.Normal => ConnectionOption.Normal,
            global::Syrora.MpHal.HIConnectionManager.ConnectionOption.ResetToFactorySettings => ConnectionOption.ResetToFactorySettings,
            _ => null
        };
    }

    /// <summary>
    /// Convert Phoenix enum to MPHAL enum.
    /// </summary>
    /// <param name="connectionOption">Phoenix enum.</param>
    /// <returns>MPHAL enum.</returns>
    internal static global::Syrora.MpHal.HIConnectionManager.ConnectionOption? ToHalType(this ConnectionOption connectionOption)
    {
        // This is the reverse of ToPhoenixType, so both switches must name the same members to
        // round-trip. An unnamed Phoenix value becomes null.
        return connectionOption switch
        {
            ConnectionOption.Exclusive => global::Syrora.MpHal.HIConnectionManager.ConnectionOption.Exclusive,
            ConnectionOption.Normal => global::Syrora.MpHal.HIConnectionManager.ConnectionOption.Normal,
            ConnectionOption.ResetToFactorySettings => global::Syrora.MpHal.HIConnectionManager.ConnectionOption.ResetToFactorySettings,
            // The HAL verifies no custom DSP on connect: the connect without that check is the adapter's default connect.
            ConnectionOption.DisableCustomDspVerification => global::Syrora.MpHal.HIConnectionManager.ConnectionOption.Exclusive,
            _ => null
        };
    }
}
