/*
 * Broadcast actions told apart: bond state change, state change, or Undefined as zero default.
 */
namespace Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

public enum BluetoothBroadcastReceiverReceivedAction
{
    Undefined,
    ActionBondStateChanged,
    ActionStateChanged
}
