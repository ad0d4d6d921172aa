/*
 * Event type with only the session id and port of a BLE disconnection.
 */
namespace Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiConnection.Events;

public sealed class BleDisconnectedEvent : HiConnectionEventBase
{
    public BleDisconnectedEvent(string sessionId, string port) : base(sessionId, port)
    {
    }
}
