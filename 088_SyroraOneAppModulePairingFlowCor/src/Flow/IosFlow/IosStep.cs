/*
 * Enumerates the steps of the iOS pairing flow; values are implicit from zero in declaration
 * order, so inserting or reordering members changes them.
 */
namespace Syrora.OneApp.Module.PairingFlow.Core.Flow.IosFlow;

public enum IosStep
{
    Initial,
    PairWithNewHearingAids,
    BluetoothPermissionCheck,
    BluetoothStateCheck,
    BatteriesCheck,
    RestartHearingAids,
    PairingStateCheck,
    RestartHearingAidsLoop,
    PairingInstructions,
    SelectedHearingAidsValidation,
    PairToHearingAids,
    LocationGlobal,
    CheckConnectionState
}
