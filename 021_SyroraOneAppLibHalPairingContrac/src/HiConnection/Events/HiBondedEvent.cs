/*
 * Event type holding just the base session id and port, nothing more.
 */
namespace Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiConnection.Events;

public sealed class HiBondedEvent : HiConnectionEventBase
{
    public HiBondedEvent(string sessionId, string port) : base(sessionId, port)
    {
    }
}
