using System;
using Galmeria.Phoenix.BusinessLogic.HIConnection;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

/// <summary>
/// Extensions for InstrumentScanMode conversion.
/// </summary>
internal static class InstrumentScanModeExtensions
{
    /// <summary>
    /// Convert from Phoenix enum to MPHAL enum.
    /// </summary>
    /// <param name="instrumentScanMode">Phoenix enum.</param>
    /// <returns>HAL enum.</returns>
    internal static global::Syrora.MpHal.HIConnectionManager.InstrumentScanMode? ToHalType(this InstrumentScanMode instrumentScanMode)
    {
        // AU, BLE, HID and the detect managers' Connect/Pair are mapped. Any other scan mode, such as
        // combined flag values, becomes null.
        return instrumentScanMode switch
        {
            InstrumentScanMode.AU => global::Syrora.MpHal.HIConnectionManager.InstrumentScanMode.AU,
            InstrumentScanMode.BLE => global::Syrora.MpHal.HIConnectionManager.InstrumentScanMode.BLE,
            InstrumentScanMode.HID => global::Syrora.MpHal.HIConnectionManager.InstrumentScanMode.HID,
            InstrumentScanMode.Connect => global::Syrora.MpHal.HIConnectionManager.InstrumentScanMode.HearingInstrument,
            InstrumentScanMode.Pair => global::Syrora.MpHal.HIConnectionManager.InstrumentScanMode.DiscoverableOnly,
            _ => null
        };
    }
}
