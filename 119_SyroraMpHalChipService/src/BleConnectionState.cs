/*
 * Two-value BLE link state: Connected is 0, Disconnected is 1.
 */
namespace Syrora.MpHal.ChipService
{
    public enum BleConnectionState
    {
        Connected = 0,
        Disconnected = 1,
    }
}
