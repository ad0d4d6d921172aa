/*
 * Enumerates the steps of the Android pairing flow, from Initial through detection and selection
 * checks to Connection and Troubleshooting; members get implicit values from zero in declaration
 * order, so reordering shifts any numeric value.
 */
namespace Syrora.OneApp.Module.PairingFlow.Core.Flow.AndroidFlow;

public enum AndroidStep
{
    Initial,
    PairWithNewHearingAids,
    LocationCheckBeforePairing,
    BluetoothPermissionCheck,
    BluetoothStateCheck,
    BatteriesCheck,
    RestartHearingAids,
    Detection,
    UnsupportedHearingAidsCheck,
    DetectedHearingAidsCheck,
    DetectionConfirmation,
    SelectedHearingAidsCheck,
    SelectedHearingAidsValidation,
    IsInstrumentsGroupCompletedCheck,
    CloseCompanionNotFound,
    BeforeConnection,
    Connection,
    Troubleshooting,
}
