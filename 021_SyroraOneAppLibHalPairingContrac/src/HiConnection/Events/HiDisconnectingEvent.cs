/*
 * Event type with nothing beyond the base session id and port.
 */
namespace Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiConnection.Events;

public sealed class HiDisconnectingEvent : HiConnectionEventBase
{
    public HiDisconnectingEvent(string sessionId, string port) : base(sessionId, port)
    {
    }
}
