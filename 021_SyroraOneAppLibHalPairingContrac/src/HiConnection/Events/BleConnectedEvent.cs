/*
 * Event type with only the session id and port of a BLE connection.
 */
namespace Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiConnection.Events;

public sealed class BleConnectedEvent : HiConnectionEventBase
{
    public BleConnectedEvent(string sessionId, string port) : base(sessionId, port)
    {
    }
}
