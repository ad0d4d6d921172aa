/*
 * Event type with no fields beyond the base session id and port.
 */
namespace Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiConnection.Events;

public sealed class HiBondingEvent : HiConnectionEventBase
{
    public HiBondingEvent(string sessionId, string port) : base(sessionId, port)
    {
    }
}
