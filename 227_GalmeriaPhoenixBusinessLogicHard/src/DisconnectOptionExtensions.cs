using System;
using Galmeria.Phoenix.BusinessLogic.HIConnection;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

/// <summary>
/// Extensions for DisconnectOption conversion.
/// </summary>
internal static class DisconnectOptionExtensions
{
    /// <summary>
    /// Convert from Phoenix enum to MPHAL enum.
    /// </summary>
    /// <param name="disconnectOption">Phoenix enum.</param>
    /// <returns>HAL enum.</returns>
    internal static global::Syrora.MpHal.HIConnectionManager.DisconnectOption? ToHalType(this DisconnectOption disconnectOption)
    {
        // Each Phoenix option maps to the hardware-layer option of the same name or meaning. An
        // unlisted value becomes null, so a caller that goes on without checking could send no
        // option at all.
        return disconnectOption switch
        {
            DisconnectOption.Default => global::Syrora.MpHal.HIConnectionManager.DisconnectOption.Default,
            DisconnectOption.PowerOffToShelf => global::Syrora.MpHal.HIConnectionManager.DisconnectOption.PowerOffToShelf,
            DisconnectOption.None => global::Syrora.MpHal.HIConnectionManager.DisconnectOption.None,
            DisconnectOption.Reset => global::Syrora.MpHal.HIConnectionManager.DisconnectOption.Reset,
            DisconnectOption.SilentReset => global::Syrora.MpHal.HIConnectionManager.DisconnectOption.SilentReset,
            DisconnectOption.HardReset => global::Syrora.MpHal.HIConnectionManager.DisconnectOption.HardReset,
            // The user's ordinary disconnect; battery protection puts the instrument on the shelf;
            // killing the communication forces the link down.
            DisconnectOption.Soft => global::Syrora.MpHal.HIConnectionManager.DisconnectOption.Default,
            DisconnectOption.BatteryProtection => global::Syrora.MpHal.HIConnectionManager.DisconnectOption.PowerOffToShelf,
            DisconnectOption.KillCommunication => global::Syrora.MpHal.HIConnectionManager.DisconnectOption.Force,
            DisconnectOption.Disconnect => global::Syrora.MpHal.HIConnectionManager.DisconnectOption.Disconnect,
            DisconnectOption.EnterListenMode => global::Syrora.MpHal.HIConnectionManager.DisconnectOption.EnterListenMode,
            DisconnectOption.CoreDump => global::Syrora.MpHal.HIConnectionManager.DisconnectOption.CoreDump,
            DisconnectOption.Restart => global::Syrora.MpHal.HIConnectionManager.DisconnectOption.Restart,
            DisconnectOption.RestartFactorySettingsRestore => global::Syrora.MpHal.HIConnectionManager.DisconnectOption.RestartFactorySettingsRestore,
            DisconnectOption.RestartSoftReset => global::Syrora.MpHal.HIConnectionManager.DisconnectOption.RestartSoftReset,
            // The upgrade's disconnect after the bonding-list backup, which reboots the instrument: the link ends from the
            // instrument's side, the HAL's incoming disconnect.
            DisconnectOption.RebootDetected => global::Syrora.MpHal.HIConnectionManager.DisconnectOption.IncomingDisconnect,
            _ => null
        };
    }
}
