/*
 * Reasons a USB connection ends, from losing the bus and power saving to connect requests.
 */
namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;

public enum UsbDisconnectReasonWrapper
{
    BusDisconnect,
    PowerSaveMode,
    BluetoothConnectRequest,
    OtaConnectRequest
}
