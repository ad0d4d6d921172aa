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
        // AU, BLE, HID, the detect managers' Connect/Pair and the default scan (the HAL's DiscoverInstruments, which
        // the facade's interface calls FullScan; also the upgrade's rescan after the bonding-list backup: the HAL's wired detection
        // has no changes-only scan, the upgrade matches the instruments found again by serial; and the upgrade's detection of the
        // upgraded instruments before their bonding lists are restored; the detect managers' fast, standard, remote-assistance and
        // calibration-update detections of the selected instruments) are mapped. Any other scan mode, such as combined flag values, becomes null.
        return instrumentScanMode switch
        {
            InstrumentScanMode.DiscoverInstruments or InstrumentScanMode.FullScan or InstrumentScanMode.RescanChangesOnly or InstrumentScanMode.UpgradeRestore
                or InstrumentScanMode.FastMode or InstrumentScanMode.StandardMode or InstrumentScanMode.RemoteAssistance
                or InstrumentScanMode.UpdateCalibration => global::Syrora.MpHal.HIConnectionManager.InstrumentScanMode.DiscoverInstruments,
            InstrumentScanMode.AU => global::Syrora.MpHal.HIConnectionManager.InstrumentScanMode.AU,
            InstrumentScanMode.BLE => global::Syrora.MpHal.HIConnectionManager.InstrumentScanMode.BLE,
            InstrumentScanMode.HID => global::Syrora.MpHal.HIConnectionManager.InstrumentScanMode.HID,
            InstrumentScanMode.Connect => global::Syrora.MpHal.HIConnectionManager.InstrumentScanMode.HearingInstrument,
            InstrumentScanMode.Pair => global::Syrora.MpHal.HIConnectionManager.InstrumentScanMode.DiscoverableOnly,
            _ => null
        };
    }
}
