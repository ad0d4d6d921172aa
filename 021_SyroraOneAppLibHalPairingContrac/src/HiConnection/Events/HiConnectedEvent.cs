/*
 * Event type carrying only the session id and port from its base.
 */
namespace Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiConnection.Events;

public sealed class HiConnectedEvent : HiConnectionEventBase
{
    public HiConnectedEvent(string sessionId, string port) : base(sessionId, port)
    {
    }
}
