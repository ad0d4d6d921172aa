/*
 * The connection stages of a peripheral, as read from IPeripheral.State.
 */
namespace Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.Enums;
public enum PeripheralState
{
    Disconnected,
    Connecting,
    Connected,
    Disconnecting
}
